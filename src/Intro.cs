using UnityEngine;

/// <summary>
/// The map's first-visit intro. While it runs (IsIntro) the camera is left alone: no initial
/// scroll to the player's level and no touch scrolling. It plays once, when the loading curtain
/// first rises over the map: the camera shows the first level, then the intro is marked done in
/// progress ("Map/IsIntroCompleted") and the level buttons start to shine.
/// </summary>
public class Intro : MonoBehaviour
{
    private static bool s_isIntro;

    [SerializeField] private float m_duration = 2f;

    private float m_timeLeft;
    private bool m_isPlaying;

    public static bool IsIntro
    {
        get { return s_isIntro; }
    }

    public static bool IsCompleted
    {
        get { return Config.UserManager.Instance.GetValue(UMFields.MAP_IS_INTRO_COMPLETED, false); }
    }

    private void Awake()
    {
        s_isIntro = !IsCompleted;
        if (s_isIntro)
        {
            EventDispatcher.Instance.AddListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent);
        }
    }

    private void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent);
        s_isIntro = false;
    }

    private void OnSceneTransitionEndedEvent(SceneTransitionEndedEvent e)
    {
        if (e.State != SceneTransitionState.Hided || m_isPlaying)
        {
            return;
        }

        EventDispatcher.Instance.RemoveListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent);
        Sellevo.Core.Logger.Log("Intro: start");
        m_isPlaying = true;
        m_timeLeft = m_duration;

        LevelButton first = FindFirstLevelButton();
        if (first != null)
        {
            EventDispatcher.Instance.Raise(new ScrollMapToTransformEvent
            {
                Transform = first.transform,
                Animated = true,
                AnimationTime = m_duration,
                Tag = "Intro"
            });
        }
    }

    private void Update()
    {
        if (!m_isPlaying)
        {
            return;
        }

        m_timeLeft -= Time.deltaTime;
        if (m_timeLeft <= 0f)
        {
            Complete();
        }
    }

    private void Complete()
    {
        m_isPlaying = false;
        s_isIntro = false;
        Config.UserManager.Instance.SetValue(UMFields.MAP_IS_INTRO_COMPLETED, true);
        EventDispatcher.Instance.Raise(new EnableLevelButtonShineEvent { isEnabled = true });
        Sellevo.Core.Logger.Log("Intro: completed");
    }

    private static LevelButton FindFirstLevelButton()
    {
        if (!LevelsController.Instance.IsInitialize())
        {
            return null;
        }

        string firstLevel = LevelsController.Instance.GetFirstLevel().Id;
        foreach (LevelButton button in FindObjectsOfType<LevelButton>())
        {
            if (button.Level == firstLevel)
            {
                return button;
            }
        }
        return null;
    }
}
