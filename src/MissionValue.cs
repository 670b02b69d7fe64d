using System;
using System.Xml;
using System.Xml.Linq;
using Config;
using Sellevo.Core;

/// <summary>
/// Config handler of one level mission. The item's name is the mission's name (Score, MovesLimit,
/// Build_&lt;PieceType&gt;, Collect_&lt;CurrencyType&gt;), its attributes the rest:
/// &lt;MovesLimit type="MissionValue" current="20" target="0" operator="LessOrEqual" action="Fail"/&gt;.
/// The element text may give the number instead (moves for MovesLimit, the target for the others):
/// &lt;Score type="MissionValue"&gt;300&lt;/Score&gt;. Missing parts take the usual
/// values of that mission kind: counters start at 0 and succeed at the target; MovesLimit counts
/// down from current to target and fails there.
/// </summary>
public class MissionValue : Value<Mission>
{
    public override void Deserialize(string text)
    {
        var element = XElement.Parse(text);
        var name = XmlConvert.DecodeName(element.Name.LocalName);
        if (element.Attribute("name") != null)
        {
            name = element.Attribute("name").Value;
        }

        var isMovesLimit = name == MissionName.MovesLimit.ToString();
        // The text is the number that matters: the moves for MovesLimit, the target otherwise.
        var number = ParseText(element.Value, isMovesLimit ? 0 : 1);
        var current = ReadInt(element, "current", isMovesLimit ? number : 0);
        var target = ReadInt(element, "target", isMovesLimit ? 0 : number);
        var targetOperator = ReadEnum(element, "operator",
            isMovesLimit ? MissionTargetOperator.LessOrEqual : MissionTargetOperator.GreaterOrEqual);
        var targetAction = ReadEnum(element, "action",
            isMovesLimit ? MissionTargetAction.Fail : MissionTargetAction.Success);

        m_value = new Mission(name, current, target, targetOperator, targetAction);
    }

    protected override string GetValueForSerialization()
    {
        return m_value == null ? string.Empty : m_value.TargetValue.ToString();
    }

    private static int ReadInt(XElement element, string attribute, int defaultValue)
    {
        var value = element.Attribute(attribute);
        return value == null ? defaultValue : int.Parse(value.Value.Trim());
    }

    private static int ParseText(string text, int defaultValue)
    {
        int result;
        return int.TryParse(text.Trim(), out result) ? result : defaultValue;
    }

    private static T ReadEnum<T>(XElement element, string attribute, T defaultValue)
    {
        var value = element.Attribute(attribute);
        return value == null ? defaultValue : EnumUtils.ParseEnum<T>(value.Value.Trim());
    }
}
