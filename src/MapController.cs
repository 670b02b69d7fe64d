/*
 * Drives the level map scene: it keeps one static instance, listens on the global event dispatcher
 * for scroll, zoom, dialog, blocker and resource-flight events, and decides which level buttons
 * are visible from blocker positions and side-quest state. When a scene transition finishes
 * hiding, it reads the return-to-map data or a stored pending reward and shows a claim dialog. On
 * OK it flies reward pieces from the level button to buildings or to coin and stone counters, then
 * moves the avatar forward and steps the state machine. Most timing is done with DOTween
 * sequences, so callbacks fire later than the calls that schedule them. The button array, filled
 * in Awake, is the lookup for every level-id-to-button search.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using DG.Tweening;

using Sellevo;
using Sellevo.Core;
using CodeStage.AntiCheat.ObscuredTypes;
using Localization;

using UnityEngine.UI;
using Config;

public class MapController : MonoBehaviour
{
    [SerializeField] PlayerAvatar m_playerAvatar;
    [SerializeField] SadnessAnimationController m_sadnessAnimation;
    [SerializeField] Transform m_buildingsPanelContainer;
    [SerializeField] GameObject m_dialogRebuildPrefab;
    /// <summary>
    /// The serialized value is replaced in Awake by a scene search, so whatever is assigned in the
    /// inspector is not what the lookups use.
    /// </summary>
    [SerializeField] LevelButton[] m_buttons;
    [SerializeField] TouchCameraControl m_touchCameraControl;

    /// <summary>
    /// Counts LateUpdate calls up to 2 and then stays there; pending scroll events are only handled
    /// once it has reached 2.
    /// </summary>
    int m_frame;
    /// <summary>
    /// Scroll request held for LateUpdate; it is applied once and then cleared.
    /// </summary>
    ScrollMapToTransformEvent m_pendingScrollEvent;

    /// <summary>
    /// Set in Awake; with more than one controller, the last one awakened wins.
    /// </summary>
    public static MapController Instance;

    public TouchCameraControl TouchCameraControl { get { return m_touchCameraControl; } }
    public Transform BuildingsPanelContainer { get { return m_buildingsPanelContainer; } set { m_buildingsPanelContainer = value; } }

    /// <summary>
    /// Puts an avatar clone on both the in and out points of every main-line level button and
    /// forces each button visible, clickable and drawn in the gold state. Side quests, with
    /// NestingIndex above zero, are skipped. Each point's previous children are destroyed first, so
    /// repeated calls leave one clone per point.
    /// </summary>
    public void ShowAllRobin()
    {
        GameObject all = ResourcesManager.Instance.Load<GameObject>("Map/PlayerAvatar");
        foreach (var item in m_buttons)
        {
            if (LevelsController.Instance.GetLevelById(item.Level).NestingIndex > 0)
                continue;

            item.gameObject.SetActive(true);
            item.GetComponent<ButtonLevelStart>().interactable = true;
            item.UpdateImage(MapLevelState.Gold, false, false);

            for (int i = 0; i <= 1; i++)
            {
                GameObject duplicate = Instantiate(all);

                // i = 0 picks the out point and i = 1 the in point, and the same test picks the
                // name suffix below, so level 7 gets PlayerAvatar_7_Out and PlayerAvatar_7_In.
                Transform the_point = Convert.ToBoolean(i) ? item.PlayerPointIn : item.PlayerPointOut;
                // The children are copied into a list before the clone is parented, so the new
                // clone is not among the objects destroyed.
                List<GameObject> childrens = the_point.transform.Cast<Transform>().Select(tran => tran.gameObject).ToList();

                childrens.ForEach(child => Destroy(child));
                duplicate.transform.SetParent(the_point, false);

                string extension = Convert.ToBoolean(i) ? "In" : "Out";
                duplicate.name = "PlayerAvatar_" + item.Level + "_" + extension;
            }
        }    
    }

    #region Debugging methods

    /// <summary>
    /// Cache of debug objects found on the first toggle; ToogleDbg also uses its null state to know
    /// whether they are currently shown.
    /// </summary>
    DisableOnStartIfRelease[] m_debugObjects;

    public GameObject Tiles;
    public GameObject UI;
    public GameObject Levels;

    public GameObject[] m_objects;

    /// <summary>
    /// Flips each listed object between active and inactive, so two calls restore the original
    /// state.
    /// </summary>
    public void ShowObjects()
    {
        foreach (var item in m_objects)
            item.SetActive(!item.activeSelf);

    }

    public void ShowLevels()
    {
        Levels.SetActive(!Levels.activeSelf);
    }

    public void ShowUI()
    {
        UI.SetActive(!UI.activeSelf);
    }

    public void ShowTiles()
    {
        Tiles.SetActive(!Tiles.activeSelf);
    }

    public GameObject startPosition;
    public GameObject endPosition;

    /// <summary>
    /// Test flight of five special stones between the two scene markers, with no completion
    /// callback.
    /// </summary>
    public void StartFlyResourceDebug()
    {
        List<Price> l = new List<Price>();
        l.Add(new Price() { Amount = 5, Currency = CurrencyType.SpecialStone });

        StartFlyResourceObjectToUi(startPosition.transform, endPosition.transform, l, null);
    }

    #endregion

    /// <summary>
    /// Listeners are registered in Awake, before any Start, so events raised from other objects'
    /// Start already reach this controller; OnDestroy removes them one for one.
    /// </summary>
    void Awake()
    {
        Instance = this;

        EventDispatcher.Instance.AddListener<ScrollMapToTransformEvent>(OnScrollMapToTransformEvent);
        EventDispatcher.Instance.AddListener<ScrollMapToPositionEvent>(OnScrollMapToPositionEvent);
        EventDispatcher.Instance.AddListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent);
        EventDispatcher.Instance.AddListener<MapBlockerReleasedEvent>(OnMapBlockerReleasedEvent);
        EventDispatcher.Instance.AddListener<StartFlyResourceToObjectEvent>(OnStartFlyResourceToObjectEvent);
        EventDispatcher.Instance.AddListener<StartFlyResourceUiToObjectEvent>(OnStartFlyResourceUiToObjectEvent);
        EventDispatcher.Instance.AddListener<MapZoomToTransformEvent>(OnMapZoomToTransformEvent);
        EventDispatcher.Instance.AddListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent);

        // Only level buttons on active objects are returned by this search, so a button whose
        // object is inactive at this point is missing from every later lookup.
        m_buttons = GameObject.FindObjectsOfType<LevelButton>();

        Config.MapManager.Instance.Load();
    }

    /// <summary>
    /// After a 1.5 s pause, raises a random number of friend-avatar events, each with a random
    /// level id and a random default avatar path; the count and the level share the upper bound of
    /// 15.
    /// </summary>
    void Start()
    {
        Sequence seq1 = DOTween.Sequence();

        seq1.AppendInterval(1.5f);
        seq1.AppendCallback(delegate()
            {
                int MAX_FRIEND_RANGE = 15;
                int FRIEND_COUNT = RandomUtils.IntRange(1, MAX_FRIEND_RANGE);

                for (int i = 1; i <= FRIEND_COUNT; i++)
                {
                    EventDispatcher.Instance.Raise(new CreateFriendAvatarEvent()
                    {
                        level = RandomUtils.IntRange(1, MAX_FRIEND_RANGE).ToString(),
                        pathToIconAvatar = "DefaultAvatars/" + RandomUtils.IntRange(1, 9)
                    });
                }
            }
        );

    }

    /// <summary>
    /// Removes the same eight listeners added in Awake, so the dispatcher no longer calls into this
    /// destroyed controller.
    /// </summary>
    void OnDestroy()
    {
        EventDispatcher.Instance.RemoveListener<ScrollMapToTransformEvent>(OnScrollMapToTransformEvent);
        EventDispatcher.Instance.RemoveListener<ScrollMapToPositionEvent>(OnScrollMapToPositionEvent);
        EventDispatcher.Instance.RemoveListener<SceneTransitionEndedEvent>(OnSceneTransitionEndedEvent);
        EventDispatcher.Instance.RemoveListener<MapBlockerReleasedEvent>(OnMapBlockerReleasedEvent);
        EventDispatcher.Instance.RemoveListener<StartFlyResourceToObjectEvent>(OnStartFlyResourceToObjectEvent);
        EventDispatcher.Instance.RemoveListener<StartFlyResourceUiToObjectEvent>(OnStartFlyResourceUiToObjectEvent);
        EventDispatcher.Instance.RemoveListener<MapZoomToTransformEvent>(OnMapZoomToTransformEvent);
        EventDispatcher.Instance.RemoveListener<ToggleMapDialogEvent>(OnToggleMapDialogEvent);
    }

    /// <summary>
    /// Map dragging is switched off while a dialog is visible and back on when it closes.
    /// </summary>
    void OnToggleMapDialogEvent(ToggleMapDialogEvent e)
    {
        ToggleScrollView(!e.IsDialogVisible);
    }

    void OnStartFlyResourceToObjectEvent(StartFlyResourceToObjectEvent e)
    {
        StartFlyResourceToObject(e.StartPosition, e.EndPosition, e.Prices, e.OnComplete);
    }

    void OnStartFlyResourceUiToObjectEvent(StartFlyResourceUiToObjectEvent e)
    {
        StartFlyResourceUiToObject(e.Start, e.End, e.Prices, e.OnComplete);
    }

    void OnMapBlockerReleasedEvent(MapBlockerReleasedEvent e)
    {
        MapBlockerReleased();
    }

    #region Levels access

    /// <summary>
    /// Returns the earliest level locked by any blocker in the scene, or the last level's id when
    /// no blocker locks anything. Blockers with an empty locked level are ignored, and the rest are
    /// sorted by map position before the first is taken, so blockers on 12 and 8 give 8.
    /// </summary>
    public string GetFirstBlockedLevelId()
    {
        string blockerLevelId = null;

        MapBlocker[] blockers = FindObjectsOfType<MapBlocker>();
        List<MapBlocker> activeBlockers = blockers.Where(item => !string.IsNullOrEmpty(item.GetLockedLevel())).ToList();

        if (activeBlockers.Count > 0)
        {
            // The comparison maps Same to 0, Before to -1 and everything else to 1, so the list
            // runs from earliest to latest level.
            activeBlockers.Sort(
                (a, b) =>
                {
                    string la = a.GetLockedLevel();
                    string lb = b.GetLockedLevel();

                    LevelComparsionResult result = LevelUtils.CompareLevelsPositions(la, lb);

                    if (result.Has(LevelComparsionResult.Same))
                    {
                        return 0;
                    }
                    else if (result.Has(LevelComparsionResult.Before))
                    {
                        return -1;
                    }
                    return 1;
                }
            );

            blockerLevelId = activeBlockers[0].GetLockedLevel();
        }
        else
        {
            // With no active blocker the whole line up to the last level counts as open, and the
            // last level plays the role of the blocker id.
            blockerLevelId = LevelsController.Instance.GetLastLevel().Id;
        }

        return blockerLevelId;
    }

    public void BlockTest()
    {
    }

    public void UnblockTest()
    {
    }

    /// <summary>
    /// Walks the Next chain from the given level to the end and deactivates every button found;
    /// levels without a button are passed over, and a null start does nothing.
    /// </summary>
    private void DisableButtonsFromLevelToEnd(LevelData levelIterator)
    {
        while (levelIterator != null)
        {
            LevelButton button = m_buttons.FirstOrDefault(e => e.Level == levelIterator.Id);

            if (button != null)
            {
                button.gameObject.SetActive(false);
            }

            levelIterator = levelIterator.Next;
        }
    }

    /// <summary>
    /// Main line first, then side quests; the bulb event afterward lets other objects re-sync their
    /// animation with the buttons now shown.
    /// </summary>
    public void UpdateLevelsVisibilityToCorrespondBlockers()
    {
        UpdateMainLineVisibility();
        UpdateSideQuestsVisibility();

        EventDispatcher.Instance.Raise(new SyncBulbAnimationEvent());
    }

    /// <summary>
    /// Shows buttons from the first level up to, but not including, the first blocked level, and
    /// hides that level and all after it. For levels 1 to 10 with a blocker on 6, buttons 1–5 are
    /// shown and 6–10 hidden. Only buttons that were hidden before this call are animated in.
    /// </summary>
    void UpdateMainLineVisibility()
    {
        List<LevelButton> listForAnimation = new List<LevelButton>();

        string firstBlockedLevelId = GetFirstBlockedLevelId();

        int amountEnabled = 0;

        LevelData levelIterator = LevelsController.Instance.GetFirstLevel();
        while (levelIterator != null && levelIterator.Id != firstBlockedLevelId)
        {
            LevelButton button = m_buttons.FirstOrDefault(e => e.Level == levelIterator.Id);

            // A level without a button stops the walk, and hiding then starts from that level.
            if (button == null)
            {
                break;
            }

            if (!button.gameObject.activeSelf)
            {
                listForAnimation.Add(button);
            }

            button.gameObject.SetActive(true);

            ++amountEnabled;
            levelIterator = levelIterator.Next;
        }

        DisableButtonsFromLevelToEnd(levelIterator);

        Sellevo.Core.Logger.LogFormat("UpdateLevelsVisibilityToCorrespondBlockers: Enabled {0}/{1}", amountEnabled, m_buttons.Length);

        ShowHiddenLevelsAnimated(listForAnimation);
    }

    /// <summary>
    /// For each side-quest chain, the first level decides. If it is unlocked, every button in the
    /// chain is shown and newly shown ones animate in; otherwise the chain from that level along
    /// Next is hidden.
    /// </summary>
    void UpdateSideQuestsVisibility()
    {
        List<LevelButton> listForAnimation = new List<LevelButton>();

        foreach (var pair in LevelsController.Instance.SideQuests)
        {
            LevelData mainLevel = pair.Value[0];
            bool make = LevelsController.Instance.IsLevelUnlocked(mainLevel.Id);
            if (!make)
            {
                // Side quest 15-1 is also shown while still locked, once level 15 is unlocked and
                // the Army state machine is in RobinQuestBubble or WantResources. 17-1 does the
                // same for level 17 with the Castle states QuestBober or WantResources.
                if (mainLevel.Id == "15-1" && LevelsController.Instance.IsLevelUnlocked("15"))
                {
                    FsmState s = FsmController.Instance.GetFsmObject("Army").CurrentState;
                    if (s == FsmStateArmy.RobinQuestBubble || s == FsmStateArmy.WantResources)
                    {
                        make = true;
                    }
                }


                if (mainLevel.Id == "17-1" && LevelsController.Instance.IsLevelUnlocked("17"))
                {
                    FsmState s = FsmController.Instance.GetFsmObject("Castle").CurrentState;
                    if (s == FsmStateCastle.QuestBober || s == FsmStateCastle.WantResources)
                    {
                        make = true;
                    }
                }
            }

            if (make)
            {
                foreach (LevelData level in pair.Value)
                {
                    LevelButton button = m_buttons.FirstOrDefault(e => e.Level == level.Id);

                    if (button != null && !button.gameObject.activeSelf)
                    {
                        button.gameObject.SetActive(true);
                        listForAnimation.Add(button);
                    }
                }
            }
            else
            {
                DisableButtonsFromLevelToEnd(mainLevel);
            }
        }

        ShowHiddenLevelsAnimated(listForAnimation);
    }

    /// <summary>
    /// Sets every listed button's sprite fully transparent at once and sorts the list by level id
    /// as strings, so "10" comes before "9". It then queues a 0.1 s step per button whose callback
    /// adds a 0.4 s fade to full alpha, so the buttons appear one after another.
    /// </summary>
    static void ShowHiddenLevelsAnimated(List<LevelButton> listForAnimation)
    {
        if (listForAnimation.Count > 0)
        {
            listForAnimation = listForAnimation.OrderBy(e => e.Level).ToList();

            Sequence seq1 = DOTween.Sequence();

            for (int i = 0; i < listForAnimation.Count; i++)
            {
                var spriteRender = listForAnimation[i].gameObject.GetComponent<SpriteRenderer>();

                Color c1 = spriteRender.color;
                c1.a = 0f;
                spriteRender.color = c1;

                seq1.AppendInterval(0.1f)
                .AppendCallback(() =>
                            {
                                seq1.Append(DOTween.ToAlpha(() => spriteRender.color, x => spriteRender.color = x, 1f, 0.4f));
                            }
                );
            }
        }
    }

    /// <summary>
    /// Unlocks the level in the level controller first, then shows its button in the not-started
    /// state with the repeating bulb animation; when no button matches the id, only the unlock
    /// happens.
    /// </summary>
    public void UnlockSideQuest(string id)
    {
        LevelsController.Instance.UnlockLevel(id);

        LevelButton button = m_buttons.FirstOrDefault(e => e.Level == id);
        if (button != null)
        {
			button.gameObject.SetActive(true);
			button.LevelState = MapLevelState.NotStarted;
			button.UpdateImage(MapLevelState.NotStarted, false, true);
			button.GetComponent<Button>().interactable = true;
            button.StartRepeatAnimtionBulb2();
        }
    }

    #endregion

    #region Step

    /// <summary>
    /// Make all fsm actions.
    /// </summary>
    void NextFsmStep(bool noCameraScrollOnHighlight = false)
    {
        // Step reports whether a state transition took place. Only when none did are bubbles and
        // level highlights refreshed, while the next-step event is raised in both cases;
        // noCameraScrollOnHighlight becomes NoScroll on the highlight event.
        bool isTransit = FsmController.Instance.Step();
        Sellevo.Core.Logger.LogFormat("MapController: NextFsmStep call result={0}", isTransit);

        if (!isTransit)
        {
            EventDispatcher.Instance.Raise(new ShowFsmObjectsCurrentBubbleEvent());
            EventDispatcher.Instance.Raise(new HighlightFsmObjectsCurrentLevelsEvent() { Animated = true, NoScroll = noCameraScrollOnHighlight });
        }

        EventDispatcher.Instance.Raise(new MapFsmNextStepCalledEvent());
    }

    /// <summary>
    /// Moves the avatar to nextLevelId and returns true only when that level is ahead of the stored
    /// avatar position, unlocked, on the main line and before the first blocked level. On true the
    /// callback is handed to the avatar's ChangePosition; on false it is never called, so callers
    /// must do its work themselves.
    /// </summary>
    bool TryToMoveAvatarToNextLevel(string nextLevelId, UnityAction onCompleteCallback)
    {
        if (nextLevelId == null)
        {
            return false;
        }

        string firstBlockedLevelId = GetFirstBlockedLevelId();
        // The stored avatar position defaults to level 1 when nothing has been saved yet.
        string playerPosition = Config.UserManager.Instance.GetValue<string>("Map/AvatarPosition", "1");

        // Levels at or behind the avatar are rejected, for example next level 5 with the avatar on
        // 5 or 7.
        if (LevelUtils.CompareLevelsPositions(nextLevelId, playerPosition, LevelComparsionResult.BeforeOrSame))
        {
            return false;
        }

        LevelData levelData = LevelsController.Instance.GetLevelById(nextLevelId);
        bool isSideQuset = levelData.NestingIndex > 0;

        bool canMove = levelData.IsUnlocked;
        // A level at or past the first blocked level counts as locked, so with a blocker on 8,
        // level 8 and later cannot be reached.
        bool isLock = !string.IsNullOrEmpty(firstBlockedLevelId) && LevelUtils.CompareLevelsPositions(nextLevelId, firstBlockedLevelId, LevelComparsionResult.AfterOrSame);

        if (canMove && !isLock && !isSideQuset)
        {
            if (m_playerAvatar == null)
            {
                Sellevo.Core.Logger.LogError("m_playerAvatar == null");
            }

            m_playerAvatar.ChangePosition(nextLevelId, onCompleteCallback);
            m_sadnessAnimation.ChangeLevel(nextLevelId, false);
            return true;
        }
        else
        {
            if (Config.UserManager.Instance.GetValue<string>("Map/AvatarPosition", "1") == nextLevelId)
            {
                Config.UserManager.Instance.GetValue<string>("Map/AvatarPosition", LevelsController.Instance.GetLevelById(nextLevelId).Prev.Id);
            }
        }

        return false;
    }

    /// <summary>
    /// Handled when a blocker is released. Visibility is rebuilt first so the new level's button is
    /// shown, then the avatar heads for the last unlocked level and the state machine steps once
    /// the move ends. If no move happens, this path does not call NextFsmStep.
    /// </summary>
    private void MapBlockerReleased()
    {
        UpdateLevelsVisibilityToCorrespondBlockers();

        string newUnlockedLevel = LevelsController.Instance.GetLastUnlockedLevelId();

        TryToMoveAvatarToNextLevel(newUnlockedLevel, delegate()
        {
            NextFsmStep();
        });
    }

    #endregion

    #region Level hit handling

    /// <summary>
    /// Creates the claim dialog for a finished level stage with its rewards and shop access off,
    /// and returns it. On OK the rewards are delivered, flowers are shown for the level, the avatar
    /// is moved on where possible and the state machine is stepped.
    /// </summary>
    GameObject ShowClaimDialog(ReturnToMapDef data)
    {
        DialogRebuildDef def = new DialogRebuildDef()
        {
            Mode = DialogRebuildMode.Claim,
            Text = string.Format(Localizator.Instance.Get("dialog.claim.title"), LevelUtils.GetUserFriendlyLevelName(data.LevelId, data.Stage)),
            BtnText = Localizator.Instance.Get("dialog.claim.button"),
            Prieces = data.Rewards,
            AllowShop = false,
            DisableOnCancel = true
        };

        GameObject go = Instantiate(m_dialogRebuildPrefab);
        DialogRebuild rebuild = go.GetComponentInChildren<DialogRebuild>();
        rebuild.Init(def);

        // The dialog sits 26 units above the level button's parent when the avatar is elsewhere,
        // or 86 units above the avatar's parent when the avatar stands on that level.
        if (m_playerAvatar.CurrentPosition != data.LevelId)
        {
            // A button for data.LevelId must exist here, since its parent is read directly.
            LevelButton prevLevel = m_buttons.FirstOrDefault(item => item.Level == data.LevelId);
            go.transform.SetParent(prevLevel.transform.parent);
            go.transform.localPosition = Vector3.up * 26;
        }
        else
        {
            go.transform.SetParent(m_playerAvatar.transform.parent);
            go.transform.localPosition = Vector3.up * 86;
        }

        rebuild.OnOkUnityAction = delegate(MapDialogDef x)
        {
            TouchCameraControl scroll = GameObject.FindObjectOfType<TouchCameraControl>();

            // Input stays off and touch is forced on through the delivery and avatar move. They
            // are restored once the avatar has moved, or at once when it does not move.
            InputController.Instance.InputEnabled = false;
            scroll.ForceEnableTouch = true;

            // skipped is true when nothing flew. It is negated into NextFsmStep, so the highlight
            // may scroll the camera only after a skipped delivery.
            ResourcesDelivery(data, delegate(bool skipped)
            {
                EventDispatcher.Instance.Raise(new ShowFlowersEvent() 
                { 
                    LevelDef = new LevelDef()
                    { 
                        Id = data.LevelId, 
                        Stage = data.Stage 
                    } 
                });

                LevelData currentLevelData = LevelsController.Instance.GetLevelById(data.LevelId);

                // Side quests send the avatar to the last unlocked main level, and main levels go
                // to their Next. The last main level has no Next, and the avatar stays.
                string nextId = currentLevelData.NestingIndex > 0 ? LevelsController.Instance.GetLastUnlockedLevelId() : (currentLevelData.Next != null ? currentLevelData.Next.Id : null);

                // The move callback restores input and touch, raises the building tutorial event
                // and steps the machine. The else branch does the same without the tutorial event,
                // because the callback never runs when no move takes place.
                if (TryToMoveAvatarToNextLevel(nextId, delegate()
                    {
                        InputController.Instance.InputEnabled = true;
                        scroll.ForceEnableTouch = false;
                        EventDispatcher.Instance.Raise(new TutorialMapBuildingStartEvent());
                        NextFsmStep(!skipped);
                    })
                )
                {
                }
                else
                {
                    InputController.Instance.InputEnabled = true;
                    scroll.ForceEnableTouch = false;
                    NextFsmStep(!skipped);
                }

            });
        };

        return go;
    }

    /// <summary>
    /// Only the Hided state is handled. With scene parameters, a completed return with rewards
    /// opens the claim dialog, while a completed return without rewards, or parameters lacking the
    /// return data, step the state machine; an uncompleted return does neither. Without parameters,
    /// a stored pending reward becomes a claim dialog, otherwise the machine steps.
    /// </summary>
    private void OnSceneTransitionEndedEvent(SceneTransitionEndedEvent e)
    {
        if (e.State == SceneTransitionState.Hided)
        {
            // Input is re-enabled as soon as the transition has hidden, before any dialog or step.
            InputController.Instance.InputEnabled = true;

            if (ScenesManager.Instance.SceneParams != null)
            {
                object data;
                if (ScenesManager.Instance.SceneParams.TryGetValue(GlobalParams.ReturnToMapDef, out data))
                {
                    ReturnToMapDef mapData = (ReturnToMapDef)data;

                    if (mapData.IsCompleted)
                    {
                        if (mapData.Rewards != null  && mapData.Rewards.Count > 0)
                        {
                            ShowClaimDialog(mapData);

                            // Since there are no dialog OK button for bot
                            // We will rise event to close reward dialog
                            if (Automator.Bot.Instance.Mode == Automator.BotMode.Playing)
                                EventDispatcher.Instance.Raise(new ToggleMapDialogEvent() { IsDialogVisible = true, Owner = null });
                        }
                        else
                        {
                            NextFsmStep();
                        }
                    }
                }
                else
                {
                    NextFsmStep();
                }
            }
            else
            {
                // The pending reward is stored as level id and stage joined by '@', so "12@2"
                // gives level "12" and stage 2. The value must hold the '@' and an integer stage
                // for the parse below.
                string pendingReward = Config.UserManager.Instance.GetValue<string>("PendingReward", string.Empty);
                bool hasPendingReward = !string.IsNullOrEmpty(pendingReward);


                if (hasPendingReward)
                {
                    Sellevo.Core.Logger.Log("Pending reward detected for level: " + pendingReward);
                    string[] dataSet = pendingReward.Split(new char[] { '@' });

                    string levelId = dataSet[0];
                    int stage = int.Parse(dataSet[1]);

                    ReturnToMapDef def = new ReturnToMapDef()
                    {
                        IsCompleted = true,
                        LevelId = levelId,
                        Stage = stage,
                        Rewards = LevelsController.Instance.GetRewardForLevel(levelId, stage)
                    };

                    // UI counters are told about the reward before the dialog is created, then the
                    // camera scrolls to the dialog over 0.3 s.
                    CorrectUiTargetSendEvent(def);

                    GameObject go = ShowClaimDialog(def);
                    ScrollToPositionInWorld(go.transform.position, true, 0.3f, Ease.InOutCubic);
                }
                else
                {
                    NextFsmStep();
                }
            }
        }
    }

    #endregion

    #region Resources and splash for dialog close 
    /// <summary>
    /// skipped is true when no reward pieces were flown and false when a flight ran.
    /// </summary>
    public delegate void ResourcesDeliveryCallback(bool skipped);

    public void DebugResourcesDelivery()
    {
    }

    /// <summary>
    /// Only Coin maps to the CoinUI tag and SpecialStone to the StoneUI tag, and callers here pass
    /// only those two currencies. The tagged object must carry a component implementing the
    /// end-position interface, which the assert checks.
    /// </summary>
    IResourceEndPosition GetIResourceEndPositionUiBuCurrency(CurrencyType type)
    {
        IResourceEndPosition resourceI = null;
        string idShowObject = string.Empty;

        switch (type)
        {
            case CurrencyType.Coin:
                idShowObject = "CoinUI";
                break;

            case CurrencyType.SpecialStone:
                idShowObject = "StoneUI";
                break;
        }

        GameObject showObject = GameObject.FindGameObjectWithTag(idShowObject);
        IResourceEndPosition gameObjectInterface = showObject.gameObject.GetComponent<IResourceEndPosition>();
        
        Sellevo.Core.Logger.Assert(gameObjectInterface != null, "ResourcesDelivery - resourceI = null, iD = " + idShowObject);

        resourceI = gameObjectInterface;
        return resourceI;
    }

    /// <summary>
    /// For coins and special stones in the rewards that no existing target accepts, adds the
    /// matching UI counter as a target and records the currency in vectorExistingObject; returns
    /// true if any counter was added. For rewards Coin 50 and Flower 3 with only a flower building
    /// as target, the coin counter is added, [Coin] is recorded and the result is true.
    /// </summary>
    public bool AddToListMissingItems(List<Price> rewards, ref List<IResourceEndPosition> listInterface, ref List<CurrencyType> vectorExistingObject)
    {
        bool isCoinOrUiExist = false;

        List<CurrencyType> currencyVector = new List<CurrencyType>();
        currencyVector.Add(CurrencyType.Coin);
        currencyVector.Add(CurrencyType.SpecialStone);

        foreach(var item in currencyVector)
        {
            Price reward = rewards.FirstOrDefault(t => t.Currency == item);
            // A Currency of Unknown here marks that no reward of this currency was found.
            if (reward.Currency == CurrencyType.Unknown)
            {
                continue;
            }

            IResourceEndPosition exist = listInterface.FirstOrDefault(t => t.IsCurrencyExist(reward.Currency));
            if (exist == null)
            {
                IResourceEndPosition resourceI = GetIResourceEndPositionUiBuCurrency(item);
                if (resourceI != null)
                {
                    isCoinOrUiExist = true;
                    listInterface.Add(resourceI);
                    vectorExistingObject.Add(item);
                }
            }
        }

        return isCoinOrUiExist;
    }

    /// <summary>
    /// Gathers end positions from building bubbles and special buildings in the scene; special
    /// buildings count only when they report an end object.
    /// </summary>
    public static List<IResourceEndPosition> GetIResourceTargetObjects()
    {
        List<IResourceEndPosition> listInterface = new List<IResourceEndPosition>();

        BubbleTargetsFull[] bubbleListBuilding = FindObjectsOfType<BubbleTargetsFull>();
        SpecialBuildingController[] bubbleListSpecial = FindObjectsOfType<SpecialBuildingController>();

        foreach(var item in bubbleListBuilding)
        {
            IResourceEndPosition resourceI = item.GetComponentInChildren<IResourceEndPosition>();
            if (resourceI != null)
            {
                listInterface.Add(resourceI);
            }
        }

        foreach (var item in bubbleListSpecial)
        {
            IResourceEndPosition resourceI = item.GetComponentInChildren<IResourceEndPosition>();
            if (resourceI != null && resourceI.GetResourceEndGameObject() != null)
            {
                listInterface.Add(resourceI);
            }
        }


        return listInterface;
    }

    /// <summary>
    /// Flies each reward from the level's button to every target that accepts its currency, and
    /// reports through onComplete whether anything was flown. Scene targets get the map flight, and
    /// their longest duration is kept; coin and stone counters get the UI flight, staggered by
    /// target index. onComplete runs with true on every path where nothing is sent, including no
    /// rewards, no targets or no button.
    /// </summary>
    void ResourcesDelivery(ReturnToMapDef data, ResourcesDeliveryCallback onComplete)
    {
        bool result = false;

        if ((data.Rewards == null) || (data.Rewards.Count == 0))
        {
        }
        else
        {
            List<IResourceEndPosition> listInterface = GetIResourceTargetObjects();
            List<CurrencyType> extraField = new List<CurrencyType>();
            int amountMissing = 0;
            // True when at least one scene target already accepts one of the rewards; then
            // onComplete(false) comes from the timer at the end instead of from a UI flight.
            bool isStageUpdateByCallback = false;

            if (listInterface.Count > 0)
            {
                foreach (var item in listInterface)
                {
                    if (isStageUpdateByCallback)
                    {
                        break;
                    }

                    foreach (var itemData in data.Rewards)
                    {
                        isStageUpdateByCallback = item.IsCurrencyExist(itemData.Currency);
                        if (isStageUpdateByCallback)
                        {
                            break;
                        }
                    }
                }
            }


            // Must run after the scene-target check above, because the counters it adds would
            // otherwise be found by that check.
            bool isCoinOrUiExist = AddToListMissingItems(data.Rewards, ref listInterface, ref extraField);

            if (listInterface.Count == 0)
            {
                if (onComplete != null)
                {
                    onComplete(true);
                }
                return;
            }

            LevelButton button = m_buttons.FirstOrDefault(e => e.Level == data.LevelId);
            if (button == null)
            {
                if (onComplete != null)
                {
                    onComplete(true);
                }
                return;
            }

            // heighIndex counts targets that received rewards, starting at 1, and drives the UI
            // delay.
            Transform the_start = button.transform;
            float heighTimet = 0;
            int heighIndex = 1;

            foreach (var item in listInterface)
            {
                Transform the_end = item.GetResourceEndGameObject().transform;
                List<Price> applyed = new List<Price>();
                foreach (var reward in data.Rewards)
                {
                    if (item.IsCurrencyExist(reward.Currency))
                    {
                        applyed.Add(reward);
                    }
                }

                if (applyed.Count > 0)
                {
                    Price itemType = applyed.First();
                    float height = 0.4f;

                    if (extraField.FirstOrDefault(t => t == itemType.Currency) != CurrencyType.Unknown)
                    {
                        float timePossition = height;
                        // The first rewarded target starts at once, and later counters wait index
                        // × 0.4 s, so a counter that is the third rewarded target waits 1.2 s.
                        heighTimet = heighIndex == 1 ? 0 : heighIndex * timePossition;

                        // Only the first UI counter may carry onComplete. After one is scheduled,
                        // onComplete is cleared unless the final timer carries it, so later bursts
                        // cannot call it again.
                        if (amountMissing > 0 && !isStageUpdateByCallback)
                        {
                            onComplete = null;
                        }

                        Transform startP = the_start;
                        Transform endP = the_end;
                        List<Price> list = applyed;
                        // When a scene target is present, the UI flight gets no callback, since
                        // the final timer reports completion instead.
                        ResourcesDeliveryCallback callbak = (isStageUpdateByCallback == true ? null : onComplete);

                        DOTween.Sequence().AppendInterval(heighTimet).AppendCallback(() =>
                            {
                                StartFlyResourceObjectToUi(startP, endP, list, callbak);
                            }
                        );

                        ++amountMissing;
                    }
                    else
                    {
                        // For scene targets the wait grows to the longest flight so far, so the
                        // timers below start after it.
                        heighTimet = Math.Max(heighTimet, StartFlyResourceToObject(the_start.position, the_end.position, applyed));
                    }

                    heighIndex++;
                }
            }

            // Half a second after the flights, a water splash is raised when any reward is
            // SpecialWater.
            DOTween.Sequence().AppendInterval(heighTimet + 0.5f).AppendCallback(() =>
            {
                if (data.Rewards.FirstOrDefault(e => e.Currency == CurrencyType.SpecialWater).Currency != CurrencyType.Unknown)
                {
                    EventDispatcher.Instance.Raise(new CreateWaterSplashEvent());
                }
            });

            // One more second later, completion is reported here, but only when a scene target
            // took part.
            DOTween.Sequence().AppendInterval(heighTimet + 1.5f).AppendCallback(() =>
            {
                if (onComplete != null && isStageUpdateByCallback)
                {
                    onComplete(false);
                }
            });

            // True when something flew, either to a scene target or to at least one counter.
            result = isStageUpdateByCallback || amountMissing > 0;
        }

        // result stays false when rewards are null or empty, or when nothing was sent, and that
        // path is reported as skipped.
        if (result == false && onComplete != null)
        {
            onComplete(true);
        }
    }

    /// <summary>
    /// Flies pieces of a single reward from a map object to a UI counter under the ContentForMap
    /// object. More than 3 units give 10 pieces, and smaller amounts give one piece per unit.
    /// Pieces start roughly 0.05 to 0.06 s apart, scattered up to 25 units around the start, and
    /// grow and fade in. Their flight time is set 0.2 s later to a random value between 0.7 and
    /// 0.85 s.
    /// </summary>
    void StartFlyResourceObjectToUi(Transform startPosition, Transform endPosition, List<Price> listPrice, ResourcesDeliveryCallback onComplete = null)
    {
        GameObject host = null;
        Price reward = listPrice.First();
        // The list must hold exactly one price; only the first is flown.
        Sellevo.Core.Logger.Assert(listPrice.Count == 1, "MapController::StartFlyResourceToObject() - listPrice != 1");
        host = GameObject.FindGameObjectWithTag("ContentForMap");

        float burstDelay = 0.07f;
        int burstCount = reward.Amount > 3 ? 10 : (int)reward.Amount;
        float flyTime = 1.0f;

        // The counter event animates from the stored value minus the reward up to the stored
        // value, so 120 stored with 20 rewarded shows 100 rising to 120.
        var oldValue = Config.UserManager.Instance.GetValue<ObscuredInt>(reward.Currency.ToString(), 0);
        var newValue = oldValue;


        UnityAction func = new UnityAction(() =>
        {
            for (int t = 0; t < burstCount; t++)
            {
                int id = t;
                float time = (t * (burstDelay - RandomUtils.FloatRange(0.01f, 0.02f)));

                DOTween.Sequence().AppendInterval(time).AppendCallback(() =>
                {
                    CurrencyType type = reward.Currency;
                    GameObject filly = null;
                    GameSoundManager.PlayRewardEffect(type);

                    if (reward.Currency == CurrencyType.Coin)
                    {
                        filly = WinSceneCoin.FastInstantiateForMap(host);
                    }
                    else
                    {
                        filly = EmptyImage.FastInstantiate(type, host).gameObject;
                    }

                    filly.transform.localPosition = host.transform.InverseTransformPoint(startPosition.position);

                    float variant = 25.0f;
                    filly.transform.Translate(new Vector3(RandomUtils.FloatRange(-variant, variant), RandomUtils.FloatRange(-variant, variant), 0));

                    CanvasGroup fillyCanvasGroup = filly.GetComponent<CanvasGroup>();

                    LayoutElement layout = filly.GetComponent<LayoutElement>();
                    layout.ignoreLayout = true;
                    filly.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                    fillyCanvasGroup.alpha = 0.0f;

                    FlyToMovingTagret cmp = filly.AddComponent<FlyToMovingTagret>();

                    cmp.SetId(id + 1);
                    cmp.LastId = burstCount;
                    cmp.StartTransform = startPosition;
                    cmp.TargetTransform = endPosition;

                    // Only the first piece reports its first arrival: it starts the counter
                    // animation and fires onComplete(false).
                    if (id == 0)
                    {
                        cmp.CallbackFirstIntersection = delegate()
                        {
                            EventDispatcher.Instance.Raise(new UpdateTextResourceWidthAnimationEvent()
                            {
                                type = reward.Currency,
                                newValue = (int)newValue,
                                oldValue = (int)oldValue - (int)reward.Amount,
                                startDelay = 0.0f
                            });

                            if (onComplete != null)
                            {
                                onComplete(false);
                            }
                        };
                    }

                    if ((id + 1) == burstCount)
                    {
                        cmp.CallbackLastIntersection = delegate()
                        {
                        };
                    }

                    // Every arrival plays the sound, shrinks the piece to zero in 0.05 s, releases
                    // it through FastDestroy on whichever pooled component it carries, and pulses
                    // the end object.
                    cmp.CallbackIntersection = delegate()
                    {
                        GameSoundManager.PlayRewardEffect(type);
                        DOTween.Sequence().Append(
                            filly.transform
                                .DOScale(Vector3.zero, 0.05f)
                                .SetEase(Ease.OutBack)
                        ).OnComplete(delegate()
                        {
                            EmptyImage em = filly.GetComponent<EmptyImage>();
                            WinSceneCoin cin = filly.GetComponent<WinSceneCoin>();

                            if (em != null)
                            {
                                em.FastDestroy();
                            }

                            if (cin != null)
                            {
                                cin.FastDestroy();
                            }
                        });

                        EventDispatcher.Instance.Raise(new BulbImageEvent() { ObjectForBulbAnimation = endPosition });
                    };


                    DOTween.Sequence().AppendInterval(0.0f).AppendCallback(() =>
                    {
                    });

                    DOTween.Sequence().AppendInterval(0.0f).AppendCallback(() =>
                    {
                        int variation = RandomUtils.IntRange(0, 2);
                        filly.transform.DOLocalRotate(new Vector3(0, 0, variation == 1 ? 360 : -360), 1.0f, RotateMode.FastBeyond360).SetLoops(-1);
                    });


                    // Coins end at 0.7 scale and other currencies at 0.55, both reached in 0.3 s,
                    // while alpha reaches 1 in about 0.1 s.
                    float endScaleValue = reward.Currency == CurrencyType.Coin ? 0.7f : 0.55f;

                    DOTween.Sequence().AppendInterval(0.0f).Append(filly.transform.DOScale(Vector3.one * endScaleValue, flyTime * 0.3f));
                    DOTween.Sequence().AppendInterval(0.0f).Append(DOTween.To(() => fillyCanvasGroup.alpha, x => fillyCanvasGroup.alpha = x, 1.0f, flyTime * 0.097f));

                    DOTween.Sequence().AppendInterval(0.2f).AppendCallback(delegate()
                    {
                        cmp.TotalTime = RandomUtils.FloatRange(0.7f, 0.85f);
                    });
                }
                );
            }
        }
        );

        func();
    }

    /// <summary>
    /// Uses the same burst pattern for flights from the UI canvas to a map object, with at most 6
    /// pieces, a fixed 0.07 s spacing and a fixed 1.3 s flight. OnComplete runs when the last piece
    /// makes its last arrival and is invoked without a null check, so callers must pass one.
    /// </summary>
    void StartFlyResourceUiToObject(Transform startPosition, Transform endPosition, List<Price> listPrice, UnityAction OnComplete)
    {
        GameObject host = null;
        Price reward = listPrice.First();
        Sellevo.Core.Logger.Assert(listPrice.Count == 1, "MapController::StartFlyResourceToObject() - listPrice != 1");
        host = GameObject.FindGameObjectWithTag("CanvasUI");

        float burstDelay = 0.07f;
        int burstCount = reward.Amount > 3 ? 6 : (int)reward.Amount;
        float flyTime = 1.0f;

        UnityAction func = new UnityAction(() =>
        {
            for (int t = 0; t < burstCount; t++)
            {
                int id = t;
                float time = (t * burstDelay);

                DOTween.Sequence().AppendInterval(time).AppendCallback(() =>
                {
                    CurrencyType type = reward.Currency;
                    GameObject filly = EmptyImage.FastInstantiate(type, host).gameObject;
                    GameSoundManager.PlayRewardEffect(type);
                    filly.transform.localPosition = host.transform.InverseTransformPoint(startPosition.position);

                    CanvasGroup fillyCanvasGroup = filly.GetComponent<CanvasGroup>();

                    LayoutElement layout = filly.GetComponent<LayoutElement>();
                    layout.ignoreLayout = true;
                    filly.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                    fillyCanvasGroup.alpha = 0.0f;

                    FlyToMovingTagret cmp = filly.AddComponent<FlyToMovingTagret>();

                    cmp.SetId(id + 1);
                    cmp.LastId = burstCount;
                    cmp.StartTransform = startPosition;
                    cmp.TargetTransform = endPosition;

                    if (id == 0)
                    {
                        cmp.CallbackFirstIntersection = delegate()
                        {
                        };
                    }

                    if ((id + 1) == burstCount)
                    {
                        cmp.CallbackLastIntersection = delegate()
                        {
                            OnComplete();
                        };
                    }

                    cmp.CallbackIntersection = delegate()
                    {
                        GameSoundManager.PlayRewardEffect(type);
                        DOTween.Sequence().Append(
                            filly.transform
                                .DOScale(Vector3.zero, 0.05f)
                                .SetEase(Ease.OutBack)
                        ).OnComplete(delegate()
                        {
                            filly.GetComponent<EmptyImage>().FastDestroy();
                        });
                    };

                    DOTween.Sequence().AppendInterval(0.0f).AppendCallback(() =>
                    {
                        int variation = RandomUtils.IntRange(0, 2);
                        DOTween.Sequence().Append(filly.transform.DOLocalRotate(new Vector3(0, 0, variation == 1 ? 360 : -360), 1.0f, RotateMode.FastBeyond360)).SetLoops(999);
                    });

                    DOTween.Sequence().AppendInterval(0.0f).Append(filly.transform.DOScale(Vector3.one * 0.55f, flyTime * 0.3f));
                    DOTween.Sequence().AppendInterval(0.0f).Append(DOTween.To(() => fillyCanvasGroup.alpha, x => fillyCanvasGroup.alpha = x, 1.0f, flyTime * 0.097f));

                    DOTween.Sequence().AppendInterval(0.0f).AppendCallback(delegate()
                    {
                        cmp.TotalTime = 1.3f;
                    });
                }
                );
            }
        }
        );

        func();
    }


    /// <summary>
    /// Flies one reward from a transform to a map object under ContentForMap and returns the total
    /// time, which is also the delay before the resource amount animates. Flight time works out to
    /// distance / 240, so 240 units take 1 s. Beyond 480 units it is clamped to 2 s, and pieces
    /// leave 0.05 s apart instead of 0.15 s. Five units give 6 pieces, so 240 units take 1 + 0.15 ×
    /// 6 = 1.9 s.
    /// </summary>
    public static float StartFlyResourceToObject(Transform startPosition, Transform endPosition, List<Price> listPrice, UnityAction onComplete = null)
    {
        GameObject host = GameObject.FindGameObjectWithTag("ContentForMap");
        Sellevo.Core.Logger.Assert(host != null, "MapController::StartFlyResourceToObject() - host is not found");

        Price reward = listPrice.First();
        Sellevo.Core.Logger.Assert(listPrice.Count == 1, "MapController::StartFlyResourceToObject() - listPrice != 1");

        float burstDelay = 0.15f;
        int burstCount = reward.Amount > 3 ? 6 : (int)reward.Amount;

        float flyTime = 4.0f;
        float totalTime = 0;

        Vector3 localStartPosition = host.transform.InverseTransformPoint(startPosition.position);
        Vector3 localEndPosition = host.transform.InverseTransformPoint(endPosition.position);

        GameObject goPoints = UnityEngine.Object.Instantiate<GameObject>(ResourcesManager.Instance.Load<GameObject>("Map/DotsResourceStartPosition"));
        goPoints.transform.SetParent(host.transform, false);
        goPoints.transform.localPosition = localStartPosition;

        float distance = Vector3.Distance(localStartPosition, localEndPosition);
        float distanceForAnimation = 527;
        float distanceIndex = distance / distanceForAnimation;
        flyTime = (distanceForAnimation / flyTime) / 60;
        flyTime = flyTime * distanceIndex;
        if (flyTime > 2.0f)
        {
            flyTime = 2.0f;
            burstDelay = 0.05f;
        }
        
        totalTime = flyTime + burstDelay * (float)burstCount;

        // The camera follows the flight for every currency except SpecialSoldier, and for flowers
        // only until the TutorialBoberLevelOneResourceEnough flag is set.
        bool isShowAnimationCamera = false;
        bool isFlower = reward.Currency == CurrencyType.Flower;

        if (reward.Currency == CurrencyType.Flower)
        {
            if (Config.UserManager.Instance.GetValue<bool>("TutorialBoberLevelOneResourceEnough", false) == false)
            {
                isShowAnimationCamera = true;
            }
        }
        else if (reward.Currency !=  CurrencyType.SpecialSoldier)
        {
            isShowAnimationCamera = true;
        }

        if (isShowAnimationCamera)
        {
            // show animation
            InputController.Instance.InputEnabled = false;

            // Input stays off for 0.3 s plus the total time, matching the camera scroll length,
            // and a flower flight then raises the first-rose event.
            float durationCamera = totalTime;
            
            DOTween.Sequence()
            .AppendInterval(0.3f)
            .AppendCallback(() =>
            {
                 EventDispatcher.Instance.Raise(new ScrollMapToPositionEvent()
                 {
                     Position = endPosition.position,
                     Animated = true,
                     AnimationTime = durationCamera,
                     Ease = Ease.InOutCubic
                 });
            }
            )
            .AppendInterval(durationCamera).OnComplete(
                () =>
                {
                    InputController.Instance.InputEnabled = true;
                    if (isFlower)
                    {
                        EventDispatcher.Instance.Raise(new CreateFirstRoseBober()); 
                    }
                }
            );
        }


        UnityAction func = new UnityAction(() =>
        {
            for (int t = 0; t < burstCount; t++)
            {
                int id = t;
                float time = t * burstDelay;

                DOTween.Sequence()
                .AppendInterval(time)
                .AppendCallback(() => {
                    CurrencyType type = reward.Currency;
                    GameObject starlyOrom = EmptyImage.FastInstantiate(type, host).gameObject;
                    GameSoundManager.PlayRewardEffect(type);
                    starlyOrom.transform.localPosition = host.transform.InverseTransformPoint(startPosition.position);

                    CanvasGroup starlyOrowAnimGroup = starlyOrom.GetComponent<CanvasGroup>();

                    LayoutElement layout = starlyOrom.GetComponent<LayoutElement>();
                    layout.ignoreLayout = true;
                    starlyOrom.transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
                    starlyOrowAnimGroup.alpha = 0.0f;

                    FlyToMovingTagret cmp = starlyOrom.AddComponent<FlyToMovingTagret>();

                    cmp.SetId(id + 1);
                    cmp.LastId = burstCount;
                    cmp.StartTransform = startPosition;
                    cmp.TargetTransform = endPosition;

                    if (id == 0)
                    {
                        cmp.CallbackFirstIntersection = delegate()
                        {
                        };
                    }

                    // Only the last piece carries onComplete, on its last arrival.
                    if ((id + 1) == burstCount)
                    {
                        cmp.CallbackLastIntersection = onComplete;
                    }
                    
                    cmp.CallbackIntersection = delegate()
                    {
                        GameSoundManager.PlayRewardEffect(type);
                        DOTween.Sequence().Append(
                            starlyOrom.transform
                                .DOScale(Vector3.zero, 0.05f)
                                .SetEase(Ease.OutBack)
                        ).OnComplete(delegate()
                        {
                            starlyOrom.GetComponent<EmptyImage>().FastDestroy();
                        });
                    };

                    DOTween.Sequence()
                    .AppendInterval(0.0f)
                    .AppendCallback(() => {
                        int variation = RandomUtils.IntRange(0, 2);
                        starlyOrom.transform.DOLocalRotate(new Vector3(0, 0, variation == 1 ? 360 : -360), 1.0f, RotateMode.FastBeyond360).SetLoops(-1);
                    });

                    DOTween.Sequence().AppendInterval(0.0f).Append(starlyOrom.transform.DOScale(Vector3.one * 0.55f, 0.3f));
                    DOTween.Sequence().AppendInterval(0.0f).Append(DOTween.To(() => starlyOrowAnimGroup.alpha, x => starlyOrowAnimGroup.alpha = x, 1.0f, 0.097f));

                    // Each piece's flight time is set to the whole total time 0.15 s after it
                    // appears.
                    DOTween.Sequence().AppendInterval(0.15f).AppendCallback(delegate()
                    {
                        cmp.TotalTime = totalTime;
                    });
                });
            }
        }
        );

        func();

        EventDispatcher.Instance.Raise(new UpdateResourceAnimationEvent() { ListItems = listPrice, DelayStart = totalTime }); 

        return totalTime;
    }

    /// <summary>
    /// World-position variant used for map buildings during reward delivery. Pieces follow a curved
    /// path through a random middle point of a dots prefab placed at the start, and the total time
    /// is returned. The host is the CanvasDialog object when the first price is a coin, otherwise
    /// ContentForMap. Up to 10 pieces are made, one per unit, so 5 units over 240 units give
    /// flyTime 1 s and a return of 1 + 0.15 × 5 = 1.75 s.
    /// </summary>
    public static float StartFlyResourceToObject(Vector3 startPosition, Vector3 endPosition, List<Price> listPrice, UnityAction onComplete = null)
    {
        GameObject host = null;
        {
            foreach (var item in listPrice)
            {
                if (item.Currency == CurrencyType.Coin)
                {
                    host = GameObject.FindGameObjectWithTag("CanvasDialog");
                }
                else
                {
                    host = GameObject.FindGameObjectWithTag("ContentForMap");
                }

                Sellevo.Core.Logger.Assert(host != null, "MapController::StartFlyResourceToObject() - host is not found");
                break;
            }
        }


        Price reward = listPrice.First();
        Sellevo.Core.Logger.Assert(listPrice.Count == 1, "MapController::StartFlyResourceToObject() - listPrice != 1");

        float burstDelay = 0.15f;
        int burstCount = Mathf.Min((int)reward.Amount, 10);

        float flyTime = 4.0f;
        float result = 0.0f;
        float totalTime = 0.0f;
        
        Vector3 localStartPosition = host.transform.InverseTransformPoint(startPosition);
        Vector3 localEndPosition = host.transform.InverseTransformPoint(endPosition);

        GameObject goPoints = GameObject.Instantiate<GameObject>(ResourcesManager.Instance.Load<GameObject>("Map/DotsResourceStartPosition"));
        goPoints.transform.SetParent(host.transform, false);
        goPoints.transform.localPosition = localStartPosition;

        float dX = localEndPosition.x - localStartPosition.x;
        float dY = localEndPosition.y - localStartPosition.y;

        // Atan2(dX, dY) measures from the up axis, and the sign is then set from dX so the
        // prefab's up axis turns toward the target. For dX = 1 and dY = 1 the raw 45° becomes
        // -45°, a clockwise turn toward the upper right.
        float angle = Mathf.Atan2(dX, dY) * Mathf.Rad2Deg;
        if (dX < 0)
        {
            angle = 0 + Mathf.Abs(angle);
        }
        else
        {
            angle = 0 - Mathf.Abs(angle);
        }

        // A zero-length tween with WorldAxisAdd applies the angle on top of the prefab's current
        // rotation without animating.
        goPoints.transform.DORotate(new Vector3(0, 0, angle), 0, RotateMode.WorldAxisAdd);
        DotsResourceStartPosition goPointsScript = goPoints.GetComponent<DotsResourceStartPosition>();

        float distance = Vector3.Distance(localStartPosition, localEndPosition);
        float distanceForAnimation = 527;
        float distanceIndex = distance / distanceForAnimation;
        flyTime = (distanceForAnimation / flyTime) / 60;
        flyTime = flyTime * distanceIndex;
        if (flyTime > 2.0f)
        {
            flyTime = 2.0f;
            burstDelay = 0.05f;
        }

        totalTime = flyTime + burstDelay * (float)burstCount;

        bool isShowAnimationCamera = false;
        bool isFlower = reward.Currency == CurrencyType.Flower;

        if (reward.Currency == CurrencyType.Flower)
        {
            if (Config.UserManager.Instance.GetValue<bool>("TutorialBoberLevelOneResourceEnough", false) == false)
            {
                isShowAnimationCamera = true;
            }
        }
        else if (reward.Currency != CurrencyType.SpecialSoldier)
        {
            isShowAnimationCamera = true;
        }

        if (isShowAnimationCamera)
        {
            // show animation
            InputController.Instance.InputEnabled = false;

            float durationCamera = totalTime;

            DOTween.Sequence()
            .AppendInterval(0.3f)
            .AppendCallback(() =>
            {
                EventDispatcher.Instance.Raise(new ScrollMapToPositionEvent()
                {
                    Position = endPosition,
                    Animated = true,
                    AnimationTime = durationCamera,
                    Ease = Ease.InOutCubic
                });
            }
            )
            .AppendInterval(durationCamera).OnComplete(
                () =>
                {
                    InputController.Instance.InputEnabled = true;
                    if (isFlower)
                    {
                        EventDispatcher.Instance.Raise(new CreateFirstRoseBober());
                    }
                }
            );
        }


        // All pieces are created at once, invisible at the start point, and each one's animations
        // wait t × burstDelay so they leave one after another.
        UnityAction func = new UnityAction(() =>
        {
            for (int t = 0; t < burstCount; t++)
            {
                CurrencyType type = reward.Currency;
                EmptyImage go = EmptyImage.FastInstantiate(type, host);
                CanvasGroup canvasGroup = go.GetComponent<CanvasGroup>();

                LayoutElement layout = go.GetComponent<LayoutElement>();
                layout.ignoreLayout = true;

                go.transform.localPosition = localStartPosition;

                // Each piece picks its middle waypoint on its own, so the paths fan out.
                GameObject pointMiddle = goPointsScript.GetPointByIndex(RandomUtils.IntRange(0, 3));
                Vector3 localPointMiddle = host.transform.InverseTransformPoint(pointMiddle.transform.position);

                List<Vector3> waypoints = new List<Vector3>();
                waypoints.Add(localStartPosition);
                waypoints.Add(localPointMiddle);
                waypoints.Add(localEndPosition);


                float time = t * burstDelay;

                go.transform.localScale = new Vector3(0.4f, 0.4f, 0.4f);
                canvasGroup.alpha = 0.0f;

                DOTween.Sequence()
                .AppendInterval(time)
                .AppendCallback(
                    () => {
                        int variation = RandomUtils.IntRange(0, 2);
                        go.transform.DOLocalRotate(new Vector3(0, 0, variation == 1 ? 360 : -360), 1.0f, RotateMode.FastBeyond360).SetLoops(-1);
                    }
                );

                DOTween.Sequence()
                .AppendInterval(time)
                .Append(
                    go.transform.DOScale(Vector3.one * 0.8f, flyTime * 0.4f)
                )
                .AppendCallback(() => 
                {
                    GameSoundManager.PlayRewardEffect(type);
                });

                DOTween.Sequence()
                .AppendInterval(time)
                .Append(
                    DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 1.0f, flyTime * 0.097f)
                );


                // The path runs from start through the middle point to end with Catmull-Rom
                // smoothing over flyTime, keeping z fixed.
                DOTween.Sequence()
                .AppendInterval(time)
                .Append(
                    go.transform.DOLocalPath(waypoints.ToArray(), flyTime, PathType.CatmullRom, PathMode.Sidescroller2D, 10, Color.blue)
                        .SetOptions(false, AxisConstraint.Z, AxisConstraint.None)
                    .SetEase(Ease.InOutQuad)
                );


                // Fading begins at 70% of the flight and lasts 30%, so a piece is fully
                // transparent as it reaches the end; the shrink runs 40%, and the end of the
                // sequence plays the sound and calls FastDestroy.
                float currentTime = time + flyTime * 0.7f;

                DOTween.Sequence()
                .Insert(currentTime,
                    DOTween.To(() => canvasGroup.alpha, x => canvasGroup.alpha = x, 0.0f, flyTime * 0.3f)
                )
                .Insert(currentTime,
                    go.transform.DOScale(Vector3.one * 0.3f, flyTime * 0.4f)
                )
                .OnComplete(() =>
                    {
                        GameSoundManager.PlayRewardEffect(type);
                        go.GetComponent<EmptyImage>().FastDestroy();
                    }
                );
            }
        }
        );

        // Pieces are spawned 0.1 s after the call, and the dots prefab is removed once the total
        // time plus one second has passed after that.
        DOTween.Sequence()
        .AppendInterval(0.1f)
        .AppendCallback(() => func())
        .AppendInterval(totalTime + 1)
        .AppendCallback(() => {
                Destroy(goPoints);
            }
        );

        // onComplete fires at the total time plus one second, independent of any piece's arrival.
        if (onComplete != null)
        {
            DOTween.Sequence()
            .AppendInterval(totalTime + 1)
            .AppendCallback(() => onComplete());
        }

        result = totalTime;
        // Unlike the transform overload, the amount animation here starts after flyTime rather
        // than after the full total time.
        EventDispatcher.Instance.Raise(new UpdateResourceAnimationEvent() { ListItems = listPrice, DelayStart = flyTime });

        return result;
    }

    #endregion


    #region Map touch/drag/camera scroll

    void OnScrollMapToPositionEvent(ScrollMapToPositionEvent e)
    {
        ScrollToPositionInWorld(e.Position, e.Animated, e.AnimationTime, e.Ease);
    }

    void OnScrollMapToTransformEvent(ScrollMapToTransformEvent e)
    {
        ScrollToPositionInWorld(e.Transform.position, e.Animated, e.AnimationTime, e.Ease);
    }

    /// <summary>
    /// All map scrolling in this class goes through this call to the camera control.
    /// </summary>
    void ScrollToPositionInWorld(Vector3 target, bool animated, float animationTime, Ease? ease, TouchCameraControl.ZoomState zoom = TouchCameraControl.ZoomState.Def)
    {
        m_touchCameraControl.ScrollToPositionInWorld(target, animated, animationTime, ease, zoom);
    }

    /// <summary>
    /// Cause time ago it occurs camera not scrolled perfectly if avatar moved and scrolling triggered on LateUpdate - workaround to trigger scrolling 2 frames after settings up command
    /// </summary>
    void LateUpdate()
    {
        // The counter stops at 2, so from the third LateUpdate on, any pending scroll is applied
        // once and then cleared.
        if (m_frame < 2)
        {
            m_frame++;
            return;
        }

        if (m_pendingScrollEvent != null)
        {
            OnScrollMapToTransformEvent(m_pendingScrollEvent);
            m_pendingScrollEvent = null;
        }
    }

    #endregion

    #region Buttons

    /// <summary>
    /// The orange button wipes all stored preferences, destroys the user manager instance and loads
    /// the main scene, in that order.
    /// </summary>
    public void OnResetProgressClick()
    {
        DialogMessageBox dialog = DialogMessageBox.CreateAndShow()
            .AddTitle(Localizator.Instance.Get("resetProgress.dialog.title"))
            .SetMessage(Localizator.Instance.Get("resetProgress.dialog.message"));

        dialog.AddButton(
            new DialogButtonDef()
            {
                ButtonType = DialogButtonType.Orange,
            },
            delegate
            {
                PlayerPrefsFileSystem.Instance.DeleteAll();
                Config.UserManager.Destroy();
                ScenesManager.Instance.LoadScene(Scenes.Main);
            }
        );
    }


    public void OnBtnCheatSheetClick()
    {
        GameSoundManager.PlayButtonClickEffect();
        ScenesManager.Instance.LoadScene(Scenes.CheatSheet);
    }
    public void OnBtnSettingClick()
    {
        DialogSetting.CreateAndShow();
    }

    /// <summary>
    /// Picks the level the camera shows without animation. That is the level being returned from,
    /// else the last unlocked level, or the one before it when that level is the first blocked one.
    /// No scroll happens when the chosen level has no button.
    /// </summary>
    public void ProcessCameraScroll()
    {
        LevelData levelToFocus = null;

        if (ScenesManager.Instance.SceneParams != null)
        {
            object data;
            if (ScenesManager.Instance.SceneParams.TryGetValue(GlobalParams.ReturnToMapDef, out data))
            {
                ReturnToMapDef mapData = (ReturnToMapDef)data;

                levelToFocus = LevelsController.Instance.GetLevelById(mapData.LevelId);
            }
        }

        if (levelToFocus == null)
        {
            levelToFocus = LevelsController.Instance.GetLastUnlockedLevel();
            string firstBlockedLevelId = GetFirstBlockedLevelId();
            if (levelToFocus.Id == firstBlockedLevelId)
            {
                levelToFocus = levelToFocus.Prev;
            }
        }

        LevelButton lb = m_buttons.FirstOrDefault(item => item.Level == levelToFocus.Id);
        if (lb != null)
        {
            EventDispatcher.Instance.Raise(new ScrollMapToTransformEvent() { Transform = lb.transform, Animated = false, Tag = "ProcessCameraScroll to level: " + levelToFocus });
        }
    }

    public void OnBtnReloadSceneClick()
    {
        ScenesManager.Instance.ClearSceneParams();
        ScenesManager.Instance.ReloadCurrentScene();
    }

    /// <summary>
    /// isVisible false hides every found debug object except those flagged to be ignored and the
    /// toggle button itself, and keeps the cache; true shows them and clears the cache.
    /// </summary>
    void ToogleDbg(bool isVisible)
    {
        if (m_debugObjects == null)
        {
            m_debugObjects = FindObjectsOfType<DisableOnStartIfRelease>();
        }

        foreach (DisableOnStartIfRelease go in m_debugObjects)
        {
            if (go.IsIgnoreMapToogleDbg)
                continue;

            if (go.gameObject.name != "BtnToogleDbg")
            {
                go.gameObject.SetActive(isVisible);
            }
        }

        if (isVisible)
        {
            m_debugObjects = null;
        }
    }

    /// <summary>
    /// A null cache means the objects are visible, so the first click hides them and the next shows
    /// them again.
    /// </summary>
    public void OnBtnToogleDbgClick()
    {
        ToogleDbg(m_debugObjects != null);
    }

    /// <summary>
    /// Steps the machine directly, without the bubble, highlight and step events that NextFsmStep
    /// raises.
    /// </summary>
    public void OnForceFsmControllerStep()
    {
        FsmController.Instance.Step();
    }

    #endregion

    /// <summary>
    /// Zoom requests always animate, using the event's time and ease.
    /// </summary>
    private void OnMapZoomToTransformEvent(MapZoomToTransformEvent e)
    {
        ScrollToPositionInWorld(e.Transform.position, true, e.Time, e.Ease);
    }

    private void ToggleScrollView(bool isEnabled)
    {
        m_touchCameraControl.enabled = isEnabled;
    }

    #region Debug methods

    /// <summary>
    /// Starts the game scene on level 26, stage 1, both passed as strings.
    /// </summary>
    public void StartChestTestLevel()
    {
        Dictionary<object, object> startParams = new Dictionary<object, object>()
            {
                { GlobalParams.Level, 26.ToString() },
                { GlobalParams.Stage, 1.ToString() },
            };

        ScenesManager.Instance.LoadScene(Scenes.Game, startParams);
    }

    /// <summary>
    /// Completes the next stage of the last unlocked level without playing: it grants the rewards,
    /// marks the stage done and reloads the map with return data. The claim dialog path in
    /// OnSceneTransitionEndedEvent then runs.
    /// </summary>
    public void CompleteCurrentLevel()
    {
        string newUnlockedLevel = LevelsController.Instance.GetLastUnlockedLevelId();

        string firstBlockedLevelId = GetFirstBlockedLevelId();

        // Trying to complete locked level?
        if (LevelUtils.CompareLevelsPositions(
                     newUnlockedLevel,
                     firstBlockedLevelId,
                     LevelComparsionResult.AfterOrSame))
        {
            Sellevo.Core.Logger.LogWarning("Release blocker first!");
            return;
        }

        // Trying to complete already complete level?
        var stage = LevelsController.Instance.GetLastCompletedStageForLevel(newUnlockedLevel) + 1;

        // Stages run 1 to 3, so a level whose stage 3 is already done is left alone.
        if (stage > 3) return;

        // Give rewards for level
        var rewards = LevelsController.Instance.GetRewardForLevel(newUnlockedLevel, stage);
        foreach (var price in rewards)
        {
            CurrencyHelper.AddResource(price.Currency, (int)price.Amount, "debug");
        }

        LevelsController.Instance.SetStageCompleted(newUnlockedLevel, stage, 1024);

        ReturnToMapDef def = new ReturnToMapDef()
        {
            LevelId = newUnlockedLevel,
            Stage = stage,
            IsCompleted = true,
            Rewards = rewards
        };

        Dictionary<object, object> startParams = new Dictionary<object, object>()
        {
            { GlobalParams.ReturnToMapDef, def }
        };

        ScenesManager.Instance.LoadScene(Scenes.Map, startParams);
    }

    /// <summary>
    /// Bot mode is set to Playing before the run, and OnSceneTransitionEndedEvent checks that mode
    /// to close the claim dialog itself.
    /// </summary>
    public void OnBtnBotClick()
    {
        Automator.Bot bot = Automator.Bot.Instance;
        bot.Mode = Automator.BotMode.Playing;
        Automator.BotInput botInput = Automator.BotInput.Instance;
        Automator.Bot.CheckLevelsCrc();
        BotRunner.NormalPlayer();
        Automator.Bot.Instance.Run();
    }
    #endregion

    /// <summary>
    /// Announces the reward data to listeners, taken from customDef or else from the scene
    /// parameters. It then reports each coin or stone amount that will go to a UI counter rather
    /// than a building. Nothing is raised when neither source has data or the rewards are empty.
    /// </summary>
    public void CorrectUiTargetSendEvent(ReturnToMapDef? customDef)
    {
        object obj = null;

        if (customDef != null)
        {
            obj = customDef.Value;
        }
        else if (ScenesManager.Instance.SceneParams != null && ScenesManager.Instance.SceneParams.TryGetValue(GlobalParams.ReturnToMapDef, out obj))
        {
        }

        if (obj != null)
        {
            ReturnToMapDef data = (ReturnToMapDef)obj;

            if ((data.Rewards != null) && (data.Rewards.Count > 0))
            {
                EventDispatcher.Instance.Raise(new UpdateAccordanceWithMapDefEvent() { MapDef = data });

                List<IResourceEndPosition> listInterface = GetIResourceTargetObjects();
                List<CurrencyType> extraField = new List<CurrencyType>();

                bool isCoinOrUiExist = AddToListMissingItems(data.Rewards, ref listInterface, ref extraField);

                foreach(var item in extraField)
                {
                    Price reward = data.Rewards.FirstOrDefault(t => t.Currency == item);
                    if (reward.Currency != CurrencyType.Unknown)
                    {
                        EventDispatcher.Instance.Raise(new UpdateAccordanceWithMapDefForUiEvent() { ItemType = item, RewardValue = (int)reward.Amount });
                    }
                }
            }
        }
    }

    /// <summary>
    /// Repairs are skipped when the next step would already cause a transition; otherwise states
    /// are reloaded only if FixAll reports a change.
    /// </summary>
    public void FixFsmIntegrity()
    {
        if (FsmController.Instance.IsNextStepCauseTransition())
            return;

        if (FsmIntegrityHelper.FixAll())
        {
            FsmController.Instance.LoadStates();
        }
    }
}
