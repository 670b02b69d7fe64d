using System;
using System.Collections.Generic;
using System.Linq;
using Automator;
using Config;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The bot, the cheat sheet, the tutorials and the sound, through the game booted as the example host boots
// it (GameScenes): the bot started from its map button opens a level and places a piece; the cheat sheet's
// level list and resource fields set the progress, and its reset empties it; the first level's tutorial starts on its
// board and follows the move it asks for; a match sounds through AudioManager as the settings say.
public class MiscTests : GameTest
{
    // A finger tap on a board cell (pressed and lifted without moving), as UserInput reads it, and the
    // frames the move takes.
    private static void TapCell(int x, int y)
    {
        PressCell(x, y);
        Host.RunFrames(60);
    }

    private static void PressCell(int x, int y)
    {
        Vector3 screen = GameBoardScene.ToScreen(GameBoardScene.CellCenter(x, y));
        Host.SetMouse(screen, true);
        Host.RunFrame();
        Host.SetMouse(screen, false);
    }

    [Fact]
    public void BotStartedFromTheMapWinsItsFirstLevelAndGoesOnToTheNext()
    {
        StartToTitle();
        // The bot's play-through starts at level 10, stage 2, then plays level 6.
        LevelsController.Instance.UnlockLevel("10", 1);
        LevelsController.Instance.SetStageCompleted("10", 1, 1024);
        PlayToMap();

        Tap("BtnBot");
        Assert.Equal(BotMode.Playing, Bot.Instance.Mode);

        // It taps level 10's button, waits for the level dialog, taps its Play and waits for the board.
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Game && GameManager.Instance.CurrentLevelId == "10"
            && Bot.Instance.WaitForDialogState == DialogState.None && InputController.Instance.InputEnabled, 1200), "level: " + Errors());
        Assert.Equal(2, GameManager.Instance.CurrentStage);

        // It taps the Game scene's "CompleteLevelButton": the level is won through the win sequence. The win scene's coins
        // jump up and fall onto the scene's KillCoinCollider; once all are collected the scene closes by itself, and the
        // bot claims the reward on the map and opens its next level.
        WaitForDialog<WinSceneDialog>(900);
        Assert.True(LevelsController.Instance.IsStageCompleted("10", 2));
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Game && GameManager.Instance.CurrentLevelId == "6", 3000),
            "next level: " + ScenesManager.Instance.CurrentScene + " " + Errors());
        Assert.Equal(string.Empty, UserManager.Instance.GetValue(UMFields.PENDING_REWARD, string.Empty));
    }

    // The bot's rules: Run refuses unless the bot plays; a pause is real time (the bot's timeScale 3 does not
    // shorten it); an event wait holds the queue, whatever completes meanwhile, until that exact event.
    [Fact]
    public void BotPausesInRealTimeAndHoldsForTheExactEventAwaited()
    {
        var log = new List<string>();
        Action<string, string, LogType> onLog = (condition, stack, type) => log.Add(condition);
        Debug.MessageLogged += onLog;
        try
        {
            Bot bot = Bot.Instance;
            bot.AddAction(new BotActionWait(1f));
            bot.AddAction(new BotActionWaitForEvent(typeof(ToggleMapDialogEvent)));
            bot.AddAction(new BotActionPrintToLog("done"));
            bot.Run();
            Host.RunFrames(40);
            Assert.Null(bot.m_waitForEvent);

            bot.Mode = BotMode.Playing;
            Time.timeScale = 3f;
            bot.Run();
            Host.RunFrames(20);
            Assert.Null(bot.m_waitForEvent);
            Host.RunFrames(15);
            Assert.Equal(typeof(ToggleMapDialogEvent), bot.m_waitForEvent);

            EventDispatcher.Instance.Raise(new MapFsmNextStepCalledEvent());
            EventDispatcher.Instance.Raise(new BotActionCompletedEvent { Reason = "elsewhere" });
            Host.RunFrames(5);
            Assert.DoesNotContain("Bot: done", log);

            EventDispatcher.Instance.Raise(new ToggleMapDialogEvent());
            Host.RunFrames(5);
            Assert.Null(bot.m_waitForEvent);
            Assert.Contains("Bot: done", log);
        }
        finally
        {
            Debug.MessageLogged -= onLog;
        }
    }

    private static PanelLevelController Row(string level)
    {
        return UnityEngine.Object.FindObjectsOfType<PanelLevelController>().FirstOrDefault(e => e.Level == level);
    }

    private static Toggle StageToggle(string level, int stage)
    {
        return Row(level).transform.Find("m_toggle" + stage).GetComponent<Toggle>();
    }

    // A tap on a level row's stage toggle, as the event system sends it, and the frame after it.
    private static void ClickStage(string level, int stage)
    {
        Click(StageToggle(level, stage));
        Host.RunFrame();
    }

    private static InputField Field(string path)
    {
        return GameObject.Find(path).GetComponent<InputField>();
    }

    // The cheat sheet, opened from the map's button.
    private void OpenCheatSheet()
    {
        StartToTitle();
        PlayToMap();
        Tap("BtnCheatSheet");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.CheatSheet && Row("1") != null, 600), "cheat sheet: " + Errors());
    }

    // The level list: a row's stage 1 on the last unlocked level unlocks the next, the level field (red
    // while it holds no number) with Apply moves the last unlocked level, unticking a completed stage 3
    // resets that stage of its own level only, the stage reset, the prefs print-out, and the reset.
    [Fact]
    public void CheatSheetLevelListSetsTheProgressAndResetEmptiesIt()
    {
        OpenCheatSheet();
        int rows = UnityEngine.Object.FindObjectsOfType<PanelLevelController>().Length;
        Assert.Null(Row("2"));
        ClickStage("1", 1);
        Assert.True(LevelsController.Instance.IsStageCompleted("1", 1));
        Assert.Equal("2", LevelsController.Instance.GetLastUnlockedLevelId());
        Assert.Equal(rows + 1, UnityEngine.Object.FindObjectsOfType<PanelLevelController>().Length);
        Assert.False(StageToggle("2", 1).isOn);

        InputField level = Field("CheatSheetLevelsController/m_input");
        level.text = "5x";
        Assert.Equal(Color.red, level.textComponent.color);
        level.text = "5";
        Assert.Equal(Color.black, level.textComponent.color);
        Tap("ButtonApply");
        Host.RunFrame();
        Assert.Equal("5", LevelsController.Instance.GetLastUnlockedLevelId());
        Assert.NotNull(Row("5"));

        ClickStage("1", 2);
        ClickStage("1", 3);
        Assert.True(LevelsController.Instance.IsStageCompleted("1", 3));
        ClickStage("1", 3);
        Assert.False(LevelsController.Instance.IsStageCompleted("1", 3));
        Assert.True(LevelsController.Instance.IsStageCompleted("1", 2));
        Assert.True(LevelsController.Instance.IsLevelUnlocked("3"));

        // Stage reset: the unlocked levels before the last one go back to their first stage (a box says so).
        Tap("ButtonResetStageOne");
        Assert.False(LevelsController.Instance.IsStageCompleted("1", 1));
        Assert.True(LevelsController.Instance.IsLevelUnlocked("5"));
        PressMessageBoxButton();
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogMessageBox>() == null, 120), "box closed: " + Errors());

        // An unknown level applies the last one, which has no next level and a single stage: its stage 1 is
        // written, and its stage 2 takes no tap.
        Field("CheatSheetLevelsController/m_input").text = "none";
        Tap("ButtonApply");
        Host.RunFrame();
        string last = LevelsController.Instance.GetLastLevel().Id;
        Assert.Equal(last, LevelsController.Instance.GetLastUnlockedLevelId());
        ClickStage(last, 1);
        ClickStage(last, 2);
        Assert.True(LevelsController.Instance.IsStageCompleted(last, 1));
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());

        Tap("ButtonPrintPrefs");
        Assert.Equal(UserManager.Instance.Serialize("PlayerPrefs"), Field("InputFieldYo").text);

        // Reset, confirmed in its message box: the progress is gone and the title screen is loaded.
        Tap("ButtonReset");
        PressMessageBoxButton();
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Main, 600), "reset: " + Errors());
        Assert.False(LevelsController.Instance.IsLevelUnlocked("2"));
        Assert.Equal("1", LevelsController.Instance.GetLastUnlockedLevelId());
    }

    // The resources: all full, a value typed into one resource's field, all zero (each button reloads the
    // sheet, whose fields then show the new values), and Back to the title screen.
    [Fact]
    public void CheatSheetSetsTheResourcesAndGoesBack()
    {
        OpenCheatSheet();
        Assert.Equal(Amount(CurrencyType.Coin).ToString(), Field("ResourceCoin/m_input").text);

        Tap("ButtonFullResources");
        Assert.True(Host.RunUntil(() => GameObject.Find("ResourceWood/m_input") != null && Field("ResourceWood/m_input").text == "999999", 600), "full: " + Errors());
        Assert.Equal(999999, Amount(CurrencyType.Coin));
        Field("ResourceCoin/m_input").text = "250";
        Assert.Equal(250, Amount(CurrencyType.Coin));

        Tap("ButtonZeroResources");
        Assert.True(Host.RunUntil(() => GameObject.Find("ResourceWood/m_input") != null && Field("ResourceWood/m_input").text == "0", 600), "zero: " + Errors());
        Assert.Equal(0, Amount(CurrencyType.Coin));

        Tap("ButtonBack");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Main, 600), "back: " + Errors());
    }

    // Progress set past level 15 puts the Army in its last state: the map loads with its three soldier groups shown,
    // their animators set apart.
    [Fact]
    public void CheatSheetProgressPastTheArmyShowsItsSoldiersOnTheMap()
    {
        OpenCheatSheet();
        Field("CheatSheetLevelsController/m_input").text = "18";
        Tap("ButtonApply");
        Host.RunFrame();
        Tap("ButtonBack");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Main && GameObject.Find("ButtonPlay") != null, 600), "back: " + Errors());
        PlayToMap();

        FsmObject army = FsmController.Instance.GetFsmObject("Army");
        Assert.True(army.CurrentState == FsmStateArmy.Disabled);
        var groups = (List<ArmySoldiersGroup>)GameScenes.GetField(army.GetComponent<ArmyGraphics>(), "m_soldiersGroups");
        Assert.Equal(3, groups.Count);
        Assert.All(groups.SelectMany(group => group.Soldiers), soldier => Assert.NotEqual(1f, soldier.GetComponent<Animator>().speed));
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    private void PressMessageBoxButton()
    {
        Press(WaitForDialog<DialogMessageBox>(120), 0);
    }

    private static bool IsPlaying(string clip)
    {
        return AudioManager.Instance.GetAudioSource(clip) != null;
    }

    [Fact]
    public void MatchSoundsThroughAudioManagerOnlyWithSoundOnAndMusicFollowsItsSetting()
    {
        StartToTitle();
        AudioSource music = UnityEngine.Object.FindObjectOfType<BackgroundMelodyPlayer>().GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.False(music.mute);

        UserManager.Instance.SetValue("Music", false);
        Assert.True(music.mute);
        UserManager.Instance.SetValue("Music", true);
        Assert.False(music.mute);

        // Level 2-1: two A1 at (0,0) and (1,0), two A2 at (1,2) and (2,2); the queue gives A1 then A2.
        UserManager.Instance.SetValue("Sound", false);
        PlayToMap();
        LoadLevel("2", 1);
        PressCell(2, 0);
        Assert.False(Host.RunUntil(() => IsPlaying("match"), 60));
        Assert.Equal(PieceType.A2, GameManager.Instance.GameBoard.GetPieceAtCell(new CellPoint(2, 0)));

        UserManager.Instance.SetValue("Sound", true);
        PressCell(3, 2);
        Assert.True(Host.RunUntil(() => IsPlaying("match"), 60));
        Host.RunFrames(60);
        Assert.Equal(PieceType.A3, GameManager.Instance.GameBoard.GetPieceAtCell(new CellPoint(3, 2)));
    }

    [Fact]
    public void FirstLevelTutorialStartsOnItsBoardAndFollowsTheMoveItAsksFor()
    {
        StartToTitle();
        PlayToMap();
        GameBoard board = LoadLevel("1", 1);

        // The board is ready: the first-match tutorial waits behind its intro bubble.
        TutorialGeneric tutorial = GameManager.Instance.TutorialController.GetCurrentTutorial();
        Assert.True(tutorial is TutorialFirstMatch, "tutorial: " + Errors());
        Assert.Equal(0, tutorial.GetStep());
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<TutorialBober>() != null
            && UnityEngine.Object.FindObjectOfType<TutorialBober>().CurrentDialogState == DialogState.Displayed, 120), "bubble: " + Errors());
        Host.RunFrames(30);
        DialogsController.Instance.CloseLastDialog();
        Assert.True(Host.RunUntil(() => tutorial.GetStep() == 1, 120), "step 1: " + Errors());
        Assert.True(board.IsCellLocked(new CellPoint(1, 1)));
        Assert.False(board.IsCellLocked(new CellPoint(2, 1)));

        // A tap elsewhere is refused; the cell the hand points at takes the piece and moves the tutorial on.
        TapCell(1, 1);
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(1, 1)));
        Assert.Equal(1, tutorial.GetStep());
        TapCell(2, 1);
        Assert.Equal(PieceType.A1, board.GetPieceAtCell(new CellPoint(2, 1)));
        Assert.Equal(2, tutorial.GetStep());
        Assert.False(board.IsCellLocked(new CellPoint(1, 1)));
    }
}
