/*
 * Works out a level's medal from saved progress, shows it as a sprite texture, and opens the level
 * dialog on the stage to play when tapped. Awake links the sibling ButtonLevelStart back to this
 * component and subscribes six map event handlers; OnDestroy removes those same six and kills the
 * bulb tween, so any handler added to one must be added to the other. Events reach every button,
 * and each handler first compares the event's level id with its own. The pulsing bulb and the
 * award bubbles are separate pieces of state, each driven by its own events.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A level's button on the map ("Level (N)/LevelButton"). It shows the level's medal (locked, not
/// started, bronze/silver/gold by completed stages), opens DialogLoadLevel for the stage to play
/// when tapped, pulses its bulb while the level is to be played next, shows reward bubbles over
/// its stages, and marks where the player's avatar stands (PlayerPointIn/Out).
/// </summary>
[RequireComponent(typeof(ButtonLevelStart))]
[RequireComponent(typeof(SpriteRenderer))]
public class LevelButton : MonoBehaviour
{
    private const string TEXTURE_PREFIX = "Map/mapBTN_";
    private const string TEXTURE_PRESSED_SUFFIX = "_pressed";
    private const float BULB_SCALE = 1.15f;
    private const float BULB_TIME = 0.4f;

    [SerializeField] private string m_level;
    [SerializeField] private Transform m_playerPointIn;
    [SerializeField] private Transform m_playerPointOut;
    [SerializeField] private Text m_text;
    [SerializeField] private GameObject m_bulb;
    [SerializeField] private GameObject m_awardBubble;
    [SerializeField] private ImageLoader m_awardIcon;

    private ButtonLevelStart m_button;
    private MapLevelState m_levelState = MapLevelState.Locked;
    private bool m_isBulbOn;
    /// <summary>
    /// The id belongs to this instance, so DOTween.Kill with it stops only this button's pulse and
    /// never another button's.
    /// </summary>
    private readonly object BULB_ANIMATION_ID = UniqueAnimationId.Get();
    private readonly Dictionary<int, string> m_awardIcons = new Dictionary<int, string>();

    public string Level
    {
        get { return m_level; }
    }

    public MapLevelState LevelState
    {
        get { return m_levelState; }
        set { m_levelState = value; }
    }

    public Transform PlayerPointIn
    {
        get { return m_playerPointIn; }
    }

    public Transform PlayerPointOut
    {
        get { return m_playerPointOut; }
    }

    public bool IsBulbOn
    {
        get { return m_isBulbOn; }
    }

    /// <summary>
    /// Stage → icon of the reward bubbles currently shown over this level.
    /// </summary>
    public Dictionary<int, string> AwardIcons
    {
        get { return m_awardIcons; }
    }

    public Text GetText()
    {
        return m_text;
    }

    private void Awake()
    {
        m_button = GetComponent<ButtonLevelStart>();
        // This back reference lets ButtonLevelStart reach this component. When the inspector
        // leaves m_spriteButton empty, it falls back to this object's own SpriteRenderer, which
        // RequireComponent guarantees.
        m_button.m_levelButton = this;
        if (m_button.m_spriteButton == null)
        {
            m_button.m_spriteButton = GetComponent<SpriteRenderer>();
        }
        m_button.onClick.AddListener(OnClick);

        if (m_bulb != null)
        {
            m_bulb.SetActive(false);
        }
        if (m_awardBubble != null)
        {
            m_awardBubble.SetActive(false);
        }

        EventDispatcher.Instance.AddListener<BulbLevelButtonEvent>(OnBulbLevelButtonEvent);
        EventDispatcher.Instance.AddListener<ToggleLevelAwardBubbleEvent>(OnToggleLevelAwardBubbleEvent);
        EventDispatcher.Instance.AddListener<UnlockLevelButtonEvent>(OnUnlockLevelButtonEvent);
        EventDispatcher.Instance.AddListener<EnableLevelButtonEvent>(OnEnableLevelButtonEvent);
        EventDispatcher.Instance.AddListener<MapLevelUnlockEvent>(OnMapLevelUnlockEvent);
        EventDispatcher.Instance.AddListener<SyncBulbAnimationEvent>(OnSyncBulbAnimationEvent);
    }

    private void Start()
    {
        if (m_text != null)
        {
            m_text.text = m_level;
        }

        // If LevelsController is not yet initialized, RefreshState returns at once, and the button
        // keeps its Locked default until an unlock event refreshes it.
        RefreshState(false);
    }

    private void OnDestroy()
    {
        DOTween.Kill(BULB_ANIMATION_ID);
        EventDispatcher.Instance.RemoveListener<BulbLevelButtonEvent>(OnBulbLevelButtonEvent);
        EventDispatcher.Instance.RemoveListener<ToggleLevelAwardBubbleEvent>(OnToggleLevelAwardBubbleEvent);
        EventDispatcher.Instance.RemoveListener<UnlockLevelButtonEvent>(OnUnlockLevelButtonEvent);
        EventDispatcher.Instance.RemoveListener<EnableLevelButtonEvent>(OnEnableLevelButtonEvent);
        EventDispatcher.Instance.RemoveListener<MapLevelUnlockEvent>(OnMapLevelUnlockEvent);
        EventDispatcher.Instance.RemoveListener<SyncBulbAnimationEvent>(OnSyncBulbAnimationEvent);
    }

    /// <summary>
    /// The button's click: opens the level dialog.
    /// </summary>
    public void OnClick()
    {
        // A locked level ignores the tap even when the button is interactable. Taps made while
        // input is off are also dropped.
        if (m_levelState == MapLevelState.Locked || !InputController.Instance.InputEnabled)
        {
            return;
        }

        GameSoundManager.PlayButtonClickEffect();
        CreateAndShowDialog();
    }

    /// <summary>
    /// Opens DialogLoadLevel on the stage to play: the one after the last completed stage.
    /// </summary>
    public void CreateAndShowDialog()
    {
        int stage = LevelsController.Instance.GetStageToPlay(m_level);
        Sellevo.Core.Logger.LogFormat("LevelButton: open level {0} stage {1}", m_level, stage);
        DialogLoadLevel.CreateAndShow().SetLevel(m_level, stage);
    }

    /// <summary>
    /// Medal from progress: Locked, NotStarted, then Bronze/Silver by completed stages and Gold
    /// once every stage is completed.
    /// </summary>
    public static MapLevelState GetStateFromProgress(string level)
    {
        LevelsControllerEngine levels = LevelsController.Instance;
        LevelData data = levels.GetLevelById(level);
        // An unknown level and a level that is not unlocked both show as Locked.
        if (data == null || !data.IsUnlocked)
        {
            return MapLevelState.Locked;
        }

        int completed = levels.GetLastCompletedStageForLevel(level);
        if (completed == 0)
        {
            return MapLevelState.NotStarted;
        }

        if (completed >= data.StagesCount)
        {
            return MapLevelState.Gold;
        }

        // The Gold check comes before this line. With 3 stages: 0 completed gives NotStarted, 1
        // gives Bronze, 2 gives Silver, 3 gives Gold. With 2 stages, Silver never appears, and
        // with 1 stage, a single completion is Gold.
        return completed == 1 ? MapLevelState.Bronze : MapLevelState.Silver;
    }

    public void RefreshState(bool animated)
    {
        if (!LevelsController.Instance.IsInitialize())
        {
            return;
        }

        m_levelState = GetStateFromProgress(m_level);
        UpdateImage(m_levelState, false, animated);
        // Locked buttons stop taking clicks here. OnEnableLevelButtonEvent keeps the same rule.
        m_button.interactable = m_levelState != MapLevelState.Locked;
    }

    public void UpdateImage(MapLevelState state, bool pressed, bool animated)
    {
        // The texture name comes from the state's lower-cased name, e.g. Silver pressed gives
        // "Map/mapBTN_silver_pressed".
        string texture = TEXTURE_PREFIX + state.ToString().ToLowerInvariant() + (pressed ? TEXTURE_PRESSED_SUFFIX : string.Empty);
        m_button.UpdateImageTexture(texture);

        if (animated)
        {
            // Running tweens are killed and the scale is reset first. Without this, a punch
            // started mid-punch would scale from an already enlarged size.
            transform.DOKill();
            transform.localScale = Vector3.one;
            transform.DOPunchScale(Vector3.one * 0.2f, 0.4f);
        }
    }

    /// <summary>
    /// Starts the endless bulb pulse that marks the level to play next.
    /// </summary>
    public void StartRepeatAnimtionBulb2()
    {
        m_isBulbOn = true;
        if (m_bulb != null)
        {
            m_bulb.SetActive(true);
        }

        // A button with no bulb object pulses its own transform instead.
        Transform target = m_bulb != null ? m_bulb.transform : transform;
        // Killing the previous sequence keeps restarts from stacking. Resetting the scale makes
        // every cycle run 1 → 1.15 → 1, taking 0.4 s each way.
        DOTween.Kill(BULB_ANIMATION_ID);
        target.localScale = Vector3.one;
        // With int.MaxValue loops the sequence never ends in practice, so only StopBulb or
        // OnDestroy stops it.
        DOTween.Sequence()
            .SetId(BULB_ANIMATION_ID)
            .Append(target.DOScale(Vector3.one * BULB_SCALE, BULB_TIME))
            .Append(target.DOScale(Vector3.one, BULB_TIME))
            .SetLoops(int.MaxValue);
    }

    public void StopBulb()
    {
        m_isBulbOn = false;
        DOTween.Kill(BULB_ANIMATION_ID);
        if (m_bulb != null)
        {
            m_bulb.transform.localScale = Vector3.one;
            m_bulb.SetActive(false);
        }
        else
        {
            // A button without a bulb pulsed itself, so its own scale is restored.
            transform.localScale = Vector3.one;
        }
    }

    private void OnBulbLevelButtonEvent(BulbLevelButtonEvent e)
    {
        if (e.Level != m_level)
        {
            return;
        }

        // Cancelling stops the pulse and never scrolls the map.
        if (e.CancelBulb)
        {
            StopBulb();
            return;
        }

        StartRepeatAnimtionBulb2();
        // The map scrolls to this button only when the event asks for it. AnimatedScroll decides
        // whether the 0.3 s scroll is animated.
        if (e.ScrollMapToLevel)
        {
            EventDispatcher.Instance.Raise(new ScrollMapToTransformEvent
            {
                Transform = transform,
                Animated = e.AnimatedScroll,
                AnimationTime = 0.3f,
                Tag = "BulbLevelButtonEvent: " + m_level
            });
        }
    }

    private void OnToggleLevelAwardBubbleEvent(ToggleLevelAwardBubbleEvent e)
    {
        if (e.Level != m_level)
        {
            return;
        }

        if (e.IsEnabled)
        {
            string icon = e.CustomIcon;
            // A custom icon wins. Otherwise the first award's currency texture is used. With
            // neither, a null or empty icon is still stored and still counts as a shown bubble.
            if (string.IsNullOrEmpty(icon) && e.Award != null && e.Award.Count > 0)
            {
                icon = CurrencyHelper.GetCurrencyTextureByType(e.Award[0].Currency, WantFromResourceTexture.Bonus);
            }
            // Icons are keyed by stage, so enabling the same stage again replaces its icon, and
            // disabling removes only that stage.
            m_awardIcons[e.Stage] = icon;
        }
        else
        {
            m_awardIcons.Remove(e.Stage);
        }

        if (m_awardBubble != null)
        {
            // The single bubble stays visible while any stage still has an entry.
            m_awardBubble.SetActive(m_awardIcons.Count > 0);
        }

        if (m_awardIcon != null && m_awardIcons.Count > 0)
        {
            // The bubble shows the lowest stage's icon. For example, with entries for stages 3 and
            // 2, it shows stage 2's icon.
            int firstStage = int.MaxValue;
            foreach (int stage in m_awardIcons.Keys)
            {
                firstStage = Mathf.Min(firstStage, stage);
            }
            m_awardIcon.TexturePath = m_awardIcons[firstStage];
        }
    }

    private void OnUnlockLevelButtonEvent(UnlockLevelButtonEvent e)
    {
        if (e.LevelId != m_level)
        {
            return;
        }

        // Only OnDestroy removes this listener, so a deactivated button still receives the event
        // and is re-activated here before its medal refreshes with a punch.
        gameObject.SetActive(true);
        RefreshState(true);
        StartRepeatAnimtionBulb2();
    }

    private void OnEnableLevelButtonEvent(EnableLevelButtonEvent e)
    {
        // Enabling never makes a locked level interactable; disabling affects every level.
        m_button.interactable = e.isEnabled && m_levelState != MapLevelState.Locked;
    }

    private void OnMapLevelUnlockEvent(MapLevelUnlockEvent e)
    {
        if (e.Level == m_level)
        {
            RefreshState(true);
        }
    }

    /// <summary>
    /// Restarts a running bulb so that all bulbs on the map pulse together.
    /// </summary>
    private void OnSyncBulbAnimationEvent(SyncBulbAnimationEvent e)
    {
        // Hidden buttons and buttons with no bulb running are skipped. Restarting the rest in the
        // same frame puts their pulses back in phase.
        if (m_isBulbOn && gameObject.activeInHierarchy)
        {
            StartRepeatAnimtionBulb2();
        }
    }
}
