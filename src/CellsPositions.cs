/*
 * Holds a board-sized grid of either piece types or cell modifiers, and parses it from XML. The
 * root element's text is read as lines of space-separated abbreviations. Each abbreviation is
 * expanded and parsed as an enum value. A mode attribute equal to "modifiers" fills the modifier
 * grid; otherwise the piece grid is filled, and the grid that is not filled stays null.
 * Serialization is not supported.
 */
using Config;
using Sellevo.Core;
using System;
using System.Linq;

public class CellsPositions
{
    private int m_width;
    private int m_height;
    private readonly PieceType[,] m_pieces;
    private readonly CellModifierType[,] m_modifiers;

    public CellsPositions(int width, int height, PieceType[,] pieces, CellModifierType[,] modifiers)
    {
        m_width = width;
        m_height = height;
        m_pieces = pieces;
        m_modifiers = modifiers;
    }

    public int Width { get { return m_width; } }

    public int Height { get { return m_height; } }

    public PieceType[,] Pieces { get { return m_pieces; } }

    public CellModifierType[,] Modifiers { get { return m_modifiers; } }
}

class CellsPositionsValue : Value<CellsPositions>
{
    public override void Deserialize(string text)
    {
        var document = System.Xml.Linq.XDocument.Parse(text);
        var root = document.Root;
        // Carriage returns and tabs are removed so that only \n splits rows and only spaces split
        // cells.
        var data = root.Value.Trim().Replace("\r", string.Empty).Replace("\t", string.Empty);
        var isModifiersMode = root.Attribute("mode") != null && root.Attribute("mode").Value == "modifiers";
        var lines = data.Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        // Width is taken from the first line, so no later line may have more tokens than the
        // first.
        var width = lines[0].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList().Count;
        var height = lines.Count;
        PieceType[,] pieces = null;
        CellModifierType[,] modifiers = null;
        if (isModifiersMode)
        {
            modifiers = new CellModifierType[width, height];
        }
        else
        {
            pieces = new PieceType[width, height];
        }        
        var yindex = 0;
        // Text lines are read from the last one upward, so the bottom line becomes y = 0. For
        // example, with 3 lines, line index 2 maps to y 0 and line index 0 to y 2.
        for (var i = height - 1; i >= 0; i--)
        {
            var subLines = lines[i].Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            for (var j = 0; j < subLines.Count; j++)
            {
                var line = subLines[j].Trim();
                if (isModifiersMode)
                {
                    CellModifierType cmt = CellModifierType.Standard;
                    // The parsed modifier is OR-ed onto Standard.
                    cmt |= Sellevo.Core.EnumUtils.ParseEnum<CellModifierType>(CellModifierTypeUtils.RestoreCellModifierNameFromAbbreviation(line));
                    modifiers[j, yindex] = cmt;
                }
                else
                {
                    var piece = Sellevo.Core.EnumUtils.ParseEnum<PieceType>(PieceTypeUtils.RestorePieceNameFromAbbreviation(line));
                    pieces[j, yindex] = piece;
                }                
            }
            yindex++;
        }
        m_value = new CellsPositions(width, height, pieces, modifiers);
    }

    protected override string GetValueForSerialization()
    {
        throw new System.NotSupportedException();
    }
}
