using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Config;
using UnityEngine;
using Xunit;

// The board's jobs, through the game booted as the example host boots it: a level starts from the scene
// parameters and its file, pieces are dragged with the mouse from the regions onto the board, and the board,
// the missions and the player's progress are checked after frames have run.
public class BoardTests : GameTest
{
    private bool m_curtainHidden;
    private readonly List<string> m_dialogsShown = new List<string>();

    public BoardTests()
    {
        EventDispatcher.Instance.AddListener<StartSceneTransitionEvent>(e => m_curtainHidden = e.State == SceneTransitionState.Hided);
        EventDispatcher.Instance.AddListener<DialogChangedStateEvent>(e =>
        {
            if (e.Self.CurrentDialogState == DialogState.Displayed)
            {
                m_dialogsShown.Add(e.Self.GetType().Name);
            }
        });
    }

    // Boots to the title screen, taps Play, and from the map loads the Game scene with the level as DialogLoadLevel does (a
    // life locked for the attempt), and waits for the level to be ready.
    private GameBoard StartLevel(string level, int stage, Action beforeLevel = null)
    {
        StartToTitle();
        PlayToMap();

        if (beforeLevel != null)
        {
            beforeLevel();
        }

        return LoadLevel(level, stage, LifeController.Instance.LockLife);
    }

    // Runs frames until the Game scene's curtain is asked to hide and the pieces' spawn animation is over.
    private GameBoard WaitForLevel()
    {
        Assert.True(Host.RunUntil(() => m_curtainHidden && GameManager.Instance.GameBoard != null, 600),
            "game: " + ScenesManager.Instance.CurrentScene + " " + string.Join("\n", Host.Exceptions.Select(e => e.ToString())));
        Host.RunFrames(120);
        return GameManager.Instance.GameBoard;
    }

    // Presses the mouse over a world point, moves it to another in steps and lets it go there.
    private static void Drag(Vector3 from, Vector3 to)
    {
        Host.SetMouse(GameBoardScene.ToScreen(from), true);
        Host.RunFrame();
        for (int i = 1; i <= 5; i++)
        {
            Host.SetMouse(GameBoardScene.ToScreen(Vector3.Lerp(from, to, i / 5f)), true);
            Host.RunFrame();
        }
        Host.SetMouse(GameBoardScene.ToScreen(to), false);
        Host.RunFrames(90);
    }

    // Drags the piece from a region to a board cell; the piece is drawn 0.7 of its height above the
    // finger, so the finger stops that much below the cell.
    private static void DragToCell(Component region, int x, int y)
    {
        var target = GameBoardScene.CellCenter(x, y) - new Vector3(0f, 70f, 0f);
        Drag(region.transform.position, target);
    }

    [Fact]
    public void LevelStartsFromItsFile()
    {
        var board = StartLevel("2", 1);

        Assert.Equal("2", GameManager.Instance.CurrentLevel.Id);
        Assert.Equal(PieceType.A1, board.GetPieceAtCell(new CellPoint(0, 0)));
        Assert.Equal(PieceType.A2, board.GetPieceAtCell(new CellPoint(2, 2)));
        Assert.Equal(PieceType.Wall, board.GetPieceAtCell(new CellPoint(4, 0)));
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(3, 3)));
        Assert.Equal(PieceType.A1, board.Respawn.GetContainedPieceType());
        Assert.Equal(20, MovesLeft());
        Assert.NotNull(GameManager.Instance.GameBoardRenderer.GetPieceAt(new CellPoint(0, 0)));
        Assert.Equal(new[] { "DialogLevelTarget" }, m_dialogsShown);
        Assert.Equal(0, DialogsController.Instance.GetCountDialogs());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PlacedPieceMergesScoresAndCountsTheMove()
    {
        var board = StartLevel("2", 1);

        DragToCell(board.Respawn, 2, 0);

        Assert.Equal(PieceType.A2, board.GetPieceAtCell(new CellPoint(2, 0)));
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(0, 0)));
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(1, 0)));
        Assert.Equal(30, GameManager.Instance.MissionController.GetCurrentScoreMission().CurrentValue);
        Assert.Equal(19, MovesLeft());
        Assert.Equal(1, GameManager.Instance.Moves);
        Assert.Equal(PieceType.A2, board.Respawn.GetContainedPieceType());
        Assert.Empty(Host.Exceptions);
    }

    [Fact]
    public void PlacementOnATakenOrLockedCellIsRefused()
    {
        var board = StartLevel("2", 1);

        DragToCell(board.Respawn, 1, 2);
        board.LockCell(new CellPoint(3, 3));
        DragToCell(board.Respawn, 3, 3);

        Assert.Equal(PieceType.A2, board.GetPieceAtCell(new CellPoint(1, 2)));
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(3, 3)));
        Assert.Equal(20, MovesLeft());
        Assert.Equal(PieceType.A1, board.Respawn.GetContainedPieceType());
    }

    [Fact]
    public void PieceSetAsideInStorageComesBack()
    {
        var board = StartLevel("2", 1);
        // A player who has had the storage tutorial (on a first drop to the storage it locks the board).
        UserManager.Instance.SetValue<int>("TutorialStorageState", 1);

        Drag(board.Respawn.transform.position, board.Storage.transform.position - new Vector3(0f, 70f, 0f));
        Assert.Equal(PieceType.A1, board.Storage.GetContainedPieceType());
        Assert.Equal(PieceType.A2, board.Respawn.GetContainedPieceType());
        Assert.Equal(20, MovesLeft());

        DragToCell(board.Storage, 2, 0);

        Assert.Equal(PieceType.None, board.Storage.GetContainedPieceType());
        Assert.Equal(PieceType.A2, board.GetPieceAtCell(new CellPoint(2, 0)));
        Assert.Equal(19, MovesLeft());
    }

    // Taps (presses and releases without moving) a board cell.
    private static void TapCell(int x, int y)
    {
        TapAt(GameBoardScene.CellCenter(x, y));
    }

    private static void TapAt(Vector3 world)
    {
        var screen = GameBoardScene.ToScreen(world);
        Host.SetMouse(screen, true);
        Host.RunFrame();
        Host.SetMouse(screen, false);
        Host.RunFrames(150);
    }

    [Fact]
    public void BoostersFromTheInventoryChangeTheBoardAndAreTakenFromStock()
    {
        var board = StartLevel("4", 1, () =>
        {
            UserManager.Instance.SetValue<ObscuredInt>(CurrencyType.PgotSaw.ToString(), 2);
            UserManager.Instance.SetValue<ObscuredInt>(CurrencyType.PgotCrystal.ToString(), 1);
            UserManager.Instance.SetValue<ObscuredInt>(CurrencyType.PgotJohn.ToString(), 2);
        });

        DragToCell(board.GetInventoryItem(CurrencyType.PgotSaw), 1, 0);
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(1, 0)));
        Assert.Equal(1, Amount(CurrencyType.PgotSaw));

        DragToCell(board.GetInventoryItem(CurrencyType.PgotCrystal), 1, 2);
        Assert.Equal(PieceType.A3, board.GetPieceAtCell(new CellPoint(1, 2)));
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(0, 2)));
        Assert.Equal(0, Amount(CurrencyType.PgotCrystal));

        // John's helicopter lifts the piece off its cell and hands it back to the respawn.
        DragToCell(board.GetInventoryItem(CurrencyType.PgotJohn), 0, 5);
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(0, 5)));
        Assert.Equal(PieceType.A3, board.Respawn.GetContainedPieceType());
        Assert.Equal(1, Amount(CurrencyType.PgotJohn));
        Assert.Equal(PieceType.Helicopter, board.GetInventoryItem(CurrencyType.PgotJohn).GetContainedPieceType());
    }

    [Fact]
    public void WalkerWalksAndChestOpensWithItsReward()
    {
        var board = StartLevel("10", 1);
        int coins = Amount(CurrencyType.Coin);

        DragToCell(board.Respawn, 3, 1);

        Assert.Equal(PieceType.A2, board.GetPieceAtCell(new CellPoint(3, 1)));
        Assert.NotEqual(PieceType.B1, board.GetPieceAtCell(new CellPoint(0, 5)));
        Assert.True(((ChestSoul)board.Souls[new CellPoint(3, 0)]).IsOpened());

        TapCell(3, 0);

        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(3, 0)));
        Assert.False(board.Souls.ContainsKey(new CellPoint(3, 0)));
        Assert.Equal(PieceType.Crystal, board.GetInventoryItem(CurrencyType.PgotCrystal).GetContainedPieceType());
        Assert.Equal(coins + 20, Amount(CurrencyType.Coin));
    }

    // Level 8: fog lifts around a match; the A5 made next levitates with the respawn over the board until a tap places
    // it; the next match wins.
    [Fact]
    public void LevelEightPlaysThroughFogAndLevitation()
    {
        var board = StartLevel("8", 1);
        Assert.True(board.GetCellModifiers(new CellPoint(2, 2)).Has(CellModifierType.FogOfWar));

        DragToCell(board.Respawn, 2, 1);

        Assert.Equal(PieceType.A3, board.GetPieceAtCell(new CellPoint(2, 1)));
        Assert.False(board.GetCellModifiers(new CellPoint(2, 2)).Has(CellModifierType.FogOfWar));
        Assert.False(board.GetCellModifiers(new CellPoint(0, 0)).Has(CellModifierType.FogOfWar));
        Assert.True(board.GetCellModifiers(new CellPoint(3, 2)).Has(CellModifierType.FogOfWar));

        var panel = board.Respawn.transform.parent.position;
        TapCell(3, 5);
        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(4, 5)));
        Assert.Equal(PieceType.A5, board.Respawn.GetContainedPieceType());
        TapCell(3, 4);
        Assert.Equal(PieceType.A5, board.GetPieceAtCell(new CellPoint(3, 4)));
        Assert.Equal(panel, board.Respawn.transform.parent.position);
        Assert.Equal(GameBoardScene.BOTTOM_PANEL, board.Respawn.transform.position);

        TapCell(5, 2);
        WaitForDialog<WinSceneDialog>(900);
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    [Fact]
    public void SheriffMarksCellsWhenHisMovesRunLow()
    {
        var board = StartLevel("11", 1);
        Assert.NotNull(board.CellsKiller);
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<CellsKillerTarget>());

        DragToCell(board.Respawn, 4, 4);

        Assert.Equal(2, MovesLeft());
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<CellsKillerTarget>().Length);
    }

    // The win: WellDone, then the win scene (ended by the player's tap before its coins have all fallen), then LevelCompleted,
    // which credits the rewards; when it closes the map loads with the completed stage.
    [Fact]
    public void ReachingTheTargetLeadsThroughTheWinSequenceToTheMap()
    {
        var board = StartLevel("2", 2);
        int coins = Amount(CurrencyType.Coin);
        int lives = LifeController.Instance.CurrentLivesCount;

        DragToCell(board.Respawn, 2, 0);
        WinSceneDialog winScene = null;
        Assert.True(Host.RunUntil(() => (winScene = UnityEngine.Object.FindObjectOfType<WinSceneDialog>()) != null
            && winScene.CurrentDialogState == DialogState.Displayed, 600), string.Join("\n", Host.Exceptions));
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<WinSceneCoinsEmmiter>());
        Host.RunFrames(30);
        Press(winScene, "ButtonTap");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map, 900), string.Join("\n", Host.Exceptions));

        Assert.Equal(new[] { "DialogLevelTarget", "WellDone", "WinSceneDialog", "LevelCompleted" }, m_dialogsShown);
        Assert.True(LevelsController.Instance.IsStageCompleted("2", 2));
        Assert.Equal(30, LevelsController.Instance.GetStageScore("2", 2));
        var def = (ReturnToMapDef)ScenesManager.Instance.SceneParams[GlobalParams.ReturnToMapDef];
        Assert.True(def.IsCompleted);
        Assert.Equal("2", def.LevelId);
        Assert.Equal(2, def.Stage);
        Assert.Contains(def.Rewards, p => p.Currency == CurrencyType.Wood && p.Amount == 2);
        Assert.Equal(coins + 30, Amount(CurrencyType.Coin));
        Assert.Equal(lives + 1, LifeController.Instance.CurrentLivesCount);
        Assert.Empty(Host.Exceptions);
    }

    // The loss: out of moves, the buy-moves offer opens; closing it opens DialogLevelFailed, whose restart reloads the level
    // with the locked life spent (and a new one locked); lost again, its map button goes back to the map.
    [Fact]
    public void RunningOutOfMovesOffersMovesThenLevelFailedRestartsOrGoesToTheMap()
    {
        var board = StartLevel("2", 3);
        int lives = LifeController.Instance.CurrentLivesCount;

        DragToCell(board.Respawn, 3, 3);
        var shop = WaitForDialog<DialogShop>();
        Assert.Equal(ShopType.OutOfMoves, shop.DialogType);
        Assert.Equal(1, LevelsController.Instance.GetStageAttempts("2", 3));
        Press(shop, "m_closeButton");
        Press(WaitForDialog<DialogLevelFailed>(), 1);
        board = WaitForLevel();

        Assert.Equal(PieceType.Free, board.GetPieceAtCell(new CellPoint(3, 3)));
        Assert.Equal(1, MovesLeft());
        Assert.Equal(lives - 1, LifeController.Instance.CurrentLivesCount);
        Assert.True(LifeController.Instance.LockedLife.IsLockedLifeExists);

        DragToCell(board.Respawn, 3, 3);
        Press(WaitForDialog<DialogShop>(), "m_closeButton");
        Press(WaitForDialog<DialogLevelFailed>(), 0);
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map, 600), string.Join("\n", Host.Exceptions));
        Assert.Equal(2, LevelsController.Instance.GetStageAttempts("2", 3));
        Assert.Empty(Host.Exceptions);
    }

    // Level 16: the well on the board starts broken; the water the A1 pieces carry repairs it, which builds the well
    // and wins the level; the win sets the map's well rebuilt.
    [Fact]
    public void BoardBuildingRepairedByItsResourceWinsTheLevel()
    {
        var board = StartLevel("16", 1);
        GameBoardBuilding well = UnityEngine.Object.FindObjectOfType<GameBoardBuilding>();
        Assert.False(((GameObject)GameScenes.GetField(well, "m_fixed")).activeSelf);

        DragToCell(board.Respawn, 2, 0);
        WinSceneDialog winScene = WaitForDialog<WinSceneDialog>(900);

        Assert.True(((GameObject)GameScenes.GetField(well, "m_fixed")).activeSelf);
        Assert.False(((GameObject)GameScenes.GetField(well, "m_broken")).activeSelf);
        Assert.Equal(1, GameManager.Instance.MissionController.GetCurrentBuildMission().CurrentValue);
        Assert.Equal("Well:Rebuilded", UserManager.Instance.GetValue("Fsm/States/Well", string.Empty));
        Host.RunFrames(30);
        Press(winScene, "ButtonTap");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map, 900), Errors());
        Assert.True(LevelsController.Instance.IsStageCompleted("16", 1));
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    // Level 17-1: the wood the A1 pieces carry counts for the collect goal, and comes into the purse with the win.
    [Fact]
    public void CargoCollectedOnALevelIsCreditedWithTheWin()
    {
        var board = StartLevel("17-1", 1);

        DragToCell(board.Respawn, 2, 0);
        WinSceneDialog winScene = WaitForDialog<WinSceneDialog>(900);
        Assert.Equal(3, GameManager.Instance.MissionController.GetCurrentCollectMission().CurrentValue);
        Host.RunFrames(30);
        Press(winScene, "ButtonTap");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map, 900), Errors());

        Assert.Equal(3, Amount(CurrencyType.Wood));
        var def = (ReturnToMapDef)ScenesManager.Instance.SceneParams[GlobalParams.ReturnToMapDef];
        Assert.Contains(def.Rewards, p => p.Currency == CurrencyType.Wood && p.Amount == 3);
    }

    // A tap on an empty booster slot opens its shop (with its texts); the booster bought there for coins fills the slot (John's through
    // the helipad event) and is used in the same level by taps.
    [Fact]
    public void BoosterBoughtFromItsEmptySlotFillsItAndIsUsed()
    {
        var board = StartLevel("4", 1, () => UserManager.Instance.SetValue<ObscuredInt>(CurrencyType.Coin.ToString(), 1000));

        foreach (CurrencyType currency in new[] { CurrencyType.PgotSaw, CurrencyType.PgotCrystal, CurrencyType.PgotJohn })
        {
            InventoryItem slot = board.GetInventoryItem(currency);
            TapAt(slot.transform.position);
            DialogShop shop = WaitForDialog<DialogShop>();
            Assert.NotEqual(string.Empty, ((UnityEngine.UI.Text)GameScenes.GetField(shop, "m_titleSecond")).text);
            shop.GetComponentsInChildren<DialogShopItem>().First(item => item.Index == 0).Button.onClick.Invoke();
            Press(WaitForDialog<DialogMessageBox>(), 0);
            Assert.True(Host.RunUntil(() => slot.GetContainedPieceType() != PieceType.None, 600), currency + ": " + Errors());
        }
        Assert.Equal(PieceType.Helicopter, board.GetInventoryItem(CurrencyType.PgotJohn).GetContainedPieceType());

        // In tap mode the slot tapped last is the one that a cell tap uses.
        TapAt(board.GetInventoryItem(CurrencyType.PgotSaw).transform.position);
        TapAt(board.GetInventoryItem(CurrencyType.PgotCrystal).transform.position);
        TapCell(1, 2);
        Assert.Equal(PieceType.A3, board.GetPieceAtCell(new CellPoint(1, 2)));
        Assert.Equal(0, Amount(CurrencyType.PgotCrystal));
        Assert.Equal(1, Amount(CurrencyType.PgotSaw));
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    // A life left by leaving after a move is lost: the exit prompt's map button keeps the lock, and the next
    // Play from the map still takes a life of its own (so a win gives back only that one); the next start is
    // not reported as abandoned.
    [Fact]
    public void LifeLeftByExitingAfterAMoveIsLostAndTheNextPlayTakesAnother()
    {
        StartToTitle();
        LevelsController.Instance.SetStageCompleted("1", 1, 100);
        PlayToMap();
        int lives = LifeController.Instance.CurrentLivesCount;

        DragToCell(PlayFromMap("2").Respawn, 4, 4);
        Host.PressKey(KeyCode.Escape);
        Press(WaitForDialog<DialogLevelFailed>(), 0);
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map && CurtainHidden, 600), Errors());
        Assert.Equal(lives - 1, LifeController.Instance.CurrentLivesCount);

        bfgGameReporting.ClearLoggedEvents();
        PlayFromMap("2");
        Assert.Equal(lives - 2, LifeController.Instance.CurrentLivesCount);
        Assert.True(LifeController.Instance.LockedLife.IsLockedLifeExists);
        Assert.Equal("0", bfgGameReporting.LoggedEvents.Single(e => e.Details3 == "start").AdditionalDetails["abandon"]);
        Assert.Empty(Host.Exceptions);
    }

    // A win is reported (the success of the stage), and its reward, credited by LevelCompleted, waits for its claim on the
    // map: a restart before the claim shows the claim again.
    [Fact]
    public void WinIsReportedAndItsRewardWaitsForItsClaimAcrossARestart()
    {
        StartToTitle();
        LevelsController.Instance.SetStageCompleted("1", 1, 100);
        LevelsController.Instance.SetStageCompleted("2", 1, 100);
        PlayToMap();
        bfgGameReporting.ClearLoggedEvents();

        DragToCell(PlayFromMap("2").Respawn, 2, 0);
        WinSceneDialog winScene = WaitForDialog<WinSceneDialog>();
        Host.RunFrames(30);
        Press(winScene, "ButtonTap");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map
            && UnityEngine.Object.FindObjectOfType<DialogRebuild>() != null, 900), Errors());
        bfgGameReporting.CustomEvent win = bfgGameReporting.LoggedEvents.Single(e => e.Details3 == "success");
        Assert.Equal(new[] { "progression", "main", "1-2_2", "0" }, new[] { win.Details1, win.Details2, win.Name, win.AdditionalDetails["abandon"] });
        Assert.Equal("2@2", UserManager.Instance.GetValue(UMFields.PENDING_REWARD, string.Empty));

        Restart();
        StartToTitle();
        PlayToMap();
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<DialogRebuild>() != null, 300), Errors());
        Assert.Equal("2@2", UserManager.Instance.GetValue(UMFields.PENDING_REWARD, string.Empty));
        Assert.Empty(Host.Exceptions);
    }

    // Level 5's crystal tutorial: once the crystal it points at is placed, the other boosters' slots take taps again.
    [Fact]
    public void CrystalTutorialGivesTheOtherBoostersBackOnceItsCrystalIsPlaced()
    {
        var board = StartLevel("5", 1, () => UserManager.Instance.SetValue<ObscuredInt>(CurrencyType.PgotSaw.ToString(), 0));
        Assert.True(GameManager.Instance.TutorialController.GetCurrentTutorial() is TutorialCrystal);
        DragToCell(board.Respawn, 5, 0);
        DragToCell(board.Respawn, 3, 3);
        CloseBubble<TutorialBober>();
        TapCell(2, 3);
        Assert.Equal(PieceType.A3, board.GetPieceAtCell(new CellPoint(2, 3)));
        TapAt(board.GetInventoryItem(CurrencyType.PgotSaw).transform.position);
        WaitForDialog<DialogShop>();
    }

    // Level 6 with no crystal: the tutorial sends the player to the crystal shop, guides the free crystal onto the A3
    // pair, and then gives the other boosters' slots back.
    [Fact]
    public void BuyBoosterTutorialGuidesTheFreeCrystalAndGivesTheBoostersBack()
    {
        var board = StartLevel("6", 1, () => UserManager.Instance.SetValue<ObscuredInt>(CurrencyType.PgotCrystal.ToString(), 0));
        DragToCell(board.Respawn, 5, 0);
        CloseBubble<TextBober>();
        TapAt(board.GetInventoryItem(CurrencyType.PgotCrystal).transform.position);
        DialogShop shop = WaitForDialog<DialogShop>();
        shop.GetComponentsInChildren<DialogShopItem>().First(item => item.Index == 0).Button.onClick.Invoke();
        Assert.True(Host.RunUntil(() => Amount(CurrencyType.PgotCrystal) == 1, 300), "free crystal: " + Errors());
        Host.RunFrames(180);
        TapCell(2, 5);
        Assert.Equal(PieceType.A4, board.GetPieceAtCell(new CellPoint(2, 5)));
        Assert.Equal(0, Amount(CurrencyType.PgotCrystal));
        TapAt(board.GetInventoryItem(CurrencyType.PgotSaw).transform.position);
        WaitForDialog<DialogShop>();
    }

    // Taps the level's button on the map and the level dialog's Play, and waits for the level.
    private GameBoard PlayFromMap(string level)
    {
        Host.RunFrames(30);
        Tap("Level (" + level + ")/LevelButton");
        WaitForDialog<DialogLoadLevel>(300);
        m_curtainHidden = false;
        Tap("ButtonPLay");
        return WaitForLevel();
    }

    // Waits for the tutorial bubble of type T and clicks its close button (a tap shows its next text, if any) until
    // it is gone.
    private void CloseBubble<T>() where T : DialogGeneric2
    {
        T bubble = WaitForDialog<T>(300);
        var close = (UnityEngine.UI.Button)GameScenes.GetField(bubble, "m_btnClose");
        Assert.True(Host.RunUntil(() =>
        {
            if (bubble == null)
            {
                return true;
            }
            Click(close);
            return false;
        }, 300), typeof(T).Name + " does not close");
        Host.RunFrames(30);
    }

    // A new player from the program's start: the map's first level, its Play, the intro bubble, the moves the tutorial's
    // hand points at (its bubble after the first match points at the piece to build: the mission widgets are on the
    // screen), the win made by a chained merge of four, and back on the map with the reward.
    [Fact]
    public void NewPlayerWinsTheFirstLevelThroughItsTutorialByTaps()
    {
        StartToTitle();
        PlayToMap();
        int coins = Amount(CurrencyType.Coin);
        Tap("Level (1)/LevelButton");
        Press(WaitForDialog<DialogLoadLevel>(120), "ButtonPLay");
        var board = WaitForLevel();
        var tutorial = GameManager.Instance.TutorialController.GetCurrentTutorial();
        Assert.Equal(new[] { MissionName.Score, MissionName.MovesLimit, MissionName.Build },
            UnityEngine.Object.FindObjectsOfType<TargetUIObject>().Select(w => w.MissionName).OrderBy(m => m));
        CloseBubble<TutorialBober>();

        TapCell(2, 1);
        TapCell(1, 1);
        TapCell(0, 1);
        Assert.Equal(4, tutorial.GetStep());
        Assert.Equal("17", WidgetText("TargetMovesPrefab(Clone)"));
        CloseBubble<TextBober>();
        Assert.Equal(5, tutorial.GetStep());
        TapCell(0, 3);
        TapCell(1, 3);
        TapCell(0, 2);
        Assert.Equal(PieceType.A3, board.GetPieceAtCell(new CellPoint(0, 2)));
        Assert.Equal("1/1", WidgetText("TargetPiecePrefab(Clone)"));

        var winScene = WaitForDialog<WinSceneDialog>(900);
        Host.RunFrames(30);
        Press(winScene, "ButtonTap");
        Assert.True(Host.RunUntil(() => ScenesManager.Instance.CurrentScene == Scenes.Map && m_curtainHidden, 900), string.Join("\n", Host.Exceptions));
        Assert.True(LevelsController.Instance.IsStageCompleted("1", 1));
        // The level's 3 stones and the first stage's prize of 20 coins, which the coin counter holds back until the claim.
        Assert.Equal(coins + 20, Amount(CurrencyType.Coin));
        Assert.Equal(ResourceItem.GetStringResourceCount(coins), CounterText("Coin"));
        Assert.Equal(3, Amount(CurrencyType.SpecialStone));
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    private static string WidgetText(string name)
    {
        return ((UnityEngine.UI.Text)GameScenes.GetField(GameObject.Find(name).GetComponent<TargetUIObject>(), "m_text")).text;
    }

    // Each start of level 1 in one run opens the intro bubble from the same prefab: the second bubble has its own
    // text templates too, shows its text and closes on its button.
    [Fact]
    public void IntroBubbleOfASecondStartInOneRunCloses()
    {
        StartToTitle();
        PlayToMap();
        for (int start = 0; start < 2; start++)
        {
            LoadLevel("1", 1);
            CloseBubble<TutorialBober>();
            Assert.Equal(1, GameManager.Instance.TutorialController.GetCurrentTutorial().GetStep());
        }
    }

    // Level 3: the first A3 built by a tap makes the tap tutorial speak, with the board locked until its bubble is
    // closed; the second A3 wins.
    [Fact]
    public void LevelThreeTapTutorialSpeaksAfterTheFirstBuildAndTheSecondWins()
    {
        var board = StartLevel("3", 1);

        TapCell(2, 0);
        Assert.Equal(PieceType.A3, board.GetPieceAtCell(new CellPoint(2, 0)));
        Assert.True(Host.RunUntil(() => UnityEngine.Object.FindObjectOfType<TextBober>() != null, 120), "bubble: " + Errors());
        Assert.True(board.IsCellLocked(new CellPoint(2, 4)));
        CloseBubble<TextBober>();
        Assert.Equal(200, GameManager.Instance.TutorialController.GetCurrentTutorial().GetStep());

        TapCell(2, 4);
        Assert.Equal(PieceType.A3, board.GetPieceAtCell(new CellPoint(2, 4)));
        WaitForDialog<WinSceneDialog>(900);
        Assert.True(Host.Exceptions.Count == 0 && LoggedExceptions.Count == 0, Errors());
    }

    // Presses the dialog's button of that name (m_closeButton: its close (X) button).
    private static void Press(Component dialog, string buttonName)
    {
        dialog.GetComponentsInChildren<UnityEngine.UI.Button>().First(b => b.name == buttonName).onClick.Invoke();
    }
}
