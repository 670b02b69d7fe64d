using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The player's marker on the map. It stands at the level saved in progress "Map/AvatarPosition"
/// (level "1" at first) and walks from one level button to another: out of the current button's
/// PlayerPointOut into the new one's PlayerPointIn, where it stays parented.
/// </summary>
public class PlayerAvatar : MonoBehaviour
{
    public const string DEFAULT_POSITION = "1";

    [SerializeField] private float m_moveTime = 1f;

    private string m_currentPosition;
    private bool m_isMoving;

    public string CurrentPosition
    {
        get
        {
            if (m_currentPosition == null)
            {
                m_currentPosition = GetPositionFromConfig();
            }
            return m_currentPosition;
        }
    }

    public bool IsMoving
    {
        get { return m_isMoving; }
    }

    public static void SetPositionInConfig(string levelId)
    {
        Config.UserManager.Instance.SetValue(UMFields.MAP_AVATAR_POSITION, levelId);
    }

    public static string GetPositionFromConfig()
    {
        return Config.UserManager.Instance.GetValue(UMFields.MAP_AVATAR_POSITION, DEFAULT_POSITION);
    }

    private void Start()
    {
        m_currentPosition = GetPositionFromConfig();
        LevelButton button = FindButton(m_currentPosition);
        if (button != null && button.PlayerPointIn != null)
        {
            transform.SetParent(button.PlayerPointIn, false);
            transform.localPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Walks to the level's button, saves the new position and then calls onComplete.
    /// </summary>
    public void ChangePosition(string levelId, UnityAction onComplete)
    {
        LevelButton from = FindButton(CurrentPosition);
        LevelButton to = FindButton(levelId);

        Sellevo.Core.Logger.LogFormat("PlayerAvatar: move {0} -> {1}", CurrentPosition, levelId);
        m_currentPosition = levelId;
        SetPositionInConfig(levelId);

        if (to == null || to.PlayerPointIn == null)
        {
            if (onComplete != null)
            {
                onComplete();
            }
            return;
        }

        m_isMoving = true;
        transform.SetParent(to.PlayerPointIn.parent, true);

        Sequence sequence = DOTween.Sequence();
        if (from != null && from.PlayerPointOut != null)
        {
            sequence.Append(transform.DOMove(from.PlayerPointOut.position, m_moveTime * 0.3f));
        }
        sequence.Append(transform.DOMove(to.PlayerPointIn.position, m_moveTime));
        sequence.AppendCallback(() =>
        {
            m_isMoving = false;
            transform.SetParent(to.PlayerPointIn, true);
            transform.localPosition = Vector3.zero;
            if (onComplete != null)
            {
                onComplete();
            }
        });
    }

    private static LevelButton FindButton(string levelId)
    {
        return FindObjectsOfType<LevelButton>().FirstOrDefault(e => e.Level == levelId);
    }
}
