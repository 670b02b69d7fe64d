using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The start and the map, through the game booted as the example host boots it (GameScenes): from the boot
// scene to the title screen and the map, progress kept between starts, a level opened from its button,
// a level's reward claimed on the map, lives, a quest object stepping and paying, a building upgraded and
// its coins collected, the map's buttons (settings, debug, starter pack) and the building tutorial.
public class StartMapTests : GameTest
{
    [Fact]
    public void StartsFromBootSceneToTitleScreenAndMap()
    {
        StartToTitle();
        Assert.True(RaveController.Instance.IsInitialized);
        Assert.NotNull(ApplicationController.Instance.PurchaseService);
        MainScreenController main = UnityEngine.Object.FindObjectOfType<MainScreenController>();
        Assert.Equal("v1.0.0", ((Text)GameScenes.GetField(main, "m_textVersion")).text);
        Assert.Equal(Localizator.Instance.Get("common.btn.play"), ((Text)GameScenes.GetField(main, "m_playButtonText")).text);

        PlayToMap();
        Assert.Equal(5, (int)GameScenes.GetField(UnityEngine.Object.FindObjectOfType<MapLoader>(), "m_step"));
        Assert.True(InputController.Instance.InputEnabled);
        Assert.True(GameObject.Find("Level (1)/LevelButton").activeInHierarchy);
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    [Fact]
    public void ProgressIsSavedAndFoundByTheNextStart()
    {
        StartToTitle();
        string installId = UserManager.Instance.GetValue(UMFields.INSTALL_ID, string.Empty);
        Assert.True(UserManager.Instance.GetValue(UMFields.FIRST_RUN, false));
        LevelsController.Instance.SetStageCompleted("1", 1, 100);

        // A second start: everything read from the progress is dropped and the boot scene loaded again.
        Restart();
        StartToTitle();

        Assert.Equal(installId, UserManager.Instance.GetValue(UMFields.INSTALL_ID, string.Empty));
        Assert.False(UserManager.Instance.GetValue(UMFields.FIRST_RUN, true));
        Assert.Equal(Versions.USER_PROGRESS, UserManager.Instance.GetValue(UMFields.VERSION, 0));
        Assert.True(LevelsController.Instance.IsStageCompleted("1", 1));
        Assert.True(LevelsController.Instance.IsLevelUnlocked("2"));
    }

    // A stored progress that can't be read is started afresh, and what is won after it is still saved.
    [Fact]
    public void ProgressIsStillSavedAfterAnUnreadableOne()
    {
        ObscuredPrefs.SetString(UserManager.DEFAULT_FILE_PATH, "<config><broken");
        ObscuredPrefs.Save();
        StartToTitle();
        int coins = Amount(CurrencyType.Coin);
        CurrencyHelper.AddResource(CurrencyType.Coin, 25, "test");
        Restart();
        StartToTitle();
        Assert.Equal(coins + 25, Amount(CurrencyType.Coin));
    }

    [Fact]
    public void LevelButtonOpensLevelDialogAndPlayStartsTheLevelWithALifeLocked()
    {
        StartToTitle();
        PlayToMap();
        int lives = LifeController.Instance.CurrentLivesCount;

        Tap("Level (1)/LevelButton");
        DialogLoadLevel dialog = WaitForDialog<DialogLoadLevel>(120);
        Assert.Equal("1", GameScenes.GetField(dialog, "m_level"));
        Assert.Equal(1, GameScenes.GetField(dialog, "m_stage"));
        // The preview board holds level 1's cells (A1 A2 A2), and the stage panel marks stage 1.
        GameBoard preview = dialog.GetComponentInChildren<GameBoard>();
        Assert.Equal(PieceType.A2, preview.GetPieceAtCell(new CellPoint(2, 2)));
        Assert.Equal(3, dialog.GetComponentsInChildren<Piece>().Length);
        StagePanelScript stages = dialog.GetComponentInChildren<StagePanelScript>();
        Assert.Equal(((Transform[])GameScenes.GetField(stages, "m_parents"))[0], ((Transform)GameScenes.GetField(stages, "m_allocation")).parent);
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());

        dialog.OnClickLoadLevel();
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Game && Application.loadedLevelName == "Game", 300), "game: " + Errors());
        Assert.Equal("1", ScenesManager.Instance.SceneParams[GlobalParams.Level]);
        Assert.Equal("1", ScenesManager.Instance.SceneParams[GlobalParams.Stage]);
        Assert.True(LifeController.Instance.LockedLife.IsLockedLifeExists);
        Assert.Equal(lives - 1, LifeController.Instance.CurrentLivesCount);
    }

    [Fact]
    public void CompletedLevelRewardIsClaimedOnTheMapAndTheAvatarMovesOn()
    {
        StartToTitle();
        PlayToMap();
        int coins = Amount(CurrencyType.Coin);
        List<Price> rewards = LevelsController.Instance.GetRewardForLevel("1", 1);
        int coinReward = rewards.Where(e => e.Currency == CurrencyType.Coin).Sum(e => (int)e.Amount);
        Assert.True(coinReward > 0);

        // The map's debug button does what the Game scene does on a win.
        Tap("BtnCompleteLevel");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map && CurtainHidden
            && UnityEngine.Object.FindObjectOfType<DialogRebuild>() != null, 300), "claim: " + Errors());
        Assert.Equal(coins + coinReward, Amount(CurrencyType.Coin));
        Assert.True(LevelsController.Instance.IsStageCompleted("1", 1));
        Assert.True(LevelsController.Instance.IsLevelUnlocked("2"));

        Tap("DialogRebuild/m_button");
        Assert.True(Host.RunUntil(() => PlayerAvatar.GetPositionFromConfig() == "2"
            && !UnityEngine.Object.FindObjectOfType<PlayerAvatar>().IsMoving, 300), "avatar: " + Errors());
        Assert.Equal(MapLevelState.Bronze, GameObject.Find("Level (1)/LevelButton").GetComponent<LevelButton>().LevelState);
        Assert.Equal(string.Empty, UserManager.Instance.GetValue(UMFields.PENDING_REWARD, string.Empty));
        // The walk's end gives input back and starts the building tutorial's bubble.
        Assert.True(InputController.Instance.InputEnabled);
        Assert.False(MapController.Instance.TouchCameraControl.ForceEnableTouch);
        Assert.Equal(2, TutorialMapBuilding.I.State);
    }

    // The last level has no next one for the avatar to walk to: the claim of its win gives the input back all the same.
    [Fact]
    public void LastLevelRewardIsClaimedAndTheMapTakesInputAgain()
    {
        StartToTitle();
        LevelData last = LevelsController.Instance.GetLastLevel();
        for (LevelData level = last; level != null; level = level.Prev)
        {
            LevelsController.Instance.SetStageCompleted(level.Id, 1, 100);
        }
        UserManager.Instance.SetValue(UMFields.MAP_IS_INTRO_COMPLETED, true);
        PlayToMap();
        ReloadMap(new Dictionary<object, object> { { GlobalParams.ReturnToMapDef, new ReturnToMapDef
            { LevelId = last.Id, Stage = 1, IsCompleted = true, Rewards = LevelsController.Instance.GetRewardForLevel(last.Id, 1) } } });
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogRebuild>() != null, 300), "claim: " + Errors());
        Host.RunFrames(30);
        Tap("DialogRebuild/m_button");
        Host.RunFrames(300);
        Assert.True(InputController.Instance.InputEnabled, Errors());
        Assert.False(MapController.Instance.TouchCameraControl.ForceEnableTouch);
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    [Fact]
    public void LivesAreSpentGivenBackAndRestoredOverTime()
    {
        StartToTitle();
        LifeController lives = LifeController.Instance;
        int max = lives.MaxLivesCount;
        Assert.Equal(max, lives.CurrentLivesCount);
        Assert.Equal(-1, lives.TimeToRestoreNextLife);

        lives.LockLife();
        lives.UnlockLife();
        Assert.Equal(max, lives.CurrentLivesCount);

        lives.LockLife();
        lives.ConsumeLockedLife();
        lives.LockLife();
        lives.ConsumeLockedLife();
        Assert.Equal(max - 2, lives.CurrentLivesCount);
        int restoreTime = GameData.Instanse.LifesRestoreTime;
        Assert.InRange(lives.TimeToRestoreNextLife, restoreTime - 1, restoreTime);

        // One and a half restore periods later: one life is back, half a period to the next one.
        DateTime start = UserManager.Instance.GetValue(LifeController.RESTORE_START_KEY, DateTime.UtcNow);
        UserManager.Instance.SetValue(LifeController.RESTORE_START_KEY, start.AddSeconds(-1.5 * restoreTime));
        Assert.Equal(max - 1, lives.CurrentLivesCount);
        Assert.InRange(lives.TimeToRestoreNextLife, restoreTime / 2 - 1, restoreTime / 2 + 1);
    }

    // The scene's Castle with transitions, as a designer's scene holds them: it waits for level 1, then wants 3
    // stones; when they are there it asks for them (a rebuild dialog), and paying starts the rebuild.
    private static void BuildCastleQuest()
    {
        GameObject castle = GameObject.Find("Castle");
        PriceContainer price = castle.AddComponent<PriceContainer>();
        GameScenes.SetField(price, "m_tag", "rebuild");
        GameScenes.SetField(price, "m_prices", new List<Price> { new Price { Currency = CurrencyType.SpecialStone, Amount = 3 } });

        ObjectLogicType1 logic = castle.GetComponent<ObjectLogicType1>();

        AddTransition(castle, logic, FsmStateCastle.Hi, FsmStateCastle.WantResources,
            levels: new List<FsmTransitionConditionLevel> { new FsmTransitionConditionLevel("1", LevelStage.Any) });
        AddTransition(castle, logic, FsmStateCastle.WantResources, FsmStateCastle.HasResourses,
            prices: new List<FsmTransitionConditionPrice> { new FsmTransitionConditionPrice("rebuild", null, PriceCondition.CanPay) });
        AddTransition(castle, logic, FsmStateCastle.HasResourses, FsmStateCastle.Rebuilding);
        AddTransition(castle, logic, FsmStateCastle.Rebuilding, FsmStateCastle.Rebuilded);

        MapDialogDefWantResources dialog = castle.AddComponent<MapDialogDefWantResources>();
        GameScenes.ApplySerializedDefaults(castle);
        GameScenes.SetField(dialog, "m_affectedStates", new List<FsmState> { new FsmState(FsmStateCastle.HasResourses) });
        GameScenes.SetField(dialog, "m_priceContainerTag", "rebuild");
        GameScenes.SetField(dialog, "m_dialogPrefab", GameScenes.CreateDialogRebuildPrefab());
        GameScenes.SetField(dialog, "m_showPoint", new GameObject("ShowPoint"));
        dialog.OnOk.AddListener(x => logic.OnWantResourcesOk());
    }

    private FsmObject PlayToMapWithCastleQuest()
    {
        Host.RegisterScene(Scenes.Map.ToString(), () =>
        {
            GameScenes.BuildMap();
            BuildCastleQuest();
        });
        PlayToMap();
        return FsmController.Instance.GetFsmObject("Castle");
    }

    private static void AddTransition(GameObject target, MapFsmObject agent, Enum from, Enum to,
        List<FsmTransitionConditionLevel> levels = null, List<FsmTransitionConditionPrice> prices = null)
    {
        FsmTransition transition = target.AddComponent<FsmTransition>();
        GameScenes.SetField(transition, "m_stateFrom", new FsmState(from));
        GameScenes.SetField(transition, "m_stateTo", new FsmState(to));
        GameScenes.SetField(transition, "m_conditionLevels", levels ?? new List<FsmTransitionConditionLevel>());
        GameScenes.SetField(transition, "m_conditionPrices", prices ?? new List<FsmTransitionConditionPrice>());
        ((FsmTransition.TransitionEvent)GameScenes.GetField(transition, "m_onTransition")).AddListener(agent.OnTransition);
    }

    [Fact]
    public void QuestObjectStepsWhenItsConditionsHoldAndPaysThroughDialogRebuild()
    {
        StartToTitle();
        FsmObject castle = PlayToMapWithCastleQuest();
        Assert.True(castle.CurrentState == FsmStateCastle.WantResources, castle.CurrentState.ToString());
        Assert.Null(UnityEngine.Object.FindObjectOfType<DialogRebuild>());

        CurrencyHelper.AddResource(CurrencyType.SpecialStone, 3, "test");
        ReloadMap(null);
        castle = FsmController.Instance.GetFsmObject("Castle");
        Assert.True(castle.CurrentState == FsmStateCastle.HasResourses, castle.CurrentState.ToString());
        DialogRebuild dialog = UnityEngine.Object.FindObjectOfType<DialogRebuild>();
        Assert.NotNull(dialog);

        // A tap beside the dialog while it closes after its button cancels nothing.
        Host.RunFrames(30);
        Tap("DialogRebuild/m_button");
        TapBesideTheDialog();
        Assert.True(Host.RunUntil(() => castle.CurrentState == FsmStateCastle.Rebuilded, 600), "rebuild: " + Errors() + " " + castle.CurrentState);
        Assert.Equal(0, Amount(CurrencyType.SpecialStone));
        Assert.Equal("rebuild", UserManager.Instance.GetValue("Fsm/payments", string.Empty));
        Assert.Equal("Castle:Rebuilded", UserManager.Instance.GetValue("Fsm/States/Castle", string.Empty));
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    [Fact]
    public void BuildingUpgradePaysItsPriceAndItsCoinsAreCollected()
    {
        StartToTitle();
        int coins = Amount(CurrencyType.Coin);
        BuildingController building = PlayToMapWithBuildingOpen(10);
        Assert.NotNull(building.BuildingPanel);
        Click(building.BuildingPanel.ButtonBuild);
        Click(building.BuildingPanel.ButtonBuild);
        Assert.Equal(2, building.Desc.State);
        Assert.Equal(10 - 3 - 5, Amount(CurrencyType.SpecialStone));
        Assert.Equal(2, UserManager.Instance.GetValue("Map/BuildingLevel/Building_" + GameScenes.BUILDING_GUID + "/Setting", 0));

        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<BuildingCoinsReward>() != null, 120), "coins: " + Errors());
        Host.RunFrames(60);
        UnityEngine.Object.FindObjectOfType<BuildingCoinsReward>().GetComponent<Button>().onClick.Invoke();
        Assert.True(Host.RunUntil(() => Amount(CurrencyType.Coin) == coins + 50, 300), "collect: " + Errors());
        // The paid stones flew to the building as pooled icons, and the top panel's counter shows what is left.
        Assert.Equal(ResourceItem.GetStringResourceCount(2), CounterText("Stone"));
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    // A build tap with too few stones (3 of 5) is refused: the panel hides its tap target until they are there.
    [Fact]
    public void BuildTapWithTooFewStonesIsRefused()
    {
        StartToTitle();
        BuildingController building = PlayToMapWithBuildingOpen(6);
        Click(building.BuildingPanel.ButtonBuild);
        Click(building.BuildingPanel.ButtonBuild);
        Assert.Equal(1, building.Desc.State);
        Assert.Equal(3, Amount(CurrencyType.SpecialStone));
        Assert.False(building.BuildingPanel.ButtonBuild.gameObject.activeInHierarchy);
    }

    // Level 1 won and claimed on the map (after the first visit's intro): the building tutorial's bubble, then
    // its arrow over building 6 with the camera on it; the tap there hands on to the builder. The next claim
    // brings the arrow back with "Build here!", whose tap builds the first stage.
    [Fact]
    public void BuildingTutorialPointsAtBuilding6AndBuildsIt()
    {
        StartToTitle();
        PlayToMap();
        Assert.True(Host.RunUntil(() => Intro.IsCompleted, 300));
        ClaimNextLevel();
        TextBober bubble = WaitForDialog<TextBober>(300);
        Host.RunFrames(30);
        Click((Button)GameScenes.GetField(bubble, "m_btnClose"));
        Assert.True(Host.RunUntil(() => TutorialMapBuilding.I.State == 3, 300), "arrow: " + Errors());
        Host.RunFrames(30);
        Vector3 building = GameObject.Find("Building_" + GameScenes.BUILDING_GUID).transform.position;
        Assert.Equal(building, UnityEngine.Object.FindObjectOfType<TutorialArrow>().transform.position);
        Assert.Equal((Vector2)building, (Vector2)Camera.main.transform.position);

        Tap("TutorialMapBuilding/m_blockClick");
        Assert.Equal(4, TutorialMapBuilding.I.State);
        Assert.Null(GameObject.Find("TutorialMapBuilding/m_blockClick"));

        ClaimNextLevel();
        Assert.True(Host.RunUntil(() => TutorialMapBuilding.I.State == 6, 300), "build here: " + Errors());
        int stones = Amount(CurrencyType.SpecialStone);
        Tap("TutorialMapBuilding/m_blockClick");
        BuildingController controller = UnityEngine.Object.FindObjectOfType<BuildingController>();
        Assert.Equal(1, controller.Desc.State);
        Assert.Equal(stones - 3, Amount(CurrencyType.SpecialStone));
        Assert.Null(GameObject.Find("TutorialMapBuilding/m_blockClick"));
    }

    // Stones spent before the tutorial's tap on the builder: the builder asks for the next stage's stones
    // with the rebuild dialog, and its button, with too few, pays nothing and closes it.
    [Fact]
    public void BuildersDialogRefusesWhenTheStonesAreShort()
    {
        DialogRebuild dialog = OpenBuildersDialogShortOfStones();
        BuildingController building = UnityEngine.Object.FindObjectOfType<BuildingController>();
        Tap("DialogRebuild/m_button");
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogRebuild>() == null, 120), "close: " + Errors());
        Assert.Equal(1, building.Desc.State);
        Assert.Equal(0, Amount(CurrencyType.SpecialStone));
        Assert.Equal(5, TutorialMapBuilding.I.State);
    }

    // A tap on the map beside the builder's dialog cancels it.
    [Fact]
    public void TapBesideTheBuildersDialogCancelsIt()
    {
        OpenBuildersDialogShortOfStones();
        TapBesideTheDialog();
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogRebuild>() == null, 120), "cancel: " + Errors());
        Assert.Equal(1, UnityEngine.Object.FindObjectOfType<BuildingController>().Desc.State);
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    private static void TapBesideTheDialog()
    {
        var corner = new Vector3(600f, 900f, 0f);
        Host.SetMouse(corner, true);
        Host.RunFrame();
        Host.SetMouse(corner, false);
    }

    private DialogRebuild OpenBuildersDialogShortOfStones()
    {
        StartToTitle();
        LevelsController.Instance.SetStageCompleted("1", 1, 100);
        PlayerAvatar.SetPositionInConfig("2");
        UserManager.Instance.SetValue(UMFields.MAP_IS_INTRO_COMPLETED, true);
        CurrencyHelper.AddResource(CurrencyType.SpecialStone, 3, "test");
        PlayToMap();
        Assert.Equal(3, TutorialMapBuilding.I.State);
        BuildingController building = UnityEngine.Object.FindObjectOfType<BuildingController>();
        Click(building.BuildingPanel.ButtonBuild);
        Assert.Equal(0, Amount(CurrencyType.SpecialStone));

        Tap("TutorialMapBuilding/m_blockClick");
        DialogRebuild dialog = null;
        Assert.True(Host.RunUntil(() => (dialog = UnityEngine.Object.FindObjectOfType<DialogRebuild>()) != null, 60), "builder: " + Errors());
        Assert.Equal(Localizator.Instance.Get("builder.bober.1"), ((Text)GameScenes.GetField(dialog, "m_title")).text);
        Host.RunFrames(30);
        return dialog;
    }

    // The map's debug completion of the next level (as a win does it), and the claim of its reward.
    private void ClaimNextLevel()
    {
        MapController map = MapController.Instance;
        Tap("BtnCompleteLevel");
        Assert.True(Host.RunUntil(() => MapController.Instance != map && CurtainHidden
            && UnityEngine.Object.FindObjectOfType<DialogRebuild>() != null, 300), "claim: " + Errors());
        Tap("DialogRebuild/m_button");
    }

    // Levels 1 and 2 done, the intro seen and stones in hand: the map with building 6's panel.
    private BuildingController PlayToMapWithBuildingOpen(int stones)
    {
        LevelsController.Instance.SetStageCompleted("1", 1, 100);
        LevelsController.Instance.SetStageCompleted("2", 1, 100);
        UserManager.Instance.SetValue(UMFields.MAP_IS_INTRO_COMPLETED, true);
        CurrencyHelper.AddResource(CurrencyType.SpecialStone, stones, "test");
        PlayToMap();
        return UnityEngine.Object.FindObjectOfType<BuildingController>();
    }

    // Level 15 (and 17) unlocked: the map reads the Army's and the Castle's quest states, which the scene holds.
    [Fact]
    public void MapWithLevel15UnlockedReadsTheQuestObjectsAndMakesTheBuildingPanel()
    {
        StartToTitle();
        LevelsController.Instance.UnlockLevel("17", 1);
        UserManager.Instance.SetValue(UMFields.MAP_IS_INTRO_COMPLETED, true);
        PlayToMap();

        Assert.Equal(5, (int)GameScenes.GetField(UnityEngine.Object.FindObjectOfType<MapLoader>(), "m_step"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<BuildingController>().BuildingPanel);
        Assert.True(FsmController.Instance.GetFsmObject("Army").CurrentState == FsmStateArmy.Hi);
        Assert.False(GameObject.Find("Level (15a)").GetComponentInChildren<LevelButton>(true).gameObject.activeSelf);
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    [Fact]
    public void SettingsButtonOpensTheSettingsDialog()
    {
        StartToTitle();
        PlayToMap();

        Tap("BtnSetting");
        WaitForDialog<DialogSetting>(120);
    }

    // The debug buttons: a forced FSM step moves a quest object whose conditions now hold, the toggle
    // hides the debug buttons (not itself nor the settings) and shows them again, and a reload builds
    // the map anew.
    [Fact]
    public void DebugButtonsStepTheQuestsToggleTheDebugObjectsAndReloadTheMap()
    {
        StartToTitle();
        FsmObject castle = PlayToMapWithCastleQuest();
        CurrencyHelper.AddResource(CurrencyType.SpecialStone, 3, "test");
        Tap("BtnForceFsmStep");
        Assert.True(castle.CurrentState == FsmStateCastle.HasResourses, castle.CurrentState.ToString());

        GameObject cheatSheet = GameObject.Find("BtnCheatSheet");
        Tap("BtnToogleDbg");
        Assert.False(cheatSheet.activeSelf);
        Assert.False(GameObject.Find("CanvasUI").transform.Find("BtnCompleteLevel").gameObject.activeSelf);
        Assert.True(GameObject.Find("BtnToogleDbg").activeSelf && GameObject.Find("BtnSetting").activeSelf);
        Tap("BtnToogleDbg");
        Assert.True(cheatSheet.activeSelf);

        MapController map = MapController.Instance;
        Tap("BtnReloadScene");
        Assert.True(Host.RunUntil(() => MapController.Instance != map && MapController.Instance != null
            && InputController.Instance.InputEnabled, 600), "reload: " + Errors());
    }

    // Reset asks first; its OK deletes the progress and goes back to the title screen: the next start
    // begins anew.
    [Fact]
    public void ResetProgressButtonDeletesTheProgressAfterAsking()
    {
        StartToTitle();
        LevelsController.Instance.SetStageCompleted("1", 1, 100);
        PlayToMap();

        Tap("BtnResetProgress");
        Press(WaitForDialog<DialogMessageBox>(120), 0);
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Main
            && UnityEngine.Object.FindObjectOfType<MainScreenController>() != null, 600), "title: " + Errors());

        Restart();
        StartToTitle();
        Assert.True(UserManager.Instance.GetValue(UMFields.FIRST_RUN, false));
        Assert.False(LevelsController.Instance.IsStageCompleted("1", 1));
    }

    // The starter pack's button counts down its 48 hours and opens the full shop, the pack first; once the
    // time is over the next map has no such button.
    [Fact]
    public void StarterPackButtonOpensTheFullShopUntilItsTimeRunsOut()
    {
        StartToTitle();
        PlayToMap();
        Assert.Equal("1d 23h ", GameObject.Find("StarterPackButton/m_timerLabel").GetComponent<Text>().text);

        Tap("StarterPackButton");
        DialogShop shop = WaitForDialog<DialogShop>(120);
        Assert.Single(shop.GetComponentsInChildren<DialogShopStarterPack>());
        Assert.NotEmpty(shop.GetComponentsInChildren<DialogShopScrollInapps>());

        UserManager.Instance.SetValue("starterPackTimeStamp", DateTime.UtcNow.AddHours(-48));
        ReloadMap(null);
        Assert.Null(GameObject.Find("StarterPackButton"));
    }

    [Fact]
    public void LevelFileNamesParseIntoLevelsAndSideQuests()
    {
        var side = new LevelDefComparable("Level_15-2_3.xml");
        Assert.Equal("15-2", side.LevelId);
        Assert.Equal(15, side.Level);
        Assert.Equal(3, side.Stage);
        Assert.False(side.IsMain);
        Assert.True(new LevelDefComparable("7_1").IsMain);
        Assert.True(side.CompareTo(new LevelDefComparable("Level_16_1")) < 0);
        Assert.True(side.CompareTo(new LevelDefComparable("Level_15_3")) > 0);
        Assert.Throws<ArgumentException>(() => new LevelDefComparable("Level_x"));
    }
}
