/*
 * Writes the level's drop sequence switch entries once into a Text as "Move:Length" pairs joined
 * by " - ", showing X for a length of int.MaxValue. The entry at index stage attempts modulo the
 * entry count is colored. Update retries each frame until the switch exists, then stops updating.
 * When the switch has no entries, the text is emptied.
 */
using Config;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class CurrentBadSequenceState : MonoBehaviour
{
    private bool m_isInitialized = false;
    private GameBoardLevel m_level;

    void Start()
    {
        m_level = GameObject.FindObjectOfType<GameBoardLevel>();
    }

    void Update()
    {
        if (m_isInitialized)
        {
            return;
        }
        var srv = m_level.LevelConfig.DropSequenceSwitch;
        if (srv == null)
        {
            return;
        }
        var txt = GetComponent<Text>();
        var numberOfAttempts = LevelsController.Instance.GetStageAttempts(GameManager.Instance.CurrentLevel.Id, GameManager.Instance.CurrentStage);
        var sb = new StringBuilder("Sequence: ");
        var count = srv.Count();
        if (count > 0)
        {
            // Attempts wrap around the list. For example, 7 attempts over 3 entries marks index 1.
            if (numberOfAttempts >= count)
            {
                numberOfAttempts = numberOfAttempts % count;
            }
            for (var i = 0; i < count; i++)
            {
                var dp = srv[i];
                var s = dp.Lenght == int.MaxValue ? "X" : dp.Lenght.ToString();
                if (i == numberOfAttempts)
                {
                    sb.Append(string.Format("<color=#FF8888>{0}:{1}</color>", dp.Move, s));
                }
                else
                {
                    sb.Append(string.Format("{0}:{1}", dp.Move, s));
                }
                if (i < count - 1) 
                {
                    sb.Append(" - ");
                }
            }
            txt.text = sb.ToString();    
        }
        else
        {
            txt.text = "";
        }
        m_isInitialized = true;
    }
}
