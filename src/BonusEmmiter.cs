/*
 * Places the bonuses dropped around a board cell. Init must run first to cache board geometry;
 * DropBonus then gets one jump per bonus from GenerateAnimationDefsForBonuses and spawns each
 * through Bonus.Create with a target from GetTarget. Landing x positions are sampled every half
 * cell across the board and kept only between 0.6 and 2.4 cell widths from the start. Each bonus
 * takes one sample and no sample is reused until all are taken. Cells with y below half the field
 * height land one cell higher in y, the others one cell lower.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class BonusEmmiter : MonoBehaviour
{
    [SerializeField]
    private GameBoardSettings m_gameBoardSettings;

    /// <summary>
    /// Landing samples per cell width; 2 gives a step of half a cell.
    /// </summary>
    private int m_stepsCountForCell = 2;

    private GameBoardRenderer m_gameBoardRenderer;

    private float m_minOffsetFromCurrentCell;
    private float m_maxOffsetFromCurrentCell;

    private int m_boardWCells;
    private int m_boardWUnits;

    private Vector2 m_bottomLeftPointOfGameboardInUnits;

    private float m_gameBoardLeftBorder;
    private float m_gameBoardRightBorder;

    private float m_step;

    private void Start()
    {
        m_gameBoardSettings = GetComponent<GameBoardSettings>();
        m_gameBoardRenderer = GetComponent<GameBoardRenderer>();
    }

    private void OnDestroy()
    {
    }

    public void Init()
    {
        // Allowed landing distance from the start x; a 100-unit cell gives 60 to 240.
        m_minOffsetFromCurrentCell = m_gameBoardSettings.SizeOfOneCell.x * 0.6f;
        m_maxOffsetFromCurrentCell = m_gameBoardSettings.SizeOfOneCell.x * 2.4f;

        m_boardWCells = m_gameBoardSettings.FieldWidth;
        // The cell width is truncated to int before it is multiplied by the cell count.
        m_boardWUnits = (int) m_gameBoardSettings.SizeOfOneCell.x * m_boardWCells;

        // Bottom-left corner of the board in world units: the center of cell (0,0) minus half a
        // cell, shifted by this object's position.
        m_bottomLeftPointOfGameboardInUnits = m_gameBoardRenderer.GetCellPositionInUnits(new CellPoint(0, 0)) 
                - m_gameBoardSettings.SizeOfOneCell/2
                + new Vector2(transform.position.x, transform.position.y);

        // Both borders sit on the first and last cell centers.
        m_gameBoardLeftBorder = m_bottomLeftPointOfGameboardInUnits.x +
                                m_gameBoardSettings.SizeOfOneCell.x * 0.5f;

        m_gameBoardRightBorder = m_bottomLeftPointOfGameboardInUnits.x + m_boardWUnits -
                                 m_gameBoardSettings.SizeOfOneCell.x * 0.5f;
        
        m_step = m_gameBoardSettings.SizeOfOneCell.x/m_stepsCountForCell;
    }

	List<BonusAnimationDef> GenerateAnimationDefsForBonuses(CellPoint point, List<BonusDef> bonuses)
	{
		List<BonusAnimationDef> bonusAnimationDefs = new List<BonusAnimationDef>();

	    List<float> xDeltasList = new List<float>();
        Vector2 startAnimationPos = m_gameBoardRenderer.GetCellPositionInUnits(point) + new Vector2(transform.position.x, transform.position.y);
        Vector2 sizeOfCell = m_gameBoardSettings.SizeOfOneCell;

        float leftBorder = m_gameBoardLeftBorder;
        float rightBorder = m_gameBoardRightBorder;

        // Right border is inclusive; 100-unit cells on an 8-wide board give 15 samples, 50 apart.
        for (float i = leftBorder; i <= rightBorder; i += m_step)
	    {
            xDeltasList.Add(i);
	    }

	    // Walks backwards so RemoveAt leaves the unvisited indices valid, and drops samples
	    // outside the min/max distance from the start x truncated to int.
	    for (int i = xDeltasList.Count - 1; i >= 0; i--)
	    {
            float a = (int) startAnimationPos.x;
            float b = xDeltasList[i];
            bool canRemoveItem = true;
            float dist = Math.Abs(a - b);

            if (dist  > m_maxOffsetFromCurrentCell)
            {
                canRemoveItem = false;
            }
            else if (dist < m_minOffsetFromCurrentCell)
            {
                canRemoveItem = false;
            }

	        if (!canRemoveItem)
	        {

	            xDeltasList.RemoveAt(i);
	        }
	    }

        // If nothing fits, a lone 0 is added, which the shift below turns into minus the start x.
        if (xDeltasList.Count == 0)
	    {
	        xDeltasList.Add(0);
	    }

        // Converts absolute x values into offsets from the start x.
        for (int i = 0; i < xDeltasList.Count; i++)
	    {
            var item = xDeltasList[i];
	        xDeltasList[i] = item - startAnimationPos.x;
	    }

        var rnd = new System.Random();
        // Working copy consumed by RemoveAt so bonuses get distinct offsets; it is refilled from
        // the full list once empty.
        var copiedXDeltasList = xDeltasList.ToList();

        for (var j = 0; j < bonuses.Count; j++)
	    {
            var animationDef = new BonusAnimationDef();
	        if (copiedXDeltasList.Count == 0)
	        {
                copiedXDeltasList = xDeltasList.ToList();
	        }

            var index = -1;

	        // The first bonus takes the offset nearest the start on a random side: ascending order
	        // finds the smallest positive offset, and reversed order finds the negative one
	        // closest to zero.
	        if (j == 0)
	        {
                copiedXDeltasList.Sort();

	            int sign;
	            var m = rnd.Next(0, 2) == 0 ? -1 : 1;

                if (m == -1)
	            {
                    copiedXDeltasList.Reverse();
	                sign = (int) copiedXDeltasList.FirstOrDefault(e => e < 0);
	            }
	            else
	            {
	                sign = (int) copiedXDeltasList.FirstOrDefault(e => e > 0);
                }

	            // IndexOf compares the int-truncated value against float entries, so a fractional
	            // offset yields -1 and falls through to a random pick.
	            index = copiedXDeltasList.IndexOf(sign);
	        }

	        if (index < 0)
	        {
                index = rnd.Next(0, copiedXDeltasList.Count);
            }
	        var startToEndDeltaX = (int) copiedXDeltasList[index];
            copiedXDeltasList.RemoveAt(index);

            animationDef.jumpDuration = Random.Range(0.5f, 0.55f);
			animationDef.pos = (Vector3) (startAnimationPos + new Vector2(0, 0));
			animationDef.pos.z = -7f;
			
			// Up adds one cell height to y, Down subtracts one.
			Direction direction = point.y < (int)Math.Ceiling(((float) m_gameBoardSettings.FieldHeight / 2)) ? Direction.Up : Direction.Down;
			
			animationDef.jumpFinalPos = new Vector2(startAnimationPos.x + startToEndDeltaX, startAnimationPos.y + sizeOfCell.y * (direction == Direction.Down ? -1 : 1));

            bonusAnimationDefs.Add(animationDef);
	    }

		return bonusAnimationDefs;
	}
	
	/// <summary>
	/// Definitions and bonuses are paired by index, and Init must have run.
	/// </summary>
	public void DropBonus(CellPoint point, List<BonusDef> bonuses)
	{
		List<BonusAnimationDef> animationDefs = GenerateAnimationDefsForBonuses(point, bonuses);

		for (int i = 0; i < bonuses.Count; i++)
		{
			BonusDef def = bonuses[i];
			BonusAnimationDef animationDef = animationDefs[i];
			Bonus bonus = Bonus.Create(def.CurrencyType, def.Amount, GetTarget(def.CurrencyType), animationDef, bonuses[i]);
			
			if (def.Virtual)
			{
				bonus.Virtual = true;
			}
		}
	}
	
	public static Transform GetTarget(CurrencyType currencyType)
	{
        // The piece currencies fly to the matching InventoryItem in the scene; First throws if
        // none matches.
        if (currencyType == CurrencyType.PgotCrystal || currencyType == CurrencyType.PgotSaw || currencyType == CurrencyType.PgotJohn)
        {
            var allInventory = FindObjectsOfType<InventoryItem>().ToList();
            return allInventory.Where(x => x.CurrencyType == currencyType).First().transform; ;
        }
        {
            // Other currencies fly to a GameObject named ResourcesItem plus the currency name, or
            // get null, which makes Bonus collect in place.
            const string baseName = "ResourcesItem";
            var name = baseName + currencyType;

            var obj = GameObject.Find(name);
            if (obj != null)
                return GameObject.Find(name).transform;
        }
        return null;
	}
}
