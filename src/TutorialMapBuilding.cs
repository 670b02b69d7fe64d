/*
 * Drives a two-part map tutorial as a state machine kept in State. Awake reads the saved flags and
 * the avatar level to pick the entry point, and each TutorialMapBuildingFirstLockEvent advances
 * it: from 0 to 1 (then a start event, a text bubble and the arrow of state 3), from 4 to 5 (part
 * one ends and an award bubble is raised), and from 5 to 6 (the second arrow). OnClickButton moves
 * the arrow states on to 4 or, in state 6, raises a build event and finishes. A click-blocking
 * object is toggled around the steps, and the completion flags are saved in State1 and State6.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Listened to from Awake; what each raise does depends on State, as OnStartTutorial decides.
/// </summary>
public class TutorialMapBuildingFirstLockEvent : GameEvent
{ }

public class TutorialMapBuildingStartEvent : GameEvent
{ }

public class TutorialMapBuildingClickBuilderEvent : GameEvent
{ }

public class TutorialMapBuildingClickBubbleEvent : GameEvent
{ }

/// <summary>
/// Raised by OnClickButton in state 6 with Guiid "6".
/// </summary>
public class TutorialMapBuildingClickBuildEvent : GameEvent
{
    public string Guiid { get; set; }
}

public class TutorialMapBuilding : MonoBehaviour
{
    [SerializeField] private Transform m_arrowTransform1;
    [SerializeField] private Transform m_arrowTransform2;
    [SerializeField] private GameObject m_blockClick;
    private Vector2 m_blockDefPosition;
    private TutorialArrow m_tutorialArrow;
    private static TutorialMapBuilding m_instance;

    public bool IntroInProgress
    {
        get;
        private set;
    }

    public int State
    {
        get;
        private set;
    }

    public static TutorialMapBuilding I
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = FindObjectOfType<TutorialMapBuilding>();
            }

            return m_instance;
        }
    }

    /// <summary>
    /// Besides toggling the object, moves it far away when inactive and back to the position saved
    /// in Awake when active.
    /// </summary>
    private void BlockActive(bool active)
    {
        m_blockClick.SetActive(active);

        if (active)
        {
            m_blockClick.transform.localPosition = m_blockDefPosition;
        }
        else
        {
            m_blockClick.transform.localPosition = new Vector2(100000, 100000);
        }
    }

    void Awake()
    {
        // Must come before the first BlockActive call, which would otherwise have already moved
        // the object away.
        m_blockDefPosition = m_blockClick.transform.localPosition;
        BlockActive(false);
        var level = Config.UserManager.Instance.GetValue("Map/AvatarPosition", "1");

        // While level 1 has no completed stage nothing is set up and no listener is added, so the
        // tutorial cannot start in this scene.
        if (level == "1" && LevelsController.Instance.GetLastCompletedStageForLevel(level) == 0)
        {
            return;
        }

        InputController.Instance.InputEnabled = true;

        var complete1 = Config.UserManager.Instance.GetValue<bool>("Map/IsBuildingTutorialCompleted1", false);
        var complete2 = Config.UserManager.Instance.GetValue<bool>("Map/IsBuildingTutorialCompleted2", false);

        // Avatar on level 2 with no completed stage: jumps straight to the arrow of state 3,
        // skipping the bubble, but still listens for the lock event.
        if (level == "2" && LevelsController.Instance.GetLastCompletedStageForLevel(level) == 0)
        {
            IntroInProgress = true;
            State3();
            EventDispatcher.Instance.AddListener<TutorialMapBuildingFirstLockEvent>(OnStartTutorial);
            return;
        }
        if (complete1 && complete2)
        {
            return;
        }

        // Part one done: State 5 makes the next lock event start part two and level 3 is
        // highlighted; otherwise State stays 0 and level 2 is highlighted.
        if (complete1)
        {
            State = 5;
            LevelUtils.UpdateLevelsHighlight(new List<LevelDef>() { new LevelDef() { Id = "3", Stage = 1 } }, true, true, true);
        }
        else
        {
            LevelUtils.UpdateLevelsHighlight(new List<LevelDef>() { new LevelDef() { Id = "2", Stage = 1 } }, true, false, true);
        }

        IntroInProgress = true;
        EventDispatcher.Instance.AddListener<TutorialMapBuildingFirstLockEvent>(OnStartTutorial);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<TutorialMapBuildingFirstLockEvent>(OnStartTutorial);
    }

    /// <summary>
    /// States 1, 2, 3 and 6 ignore the event.
    /// </summary>
    private void OnStartTutorial(TutorialMapBuildingFirstLockEvent e)
    {
        if (State == 0)
        {
            IntroInProgress = true;
            State1();
        }
        else if (State == 4)
        {
            State5();
        }
        else if (State == 5)
        {
            IntroInProgress = true;
            State6();
        }
    }

    private void State1()
    {
        Log("State1");
        MapController.Instance.TouchCameraControl.IsTouchEnable = false;
        Config.UserManager.Instance.SetValue("Map/IsBuildingTutorialCompleted1", true);
        // The flag is saved as soon as part one starts, so a later Awake that reaches the flag
        // check begins at state 5.
        EventDispatcher.Instance.AddListener<TutorialMapBuildingStartEvent>(OnState2);
        BlockActive(true);
        State = 1;
    }

    private void OnState2(TutorialMapBuildingStartEvent e)
    {
        // One-shot: unsubscribes before advancing.
        EventDispatcher.Instance.RemoveListener<TutorialMapBuildingStartEvent>(OnState2);
        State2();
    }

    private void State2()
    {
        Log("State2");
        var def = new TextBoberDef();
        def.AddTextToQueue(Localizator.Instance.Get("tutorial.bubble.building.1"));
        // Input is turned off once the bubble has hidden, and State3, called one second later,
        // turns it back on.
        TextBober.CreateAndShow(def).AddCallbackOnEvent(
            DialogState.EndHideAnimation, () =>
            {
                InputController.Instance.InputEnabled = false;
                DOTween.Sequence().AppendInterval(1f).AppendCallback(State3);
            });
        State = 2;
    }

    private void State3()
    {
        Log("State3");
        BlockActive(true);
        InputController.Instance.InputEnabled = true;
        LevelUtils.UpdateLevelsHighlight(new List<LevelDef>() { new LevelDef() { Id = "2", Stage = 1 } }, true, false, true);
        m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, m_arrowTransform1, Vector2.one, transform);
        m_tutorialArrow.transform.Rotate(Vector3.forward * -180);

        if (MapController.Instance != null)
        {
            MapController.Instance.TouchCameraControl.ScrollToPositionInWorld(m_arrowTransform1.transform.position, true, 0.3f, Ease.OutQuad, TouchCameraControl.ZoomState.Def);
        }

        State = 3;
    }

    public void OnClickButton()
    {
        if (!IntroInProgress)
        {
            return;
        }

        // Clicks before the arrow is shown (states 0–2), or while waiting for part two (state 5), are ignored.
        if (State < 3 || State == 5)
        {
            return;
        }

        // The click raises the build event and ends part two.
        if (State == 6)
        {
            EventDispatcher.Instance.Raise(new TutorialMapBuildingClickBuildEvent() { Guiid = "6" });
            State7();
            return;
        }

        // From states 3 and 4 this hides the current arrow and goes to state 4.
        m_tutorialArrow.Hide();
        State4();
    }

    private void State4()
    {
        Log("State4");
        EventDispatcher.Instance.Raise(new TutorialMapBuildingClickBuilderEvent());
        BlockActive(false);
        State = 4;
    }

    private void State5()
    {
        Log("State5");
        // Part one ends here; with the listener removed, part two can only start after a new
        // Awake.
        EventDispatcher.Instance.RemoveListener<TutorialMapBuildingFirstLockEvent>(OnStartTutorial);
        LevelUtils.UpdateLevelsHighlight(new List<LevelDef>() { new LevelDef() { Id = "2", Stage = 2 } }, false, true, false);
        IntroInProgress = false;
        var e = new ToggleLevelAwardBubbleEvent()
        {
            Level = "2",
            Stage = 2,
            Award = new List<Price>() { new Price() { Amount = 1, Currency = CurrencyType.SpecialStone } },
            IsEnabled = true,
        };
        EventDispatcher.Instance.Raise(e);
        MapController.Instance.TouchCameraControl.IsTouchEnable = true;
        State = 5;
    }

    private void State6()
    {
        Log("State6");
        MapController.Instance.TouchCameraControl.IsTouchEnable = false;
        BlockActive(true);
        Config.UserManager.Instance.SetValue("Map/IsBuildingTutorialCompleted2", true);
        InputController.Instance.InputEnabled = true;
        m_tutorialArrow = TutorialArrow.CreateAndShow(Direction.Up, m_arrowTransform2, Vector2.one, transform);
        m_tutorialArrow.transform.Rotate(Vector3.forward * -180);
        MapController.Instance.TouchCameraControl.ScrollToPositionInWorld(m_arrowTransform2.transform.position, true, 0.3f, Ease.OutQuad, TouchCameraControl.ZoomState.Def);

        State = 6;
    }

    private void State7()
    {
        Log("State7");
        // Touch is restored only when reached from state 6 during the intro; State itself is left
        // at 6.
        if (IntroInProgress && State == 6)
        {
            MapController.Instance.TouchCameraControl.IsTouchEnable = true;
        }

        m_tutorialArrow.Hide();
        BlockActive(false);
        LevelUtils.UpdateLevelsHighlight(new List<LevelDef>() { new LevelDef() { Id = "3", Stage = 1 } }, false, true, false);
    }

    private void Log(string message)
    {
        Sellevo.Core.Logger.Log("BuildingTutorial: " + message);
    }
}
