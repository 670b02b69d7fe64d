using System.Collections.Generic;
using Config;

/// <summary>
/// The "field/building" part of a level: the building drawn on the board (TargetType names the
/// "GameBoard/Buildings/GameBoard&lt;TargetType&gt;" prefab) and its missions, a
/// Collect_&lt;CurrencyType&gt; (resources brought to it) and a Build_&lt;PieceType&gt; (the building
/// itself, set when it is repaired). Keys: TargetType, missions (MissionValue items).
/// </summary>
public class GameBoardBuildingDef
{
    private readonly string m_targetType;
    private readonly List<Mission> m_missions = new List<Mission>();

    public GameBoardBuildingDef(Container data)
    {
        m_targetType = data.GetValue("TargetType", string.Empty);
        var missions = data.GetValue<Container>("missions");
        if (missions != null)
        {
            foreach (var value in missions.ValuesAsList)
            {
                var missionValue = value as MissionValue;
                if (missionValue != null)
                {
                    m_missions.Add(missionValue.GetValue());
                }
            }
        }
    }

    public string TargetType
    {
        get { return m_targetType; }
    }

    public IEnumerable<Mission> Missions
    {
        get { return m_missions; }
    }
}
