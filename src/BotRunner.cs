/*
 * Builds scripted playthroughs of the game by adding actions to the shared Automator.Bot.Instance
 * queue: taps on named buttons, waits on dialog states, events, input or fixed time, attempt
 * selection, and piece placements on board cells. Small helpers such as StartLevel,
 * CloseTargetStreak, the Close… methods, ClickButtonOnBubble, CloseBubble and ClaimReward hold the
 * recurring dialog sequences. The per-level and per-quest methods combine those helpers with
 * level-specific cell lists. NormalPlayer chains a fixed subset of them, so the first action of
 * each method depends on the screen left by the one queued before it. The only state touched is
 * the bot singleton's queue and Unity's global Time.timeScale, and apart from TestCase2 nothing
 * here calls Run.
 */
using UnityEngine;

/// <summary>
/// The class has no fields, and every member is static and only adds actions to
/// Automator.Bot.Instance. Calling a method twice therefore queues its actions twice; nothing is
/// reset between calls. Apart from the explicit wait actions, no action here checks the screen
/// before acting, so callers must invoke methods in the order the game's dialogs and levels will
/// actually appear.
/// </summary>
public static class BotRunner
{
    /// <summary>
    /// Queues the full scripted run in one call, with level methods and map-quest methods
    /// interleaved in a fixed order. Most quest methods begin by waiting for a
    /// ToggleMapDialogEvent, so moving a single call changes which dialog that wait catches and can
    /// throw every later step out of step. The method only queues actions and does not call Run
    /// itself.
    /// </summary>
    public static void NormalPlayer()
    {
		// Sets Unity's global time scale to 3, so scaled game time, Time.deltaTime and anything
		// driven by them advance three times as fast as real time. The setting is process-wide and
		// stays in force after this method returns, so it affects the whole game and not just the
		// bot.
		Time.timeScale = 3f;


		// Only one stage of each level is queued here: for example Level11_2 runs, but Level11_1
		// and Level11_3 do not. The other stage methods in the class run only when they are called
		// directly. The chain begins with Level10_2 and Level6_3, not with the lowest level
		// numbers.
		Level10_2 ();
		Level6_3 ();
		Level11_2();
		Level12_2();
		// JhonHasScissors is a single ClickButtonOnBubble, so it consumes exactly one bubble
		// toggle, tap and toggle after Level12_2's reward is claimed. Level13_1 then opens level
		// 13 through StartLevel.
		JhonHasScissors();
		Level13_1();
		// WellQuest and WellRebuilded bracket Level14_1. Both start with CloseBubble, which
		// cancels the rebuild dialog instead of tapping its button, and WellQuest also closes one
		// more dialog with CloseBoberMap.
		WellQuest();
		Level14_1();
		WellRebuilded();

		// This is the first of four 2-second pauses, which split the chain into five groups. Each
		// pause is a separate queued action placed between the last step of one group and the
		// first step of the next, so it delays only what follows it.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2f));

		// ArmyQuest is the longest quest step in the chain, with 6 helper calls: one bubble tap,
		// three CloseBoberMap closes, one cancelled bubble and one recruit bubble tap. It
		// therefore needs that many dialogs to appear, in that order.
		ArmyQuest();
		Level15_1 ();
		// Level15a and Level15b pass string ids, so StartLevel builds paths such as "Level
		// (15a)/LevelButton" directly instead of converting an int.
		Level15a ();
		Level15b();
		ArmyHasResources();
		CannonQuest();
		// CannonQuest, Level16_1 and CannonFire follow the same quest, level, quest layout as
		// WellQuest, Level14_1 and WellRebuilded. The difference is that CannonFire taps the
		// bubble button instead of cancelling, then closes two dialogs.
		Level16_1 ();
		CannonFire();
		// CastleQuest comes before four levels, Level17_1 and the lettered 17a, 17b and 17c,
		// followed by CastleHasResources. The lettered methods select attempt sequences 2, 1 and 5
		// respectively.
		CastleQuest ();
		Level17_1 ();
		Level17a ();
		Level17b();
		Level17c ();
		CastleHasResources ();
		// Level18_1 is the only level-18 stage in the chain. It selects stage 1 with attempt
		// sequence 2, between FlagQuest's cancel-and-close pair and FlagQuestCompleted's single
		// cancel.
		FlagQuest();
		Level18_1 ();
		FlagQuestCompleted();

		// This is the second 2-second pause. It separates the quest and level pairs of levels 14
		// to 18 from the plain completion levels that follow.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2f));

		// From here to the end, no level method queues an attempt-selection action. Each one
		// starts its level, clears the opening dialog with CloseTargetStreak (or CloseBoberGame in
		// Level27_1), taps CompleteLevelButton and claims the reward.
		Level19_1 ();
		// CrestQuest is the only quest step in this group that does not begin with a bubble wait.
		// It closes a dialog and then taps ButtonRebuild and SpecialBuildingCoinsPosition(Clone),
		// with timed pauses in between.
		CrestQuest ();
		Level20_1 ();
		Level21_1 ();
		WindmillQuest ();
		Level22_1 ();
		WindmillRebuilded ();
		Level23_1 ();
		Level24_1 ();
		Level25_1 ();
		// BakeryQuest and BakeryRebuilded bracket Level26_1 in the same way that WindmillQuest and
		// WindmillRebuilded bracket Level22_1.
		BakeryQuest ();
		Level26_1 ();
		BakeryRebuilded ();
		Level27_1 ();
		Level28_1 ();
		Level29_1 ();
		// OrphansBakerWantResources ends with a second ClickButtonOnBubble after CloseTwoBober, so
		// it consumes two bubble dialogs with one closed dialog between them.
		OrphansBakerWantResources ();

		// This is the third 2-second pause. It separates the bubble steps of
		// OrphansBakerWantResources from the first lettered level-29 stage.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2f));

		// Level29a through Level29d run back to back with no quest step between them. Each ends in
		// ClaimReward, whose final MapFsmNextStepCalledEvent wait holds back the next level's
		// button tap.
		Level29a ();
		Level29b();
		Level29c();
		Level29d();
		// OrphansBakerHasResources queues two ClickButtonOnBubble calls in a row, so it needs two
		// toggle, tap and toggle cycles before the final pause.
		OrphansBakerHasResources ();

		// This is the fourth and last 2-second pause, before the final group of lettered levels.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2f));

		// The last group runs five levels, Level29e to Level29i, and ends with
		// OrphansHasResources, which taps one bubble and cancels the next rebuild dialog.
		Level29e();
		Level29f();
		Level29g();
		Level29h();
		Level29i();
		OrphansHasResources();
    }

    /// <summary>
    /// Queues a single tap on the inventory drag source with the value 1002. This is the same
    /// action the level scripts use between placements, here on its own and without a following
    /// wait or a call to Run.
    /// </summary>
    public static void Test()
    {
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
    }

	/// <summary>
	/// A self-contained script for one placement on level 3. It repeats the opening of ClaimReward,
	/// the body of StartLevel("3") and CloseTargetStreak inline, places one piece at (1, 1), and is
	/// the only method in the class that calls Run.
	/// </summary>
	public static void TestCase2()
	{
		// Waits for a map dialog toggle, taps DialogRebuild(Clone) and waits for the next toggle.
		// These are the same first three steps as ClaimReward, queued here before the level button
		// is tapped.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForEvent(typeof(ToggleMapDialogEvent)));
		Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("DialogRebuild(Clone)"));
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForEvent(typeof(ToggleMapDialogEvent)));
		// These are the same three actions StartLevel("3") would queue: the level-button path, a
		// wait for the Displayed state, and the ButtonPLay tap.
		Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("Level (3)/LevelButton"));
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.Displayed));
		Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("ButtonPLay"));
		// This is the same pair CloseTargetStreak queues: wait for the hide animation to end, then
		// for input to be enabled, so that the placement at (1, 1) is not issued while a dialog is
		// still closing.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState( DialogState.EndHideAnimation));
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForInputEnabled());
		Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell( new CellPoint(1,1)));
		// Run is called only after all nine actions are in the queue.
		Automator.Bot.Instance.Run();
	}

	/// <summary>
	/// Queues the post-level sequence that every level method ends with. It waits for a
	/// ToggleMapDialogEvent, taps DialogRebuild(Clone), waits for the next toggle, then waits for
	/// MapFsmNextStepCalledEvent. Because the last action is an event wait, the next method's first
	/// tap is held until that event is raised, which lets level methods be chained without fixed
	/// delays.
	/// </summary>
	public static void ClaimReward()
	{
		Automator.Bot.Instance.AddAction (new Automator.BotActionWaitForEvent (typeof(ToggleMapDialogEvent)));
		// The lookup uses the name DialogRebuild(Clone), which includes the "(Clone)" suffix Unity
		// adds to instantiated objects. If the instance is renamed, this tap no longer matches it.
		Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("DialogRebuild(Clone)"));
		// This second toggle wait holds the queue until the dialog has toggled again after the
		// tap. With only the first wait, the following step could run before that second toggle.
		Automator.Bot.Instance.AddAction (new Automator.BotActionWaitForEvent (typeof(ToggleMapDialogEvent)));
		// This wait is what sets ClaimReward apart from ClickButtonOnBubble's three steps. It
		// keeps the caller's next action from being sent until a MapFsmNextStepCalledEvent
		// arrives.
		Automator.Bot.Instance.AddAction (new Automator.BotActionWaitForEvent (typeof(MapFsmNextStepCalledEvent)));
	}

    /// <summary>
    /// Opens a level from the map by its id string. It taps the button at "Level (" + level +
    /// ")/LevelButton", waits for the dialog to reach Displayed, then taps ButtonPLay; for level
    /// "29c" the path is "Level (29c)/LevelButton". It does not wait for anything after the play
    /// tap, so callers follow it with CloseTargetStreak, CloseBoberGame or a timed wait.
    /// </summary>
    public static void StartLevel(string level)
    {
        // The id is concatenated without any check. Because C# concatenation treats null as empty,
        // a null level produces the path "Level ()/LevelButton".
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("Level (" + level + ")/LevelButton"));
        // Waiting for Displayed keeps the ButtonPLay tap from being sent before the level dialog
        // reports that it is fully shown.
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.Displayed));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("ButtonPLay"));
    }

	/// <summary>
	/// Converts the number with ToString and delegates, so StartLevel(12) queues the same three
	/// actions as StartLevel("12"). Lettered ids such as "15a" or "29i" must use the string
	/// overload.
	/// </summary>
	public static void StartLevel(int level)
	{
		StartLevel (level.ToString ());
	}

    /// <summary>
    /// Closes nothing itself. It waits for the current dialog's hide animation to end and then for
    /// input to be enabled. Level methods run it right after StartLevel, so the first placement or
    /// CompleteLevelButton tap is not sent while the board cannot yet accept input.
    /// </summary>
    public static void CloseTargetStreak()
    {
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.EndHideAnimation));
        // The input wait comes after EndHideAnimation. A dialog that has finished hiding may still
        // leave input disabled for a moment, and the next placement needs input to be enabled.
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForInputEnabled());
    }

    /// <summary>
    /// Selects attempt sequence 0 for the given level id and stage by queuing
    /// BotActionSetAttemptForLevel with a new LevelDef. Each level method queues it before
    /// StartLevel, so the selection comes before the level opens. For example, ("11", 3) produces
    /// Id "11", Stage 3, sequence 0.
    /// </summary>
    public static void SetFirstAttemptForLevel(string level, int stage)
    {
        Automator.Bot.Instance.AddAction(new Automator.BotActionSetAttemptForLevel(new LevelDef() { Id = level, Stage = stage }, 0));
    }

	/// <summary>
	/// Works like SetFirstAttemptForLevel but passes the caller's sequence through, so
	/// SetFirstAttemptForLevel(l, s) queues the same action as SetSquenceAttemptForLevel(l, s, 0).
	/// For example, Level17c passes ("17c", 1, 5), which gives Id "17c", Stage 1, sequence 5.
	/// </summary>
	public static void SetSquenceAttemptForLevel(string level, int stage, int sequence )
	{
		Automator.Bot.Instance.AddAction(new Automator.BotActionSetAttemptForLevel(new LevelDef() { Id = level, Stage = stage }, sequence));
	}

    /// <summary>
    /// Waits for a dialog to be Displayed, closes it, waits for its hide animation to end, then
    /// waits for input. The input wait is what separates it from CloseBoberMap. Use this variant
    /// when the next queued action is a placement or an in-level button such as
    /// CompleteLevelButton.
    /// </summary>
    public static void CloseBoberGame()
    {
        // The Displayed wait keeps the close from being sent before the dialog has finished
        // appearing.
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.Displayed));
        Automator.Bot.Instance.AddAction(new Automator.BotActionCloseCurrentDialog());
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.EndHideAnimation));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForInputEnabled());
    }

	/// <summary>
	/// Has the same first three steps as CloseBoberGame but no input wait. It is used on the map
	/// between quest steps, and any further wait is left to the step that follows it.
	/// </summary>
	public static void CloseBoberMap()
	{
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.Displayed));
		Automator.Bot.Instance.AddAction(new Automator.BotActionCloseCurrentDialog());
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.EndHideAnimation));
	}

	/// <summary>
	/// Works like CloseBoberMap plus a fixed 1-second pause after the hide animation. It follows a
	/// bubble tap in BSHammerQuest, BridgeHaveHammerWantWood, CastleQuest, JhonAskScissors and
	/// OrphansBakerWantResources, and it stands in for CloseTargetStreak in Level13_1.
	/// </summary>
	public static void CloseTwoBober()
	{
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.Displayed));
		Automator.Bot.Instance.AddAction(new Automator.BotActionCloseCurrentDialog());
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.EndHideAnimation));
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));
	}

	/// <summary>
	/// Dismisses a bubble dialog by cancelling it instead of tapping its button. It waits for a map
	/// dialog toggle, pauses 3 seconds, then closes the rebuild dialog with DialogResult.Cancel.
	/// The log markers "6" and "7" sit on either side of the event wait, so a log that stops after
	/// "6" shows the toggle never arrived.
	/// </summary>
	public static void CloseBubble()
	{
		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("6"));

		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForEvent(typeof(ToggleMapDialogEvent)));

		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("7"));
		// The fixed 3-second pause separates the toggle event from the cancel, so the close is not
		// sent the moment the event fires.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(3f));

		// Closes with Cancel and does not tap DialogRebuild(Clone). This is the behavioural
		// difference from ClickButtonOnBubble, and it is why the quest methods use one helper or
		// the other.
		Automator.Bot.Instance.AddAction(new Automator.BotActionCloseDialogRebuild(DialogResult.Cancel));
	}

	/// <summary>
	/// Taps the button of a bubble dialog on the map. It waits for a toggle, taps
	/// DialogRebuild(Clone), then waits for the following toggle so the next step starts after it.
	/// The log markers "2", "3" and "4" are printed before the first wait, after it, and after the
	/// tap, so the last marker in the log shows which step stalled.
	/// </summary>
	public static void ClickButtonOnBubble()
	{
		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("2"));

		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForEvent(typeof(ToggleMapDialogEvent)));

		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("3"));

		Automator.Bot.Instance.AddAction (new Automator.BotActionTapButton ("DialogRebuild(Clone)"));

		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("4"));

		// This second toggle wait is also the last action, so callers can chain another bubble
		// helper directly, as OrphansBakerHasResources does with two calls in a row.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForEvent(typeof(ToggleMapDialogEvent)));
	}

	/// <summary>
	/// A variant of ClickButtonOnBubble with no log markers and a 3-second pause between the first
	/// toggle and the tap. ArmyQuest uses it as its final step.
	/// </summary>
	public static void ClickButtonOnBubbleRecruit()
	{
		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForEvent(typeof(ToggleMapDialogEvent)));

		// The pause delays the tap after the toggle event. Without it, the tap would be queued to
		// run as soon as the event arrives.
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(3f));

		Automator.Bot.Instance.AddAction (new Automator.BotActionTapButton ("DialogRebuild(Clone)"));

		Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForEvent(typeof(ToggleMapDialogEvent)));
	}

    /// <summary>
    /// Plays level 1, stage 1, with attempt sequence 0. It taps the level button directly instead
    /// of using StartLevel, so there is no Displayed wait or ButtonPLay tap, and CloseBoberGame
    /// waits for and dismisses the dialog that appears. It then makes 6 placements, 3 before and 3
    /// after a second dialog, and finishes with ClaimReward.
    /// </summary>
    public static void Level1_1()
    {
        SetFirstAttemptForLevel("1", 1);
        // Only the level button is tapped for this stage. The next action is CloseBoberGame's
        // Displayed wait, not a ButtonPLay tap.
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("Level (1)/LevelButton"));
		CloseBoberGame();

        // The first three placements go to (2, 1), (1, 1) and (0, 1). The actions after them wait
        // for a dialog to be Displayed and close it, so a dialog must appear once these placements
        // are done.
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.Displayed));
        Automator.Bot.Instance.AddAction(new Automator.BotActionCloseCurrentDialog());

        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.EndHideAnimation));
        // An extra 1.3-second pause between the end of the hide animation and the input wait. It
        // is the only 1.3-second wait in the class.
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1.3f));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForInputEnabled());

        // The last three placements, at (0, 3), (1, 3) and (1, 2), complete this stage's 6
        // placements before ClaimReward.
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 1 with attempt sequence 0: StartLevel and CloseTargetStreak, then 15
    /// placements in groups of 4, 2, 3, 3 and 3, then ClaimReward. Nothing here reads the board, so
    /// the cell list is tied to the level, stage and sequence selected on the first line.
    /// </summary>
    public static void Level1_2()
    {
        SetFirstAttemptForLevel("1", 2);

        StartLevel("1");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        // Cell (1, 3) is targeted twice in a row. Each call is a separate placement action, so two
        // placements are sent to that cell one after the other.
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 1: 16 placements in groups of 3, 2, 3, 3, 2 and 3 after the usual start.
    /// The last group opens with two placements on (2, 2).
    /// </summary>
    public static void Level1_3()
    {
        SetFirstAttemptForLevel("1", 3);
        StartLevel("1");

        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        ClaimReward();
    }


    /// <summary>
    /// Closes one map dialog with CloseBoberMap, waits 3 seconds, taps the object at
    /// BlockCollider/Button, then handles one bubble with ClickButtonOnBubble. It is not called
    /// from NormalPlayer.
    /// </summary>
    public static void BuildingTutorialStep1()
    {
		CloseBoberMap();
        // A fixed 3-second pause instead of an event wait before the BlockCollider tap.
        // CloseBoberMap ends on the hide animation without waiting for input, and this pause
        // covers the time after that.
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(3f));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("BlockCollider/Button"));

		ClickButtonOnBubble();
    }

    /// <summary>
    /// Taps BlockCollider/Button again, waits 5 seconds, taps BuildingCoinsPosition(Clone), then
    /// waits 2.5 seconds. Both waits are timed rather than event-based, so the step assumes the
    /// game has finished each change within them.
    /// </summary>
    public static void BuildingTutorialStep2()
    {
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("BlockCollider/Button"));
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(5f));
        // The "(Clone)" suffix is the one Unity adds to instantiated objects, so this tap targets
        // a spawned object by its instance name.
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("BuildingCoinsPosition(Clone)"));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2.5f));
    }

    /// <summary>
    /// Starts level 2, stage 1, and dismisses the first dialog with CloseBoberGame. It places 2
    /// pieces, closes a second dialog, then places 8 more before ClaimReward, 10 placements in all.
    /// </summary>
    public static void Level2_1()
    {
        SetFirstAttemptForLevel("2", 1);
        // Uses the int overload, so the path becomes "Level (2)/LevelButton", the same as
        // StartLevel("2") would build.
        StartLevel(2);

		CloseBoberGame();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        // Closes the current dialog right after the second placement with no Displayed wait first.
        // Only the hide-animation and input waits follow, so this close needs a dialog to already
        // be showing when it runs.
        Automator.Bot.Instance.AddAction(new Automator.BotActionCloseCurrentDialog());
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForDialogState(DialogState.EndHideAnimation));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWaitForInputEnabled());

        // Eight placements from (2, 2) to (1, 1). The cells (2, 1), (1, 0) and (1, 1) each appear
        // twice in this run.
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 2: 15 placements in one unbroken run. Cell (0, 0) is targeted twice in a
    /// row, as the 10th and 11th placements.
    /// </summary>
    public static void Level2_2()
    {
        SetFirstAttemptForLevel("2", 2);
        StartLevel(2);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 2: 29 placements in 8 groups, the most of the level-2 stages. It opens with
    /// two placements on (0, 3).
    /// </summary>
    public static void Level2_3()
    {
        SetFirstAttemptForLevel("2", 3);
        StartLevel(2);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 1 of level 3: 10 placements in groups of 3, 3 and 4 between the usual start and
    /// ClaimReward. Both coordinates of every cell stay within 0 to 2.
    /// </summary>
    public static void Level3_1()
    {
        SetFirstAttemptForLevel("3", 1);
        StartLevel(3);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 3: 14 placements in groups of 3, 3, 4 and 4. The third group ends and the
    /// fourth begins on (0, 2), so that cell is targeted twice in a row across the group break.
    /// </summary>
    public static void Level3_2()
    {
        SetFirstAttemptForLevel("3", 2);

        StartLevel(3);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Level 3: 20 placements in groups of 5, 8 and 7. Unlike Level3_1, this list reaches a first
    /// coordinate of 3, at (3, 1) and (3, 2).
    /// </summary>
    public static void Level3_3()
    {
        SetFirstAttemptForLevel("3", 2);

        StartLevel(3);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));

        ClaimReward();
    }

	/// <summary>
	/// Logs "Close BS Dialog", handles one bubble with ClickButtonOnBubble, logs "Bober 1", then
	/// closes one more dialog with CloseBoberMap. The two log lines sit on either side of the
	/// bubble, so a stalled run can be located from the log.
	/// </summary>
	public static void BSWantAvil()
	{
		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("Close BS Dialog"));

		ClickButtonOnBubble();

		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("Bober 1"));

		CloseBoberMap();
	}

	/// <summary>
	/// Together with the helpers it calls, this prints log markers in the order 1, 2, 3, 4, 5, 6,
	/// 7: "1" here, "2" to "4" inside ClickButtonOnBubble, "5" here, then "6" and "7" inside
	/// CloseBubble. The last marker seen shows which wait the bot stalled on. For example, a log
	/// ending at "6" means the toggle event that CloseBubble waits for never arrived.
	/// </summary>
	public static void BSAnvilHasResources()
	{
		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("1"));

		ClickButtonOnBubble();

		Automator.Bot.Instance.AddAction(new Automator.BotActionPrintToLog("5"));
		CloseBubble();
	}

	/// <summary>
	/// One bubble tap followed by CloseTwoBober's close and 1-second pause.
	/// BridgeHaveHammerWantWood and CastleQuest queue the identical pair.
	/// </summary>
	public static void BSHammerQuest()
	{
		ClickButtonOnBubble();

		CloseTwoBober();
	}

	/// <summary>
	/// Just one ClickButtonOnBubble. JhonHasScissors queues the same single call.
	/// </summary>
	public static void BSHammerResourcesEnough()
	{

		ClickButtonOnBubble();
	}



    /// <summary>
    /// Stage 1 of level 4: 6 placements in groups of 4, 1 and 1. The group of 4 places at (3, 5),
    /// (3, 4), (3, 3) and (3, 2), keeping the first coordinate fixed and counting the second down.
    /// </summary>
    public static void Level4_1()
    {
		// Printed before any other action of this stage, so the log marks where level 4's actions
		// begin.
		Automator.Bot.Instance.AddAction (new Automator.BotActionPrintToLog ("Start Level4_1"));
        SetFirstAttemptForLevel("4", 1);
        StartLevel(4);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 4: 10 placements in groups of 4, 3 and 3. Cell (2, 2) is targeted twice at
    /// the end of the second group.
    /// </summary>
    public static void Level4_2()
    {
        SetFirstAttemptForLevel("4", 2);
        StartLevel(4);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 4: 19 placements in groups of 6, 10, 2 and 1. The first coordinate stays
    /// within 2 to 4 and the second within 1 to 4.
    /// </summary>
    public static void Level4_3()
    {
        SetFirstAttemptForLevel("4", 3);
        StartLevel(4);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Makes no placements. After StartLevel it runs CloseTargetStreak and then CloseBoberGame for
    /// a second dialog, then taps CompleteLevelButton before ClaimReward. CloseBoberGame's
    /// Displayed wait comes after the first dialog has finished hiding, so both dialogs are handled
    /// one at a time.
    /// </summary>
    public static void Level5_1()
    {
        SetFirstAttemptForLevel("5", 1);
        StartLevel(5);
        CloseTargetStreak();
        CloseBoberGame();

        // CompleteLevelButton is tapped instead of playing the board. Every level method that taps
        // it, such as Level6_1, Level7_2 and Level19_1 onward, queues no placements.
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 5: 11 placements. After the first one, at (2, 2), it taps inventory entry
    /// 1002 and waits 1 second before continuing.
    /// </summary>
    public static void Level5_2()
    {
        SetFirstAttemptForLevel("5", 2);
        StartLevel(5);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        // The inventory tap comes between placements. The 1-second wait after it keeps the next
        // placement from being sent immediately after the tap.
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));

        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));


        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 5: 9 placements in groups of 5 and 4, with no inventory tap.
    /// </summary>
    public static void Level5_3()
    {
        SetFirstAttemptForLevel("5", 3);
        StartLevel(5);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
       

        ClaimReward();
    }

    /// <summary>
    /// The same shape as Level5_1 without the CloseBoberGame: attempt sequence 0 for stage 1,
    /// start, CloseTargetStreak, CompleteLevelButton, ClaimReward.
    /// </summary>
    public static void Level6_1()
    {
        SetFirstAttemptForLevel("6", 1);
        StartLevel(6);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 6: 22 placements split 7, 12 and 3 by two taps on inventory entry 1002.
    /// Each tap is followed by a 2-second wait; the stages from Level7_3 on use 1 second after the
    /// same kind of tap.
    /// </summary>
    public static void Level6_2()
    {
        SetFirstAttemptForLevel("6", 2);
        StartLevel(6);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
    
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 6: 11 placements, 4 before and 7 after one tap on inventory entry 1002 with
    /// a 2-second wait. It is the only level-6 stage in NormalPlayer.
    /// </summary>
    public static void Level6_3()
    {
        SetFirstAttemptForLevel("6", 3);
        StartLevel(6);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
   
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        ClaimReward();
    }

    /// <summary>
    /// After StartLevel it waits a fixed 5 seconds and closes the current dialog with no state
    /// wait, then CloseBoberGame closes a second dialog. No CloseTargetStreak is queued, so the
    /// 5-second wait is the only thing between the ButtonPLay tap and the first close.
    /// </summary>
    public static void Level7_1()
    {
        SetFirstAttemptForLevel("7", 1);
        StartLevel(7);
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(5f));
        Automator.Bot.Instance.AddAction(new Automator.BotActionCloseCurrentDialog());
        CloseBoberGame();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 7 has the same shape as Level6_1: attempt sequence 0, start,
    /// CloseTargetStreak, CompleteLevelButton, ClaimReward.
    /// </summary>
    public static void Level7_2()
    {
        SetFirstAttemptForLevel("7", 2);
        StartLevel(7);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 7: 16 placements in runs of 11, 3 and 2, separated by two taps on inventory
    /// entry 1004, each followed by a 1-second wait. This is the first stage in the class to tap
    /// 1004 instead of 1002.
    /// </summary>
    public static void Level7_3()
    {
        SetFirstAttemptForLevel("7", 3);
        StartLevel(7);
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 1 of level 8 completes through CompleteLevelButton after the usual start, with no
    /// placements.
    /// </summary>
    public static void Level8_1()
    {
        SetFirstAttemptForLevel("8", 1);
        StartLevel(8);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 8: 16 placements, 13 before and 3 after one tap on inventory entry 1004.
    /// </summary>
    public static void Level8_2()
    {
        SetFirstAttemptForLevel("8", 2);
        StartLevel(8);
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Taps inventory entry 1004 before any placement. It then makes 7 placements, taps 1002, and
    /// makes one final placement at (2, 2), 8 in all. Both taps are followed by a 1-second wait.
    /// </summary>
    public static void Level8_3()
    {
        SetFirstAttemptForLevel("8", 3);
        StartLevel(8);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 1 of level 9 completes through CompleteLevelButton, with no placements.
    /// </summary>
    public static void Level9_1()
    {
        SetFirstAttemptForLevel("9", 1);
        StartLevel(9);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 9: 12 placements and no inventory tap. Cell (3, 2) is targeted as the 1st,
    /// 2nd and 7th placement.
    /// </summary>
    public static void Level9_2()
    {
        SetFirstAttemptForLevel("9", 2);
        StartLevel(9);
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 9: 24 placements. There are 15, then 8 after a 1004 tap, then 1 after a
    /// 1002 tap.
    /// </summary>
    public static void Level9_3()
    {
        SetFirstAttemptForLevel("9", 3);
        StartLevel(9);
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 1 of level 10 completes through CompleteLevelButton, with no placements.
    /// </summary>
    public static void Level10_1()
    {
        SetFirstAttemptForLevel("10", 1);
        StartLevel(10);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// The first level queued by NormalPlayer. It selects stage 2 with sequence 0 and, like
    /// Level10_1, completes through CompleteLevelButton with no placements.
    /// </summary>
    public static void Level10_2()
    {
        SetFirstAttemptForLevel("10", 2);
        StartLevel(10);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 10: 28 placements in 14 small groups, then a 1002 tap and one last
    /// placement at (2, 2), 29 in total.
    /// </summary>
    public static void Level10_3()
    {
        SetFirstAttemptForLevel("10", 3);
        StartLevel(10);
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        ClaimReward();
    }

	/// <summary>
	/// A bubble tap followed by one CloseBoberMap. This is the same pair as BSWantAvil without its
	/// log lines.
	/// </summary>
	public static void BridgeWantResources()
	{
		ClickButtonOnBubble();

		CloseBoberMap();
	}

	/// <summary>
	/// Queues the same two calls as BSHammerQuest: a bubble tap, then a close with a 1-second
	/// pause.
	/// </summary>
	public static void BridgeHaveHammerWantWood()
	{
		ClickButtonOnBubble();

		CloseTwoBober();
	}

	/// <summary>
	/// A bubble tap followed by a fixed 7-second wait, the longest timed wait in the class. Nothing
	/// after the tap waits on an event, so the next queued step starts once those 7 seconds pass.
	/// </summary>
	public static void BridgeHasResources()
	{
		ClickButtonOnBubble();
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(7f));
	}

    /// <summary>
    /// Replaces CloseTargetStreak with a fixed 3-second wait before tapping CompleteLevelButton, so
    /// no hide-animation or input check comes before that tap.
    /// </summary>
    public static void Level11_1()
    {
        SetFirstAttemptForLevel("11", 1);
        StartLevel(11);
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(3f));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 11: 43 placements, 27 before and 16 after a single 1002 tap, the most of
    /// any stage in the class. It is the only level-11 stage in NormalPlayer.
    /// </summary>
    public static void Level11_2()
    {
        SetFirstAttemptForLevel("11", 2);
        StartLevel(11);
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 11: 37 placements. There are 18, then 18 after a 1004 tap, then 1 after a
    /// 1002 tap.
    /// </summary>
    public static void Level11_3()
    {
        SetFirstAttemptForLevel("11", 3);
        StartLevel(11);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        ClaimReward();
    }

    /// <summary>
    /// Runs CloseBoberGame twice in a row, so two dialogs are each waited for, closed and followed
    /// by an input wait. A 1.5-second pause then comes before the CompleteLevelButton tap, and no
    /// CloseTargetStreak is queued.
    /// </summary>
    public static void Level12_1()
    {
        SetFirstAttemptForLevel("12", 1);
        StartLevel(12);


        CloseBoberGame();
        CloseBoberGame();
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1.5f));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Selects stage 2 with attempt sequence 3, then makes 42 placements: 18, a 1004 tap, 5, a 1002
    /// tap, then 19.
    /// </summary>
    public static void Level12_2()
    {
        SetSquenceAttemptForLevel("12", 2, 3);
        StartLevel(12);
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        ClaimReward();
    }

    /// <summary>
    /// Selects stage 3 with sequence 2. It makes 33 placements in runs of 11, 6, 4 and 12,
    /// separated by taps on 1004, 1002 and 1004, each followed by a 1-second wait.
    /// </summary>
    public static void Level12_3()
    {
        SetSquenceAttemptForLevel("12", 3, 2);
        StartLevel(12);

        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Taps the level 13 button directly, with no attempt selection, Displayed wait or ButtonPLay
    /// tap. It then handles a bubble, a dialog and another bubble: ClickButtonOnBubble,
    /// CloseTwoBober, ClickButtonOnBubble. It is not called from NormalPlayer.
    /// </summary>
    public static void JhonAskScissors()
    {
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("Level (13)/LevelButton"));

        ClickButtonOnBubble();
        CloseTwoBober();

		ClickButtonOnBubble();
    }

	/// <summary>
	/// A single bubble tap. In NormalPlayer it sits between Level12_2's reward and Level13_1.
	/// </summary>
	public static void JhonHasScissors()
	{

		ClickButtonOnBubble();
	}

    /// <summary>
    /// Uses CloseTwoBober (a close plus 1 second) and a further 2.5-second wait instead of
    /// CloseTargetStreak. That gives 3.5 seconds of fixed waiting after the hide animation before
    /// CompleteLevelButton is tapped.
    /// </summary>
    public static void Level13_1()
    {
        SetFirstAttemptForLevel("13", 1);
        StartLevel(13);

        CloseTwoBober();
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2.5f));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// Stage 2 with sequence 2: 10 placements in groups of 4, 3 and 3. The 3rd and 4th placements
    /// both go to (0, 3).
    /// </summary>
    public static void Level13_2()
    {
        SetSquenceAttemptForLevel("13", 2, 2);
        StartLevel(13);

         CloseTargetStreak();
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 3 of level 13: 26 placements in 7 groups, with no inventory tap.
    /// </summary>
    public static void Level13_3()
    {
        SetFirstAttemptForLevel("13", 3);
        StartLevel(13);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        ClaimReward();
    }

	/// <summary>
	/// Cancels one bubble dialog with CloseBubble, then closes a second dialog with CloseBoberMap.
	/// FlagQuest, WindmillQuest, BakeryQuest and CannonQuest queue this same pair.
	/// </summary>
	public static void WellQuest()
	{
		CloseBubble();

		CloseBoberMap();
	}

	/// <summary>
	/// Only a CloseBubble. FlagQuestCompleted is identical, while WindmillRebuilded and
	/// BakeryRebuilded add a 2-second wait.
	/// </summary>
	public static void WellRebuilded()
	{
		CloseBubble();
	}

    /// <summary>
    /// Dismisses one dialog with CloseBoberGame, adds 1.5 seconds, then makes 22 placements in one
    /// unbroken run. This is the first stage in the class with a first coordinate of 5.
    /// </summary>
    public static void Level14_1()
    {
        SetFirstAttemptForLevel("14", 1);
        StartLevel(14);
        CloseBoberGame();
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1.5f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
      

        ClaimReward();
    }

    /// <summary>
    /// Stage 2 of level 14: 12 placements, beginning with (5, 3), (5, 2), (5, 2).
    /// </summary>
    public static void Level14_2()
    {
        SetFirstAttemptForLevel("14", 2);
        StartLevel(14);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));


        ClaimReward();
    }

    /// <summary>
    /// Stage 3 with sequence 3: 28 placements in 7 groups, with no inventory tap.
    /// </summary>
    public static void Level14_3()
    {
        SetSquenceAttemptForLevel("14", 3, 3);
        StartLevel(14);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        ClaimReward();
    }

    /// <summary>
    /// A bubble tap, three CloseBoberMap closes, a cancelled bubble, then a recruit bubble tap.
    /// Each CloseBoberMap waits for its own Displayed state, so the three closes need three
    /// dialogs, one after another.
    /// </summary>
    public static void ArmyQuest()
    {
		ClickButtonOnBubble();

		CloseBoberMap();
		CloseBoberMap();
		CloseBoberMap();
		CloseBubble();
		ClickButtonOnBubbleRecruit();
    }

	/// <summary>
	/// A bubble tap followed by a cancelled bubble. CastleHasResources and OrphansHasResources
	/// queue the same pair, as does BSAnvilHasResources with log lines added.
	/// </summary>
	public static void ArmyHasResources()
	{
		ClickButtonOnBubble();
		CloseBubble();
	}
    /// <summary>
    /// Like Level11_1 but with a 2-second wait: no CloseTargetStreak, then CompleteLevelButton and
    /// ClaimReward.
    /// </summary>
    public static void Level15_1()
    {
        SetFirstAttemptForLevel("15", 1);
        StartLevel(15); 

        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Stage 2 with sequence 2: 28 placements split 3, 3, 4, 13 and 5 by four taps on 1004, each
    /// followed by a 1-second wait.
    /// </summary>
    public static void Level15_2()
    {
        SetSquenceAttemptForLevel("15", 2, 2);
        StartLevel(15);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        ClaimReward();
    }



    /// <summary>
    /// Stage 3 with sequence 2: 23 placements split 1, 4, 3, 6 and 9 by four taps on 1004.
    /// </summary>
    public static void Level15_3()
    {
        SetSquenceAttemptForLevel("15", 3, 2);
        StartLevel(15);
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        ClaimReward();
    }

    /// <summary>
    /// A lettered level. The id "15a" goes to both the attempt selection and StartLevel's string
    /// overload, which gives the path "Level (15a)/LevelButton". Nine placements follow.
    /// </summary>
    public static void Level15a()
    {
        SetFirstAttemptForLevel("15a", 1);
        StartLevel("15a");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));


        ClaimReward();
    }

    /// <summary>
    /// Level "15b": 14 placements, two before a 1002 tap and 12 after it.
    /// </summary>
    public static void Level15b()
    {
        SetFirstAttemptForLevel("15b", 1);
        StartLevel("15b");
        CloseTargetStreak();


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));

        ClaimReward();
    }

    /// <summary>
    /// The same pair as WellQuest: cancel a bubble, then close one dialog.
    /// </summary>
    public static void CannonQuest()
    {
		CloseBubble();
		CloseBoberMap();
    }

    /// <summary>
    /// A bubble tap, then two CloseBoberMap closes, each waiting for its own Displayed state.
    /// </summary>
    public static void CannonFire()
    {
        ClickButtonOnBubble();

		CloseBoberMap();
		CloseBoberMap();
	}

    /// <summary>
    /// Stage 1 of level 16: 18 placements in groups of 6 and 12. Cells (3, 2) and (3, 3) are each
    /// targeted twice in a row.
    /// </summary>
    public static void Level16_1()
    {
        SetFirstAttemptForLevel("16", 1);
        StartLevel(16);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));


        ClaimReward();
    }

    /// <summary>
    /// Stage 2 with sequence 3: 29 placements. There are 6, a 1004 tap, 15, a 1002 tap, 4, a 1004
    /// tap, then 4.
    /// </summary>
    public static void Level16_2()
    {
        SetSquenceAttemptForLevel("16", 2, 3);
        StartLevel(16);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));


        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));


        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        ClaimReward();
    }

    /// <summary>
    /// Sequence 1 is passed explicitly. The stage starts with a 1004 tap before any placement, then
    /// makes 25 placements split 5, 2, 6 and 12 by three more 1004 taps.
    /// </summary>
    public static void Level16_3()
    {
        SetSquenceAttemptForLevel("16", 3, 1);
        StartLevel(16);

        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        ClaimReward();
    }

	/// <summary>
	/// The same bubble tap and CloseTwoBober pair as BSHammerQuest.
	/// </summary>
	public static void CastleQuest()
	{
		ClickButtonOnBubble();

		CloseTwoBober();
	}

	/// <summary>
	/// The same bubble tap and cancelled bubble pair as ArmyHasResources.
	/// </summary>
	public static void CastleHasResources()
	{

		ClickButtonOnBubble();
		CloseBubble();
	}

    /// <summary>
    /// Stage 1 of level 17: 9 placements in groups of 3 and 6, with no inventory tap.
    /// </summary>
    public static void Level17_1()
    {
        SetFirstAttemptForLevel("17", 1);
        StartLevel(17);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 2 with sequence 2: 17 placements, 12 before and 5 after a 1004 tap.
    /// </summary>
    public static void Level17_2()
    {
        SetSquenceAttemptForLevel("17", 2, 2);
        StartLevel(17);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 3 with sequence 2: 25 placements. There are 7, a 1002 tap, 9, a 1004 tap, then 9.
    /// </summary>
    public static void Level17_3()
    {
        SetSquenceAttemptForLevel("17", 3, 2);
        StartLevel(17);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 0)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1004));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Stage 1, sequence 2 of level "17a": 20 placements, 6 before and 14 after a 1002 tap.
    /// </summary>
    public static void Level17a()
    {
        SetSquenceAttemptForLevel("17a", 1, 2);
        StartLevel("17a");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapToPieceDragSource(PieceDragSource.Inventory, 1002));
        Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        ClaimReward();
    }

    /// <summary>
    /// Sequence 1 is passed explicitly through SetSquenceAttemptForLevel, where
    /// SetFirstAttemptForLevel would queue sequence 0. It makes 20 placements with no inventory
    /// tap.
    /// </summary>
    public static void Level17b()
    {
        SetSquenceAttemptForLevel("17b", 1, 1);
        StartLevel("17b");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));

        ClaimReward();
    }

    /// <summary>
    /// Sequence 5, the highest passed anywhere in the class. It makes 20 placements ending at (4,
    /// 4).
    /// </summary>
    public static void Level17c()
    {
        SetSquenceAttemptForLevel("17c", 1, 5);
        StartLevel("17c");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 0)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 4)));

        ClaimReward();
    }

	/// <summary>
	/// The same cancel-and-close pair as WellQuest.
	/// </summary>
	public static void FlagQuest()
	{
		CloseBubble();

		CloseBoberMap();
	}

	/// <summary>
	/// A single CloseBubble, the same as WellRebuilded.
	/// </summary>
	public static void FlagQuestCompleted()
	{
		CloseBubble();
	}


	/// <summary>
	/// Stage 1 with sequence 2: 27 placements with no inventory tap, where the second coordinate
	/// reaches 5, as at (2, 5) and (3, 5).
	/// </summary>
	public static void Level18_1()
    {
        SetSquenceAttemptForLevel("18", 1, 2);
        StartLevel(18);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 5)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(5, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        ClaimReward();
    }

    /// <summary>
    /// Stage 2 with sequence 3: 31 placements in groups of 14, 13, 3 and 1.
    /// </summary>
    public static void Level18_2()
    {
        SetSquenceAttemptForLevel("18", 2, 3);
        StartLevel(18);
        CloseTargetStreak();
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 5)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));

        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        ClaimReward();
    }

    /// <summary>
    /// Selects sequence 0 through SetFirstAttemptForLevel and makes 31 placements in one unbroken
    /// run, the same count as Level18_2.
    /// </summary>
    public static void Level18_3()
    {
        SetFirstAttemptForLevel("18", 3);
        StartLevel(18);
        CloseTargetStreak();
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(4, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 1)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 2)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(0, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 5)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(3, 3)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(2, 4)));
        Automator.Bot.Instance.AddAction(new Automator.BotActionPlacePieceToCell(new CellPoint(1, 4)));

        ClaimReward();
    }

    /// <summary>
    /// No attempt-selection action is queued for this level. It starts level 19, clears the opening
    /// dialog and completes through CompleteLevelButton.
    /// </summary>
    public static void Level19_1()
    {
        StartLevel(19);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

	/// <summary>
	/// Closes one dialog with CloseBoberMap, waits 1 second, taps ButtonRebuild, waits 5 seconds,
	/// then taps SpecialBuildingCoinsPosition(Clone). This follows the same tap, pause, coins-tap
	/// pattern as BuildingTutorialStep2 with different object names.
	/// </summary>
	public static void CrestQuest()
	{

		CloseBoberMap();
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(1f));
		Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("ButtonRebuild"));
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(5f));
		Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("SpecialBuildingCoinsPosition(Clone)"));
	}

    /// <summary>
    /// The same four steps as Level19_1 (start, CloseTargetStreak, CompleteLevelButton,
    /// ClaimReward), with the path "Level (20)/LevelButton".
    /// </summary>
    public static void Level20_1()
    {
        StartLevel(20);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The same shape for level 21, tapping "Level (21)/LevelButton".
    /// </summary>
    public static void Level21_1()
    {
        StartLevel(21);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// The same shape for level 22. In NormalPlayer it sits between WindmillQuest and
    /// WindmillRebuilded.
    /// </summary>
    public static void Level22_1()
    {
        StartLevel(22);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
		
	/// <summary>
	/// The same cancel-and-close pair as WellQuest.
	/// </summary>
	public static void WindmillQuest()
	{

		CloseBubble();

		CloseBoberMap();
	}

	/// <summary>
	/// CloseBubble, then a 2-second pause before the next step, which in NormalPlayer is
	/// Level23_1's level-button tap.
	/// </summary>
	public static void WindmillRebuilded()
	{
		CloseBubble();

		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2));
	}



    /// <summary>
    /// The same completion shape, with the path "Level (23)/LevelButton".
    /// </summary>
    public static void Level23_1()
    {
        StartLevel(23);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// The same completion shape for level 24.
    /// </summary>
    public static void Level24_1()
    {
        StartLevel(24);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// The same completion shape for level 25. In NormalPlayer it is followed by BakeryQuest.
    /// </summary>
    public static void Level25_1()
    {
        StartLevel(25);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

	/// <summary>
	/// The same cancel-and-close pair as WellQuest and WindmillQuest.
	/// </summary>
	public static void BakeryQuest()
	{
		CloseBubble();
		CloseBoberMap();
	}

	/// <summary>
	/// The same as WindmillRebuilded. In NormalPlayer it is followed by Level27_1.
	/// </summary>
	public static void BakeryRebuilded()
	{
		CloseBubble();
		Automator.Bot.Instance.AddAction(new Automator.BotActionWait(2));
	}

    /// <summary>
    /// The same completion shape for level 26, between BakeryQuest and BakeryRebuilded.
    /// </summary>
    public static void Level26_1()
    {
        StartLevel(26);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// Uses CloseBoberGame instead of CloseTargetStreak, so it waits for a dialog to be Displayed,
    /// closes it and waits for input before tapping CompleteLevelButton.
    /// </summary>
    public static void Level27_1()
    {
        StartLevel(27);

		CloseBoberGame();
        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// The same completion shape for level 28.
    /// </summary>
    public static void Level28_1()
    {
        StartLevel(28);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// The same completion shape for level 29. In NormalPlayer it is followed by
    /// OrphansBakerWantResources.
    /// </summary>
    public static void Level29_1()
    {
        StartLevel(29);
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The first of nine lettered level-29 methods, a to i, all with the same four steps. Only the
    /// id changes; here it builds "Level (29a)/LevelButton".
    /// </summary>
    public static void Level29a()
    {
        StartLevel("29a");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The lettered id "29b" gives the path "Level (29b)/LevelButton".
    /// </summary>
    public static void Level29b()
    {
        StartLevel("29b");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The lettered id "29c" gives "Level (29c)/LevelButton".
    /// </summary>
    public static void Level29c()
    {
        StartLevel("29c");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The lettered id "29d" gives "Level (29d)/LevelButton". In NormalPlayer it is followed by
    /// OrphansBakerHasResources.
    /// </summary>
    public static void Level29d()
    {
        StartLevel("29d");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The lettered id "29e" gives "Level (29e)/LevelButton". It opens the last group in
    /// NormalPlayer.
    /// </summary>
    public static void Level29e()
    {
        StartLevel("29e");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The lettered id "29f" gives "Level (29f)/LevelButton".
    /// </summary>
    public static void Level29f()
    {
        StartLevel("29f");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The lettered id "29g" gives "Level (29g)/LevelButton".
    /// </summary>
    public static void Level29g()
    {
        StartLevel("29g");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }
    /// <summary>
    /// The lettered id "29h" gives "Level (29h)/LevelButton".
    /// </summary>
    public static void Level29h()
    {
        StartLevel("29h");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// The lettered id "29i" gives "Level (29i)/LevelButton". It is the last level in NormalPlayer.
    /// </summary>
    public static void Level29i()
    {
        StartLevel("29i");
        CloseTargetStreak();

        Automator.Bot.Instance.AddAction(new Automator.BotActionTapButton("CompleteLevelButton"));
        ClaimReward();
    }

    /// <summary>
    /// A bubble tap, CloseTwoBober, then a second bubble tap. This is the same three calls
    /// JhonAskScissors queues after its level-button tap.
    /// </summary>
    public static void OrphansBakerWantResources()
    {
		ClickButtonOnBubble();

		CloseTwoBober();
		ClickButtonOnBubble();
    }

	/// <summary>
	/// Two bubble taps in a row. Each ClickButtonOnBubble ends on a toggle wait, so the second
	/// one's first wait catches the toggle after that.
	/// </summary>
	public static void OrphansBakerHasResources()
	{

		ClickButtonOnBubble();
		ClickButtonOnBubble();
	}

	/// <summary>
	/// A bubble tap followed by a cancelled bubble, the same pair as ArmyHasResources. It is the
	/// final step of NormalPlayer.
	/// </summary>
	public static void OrphansHasResources()
	{

		ClickButtonOnBubble();

		CloseBubble();
	}
}
