/*
 * Level-completed dialog: CreateAndShow builds it and stores the rewards, and Start runs Init to
 * set the reward panel and the level texts. On show it reports the show finished at once, slides
 * the character in at 0.3 s, turns on fireworks, credits each reward and records a pending-reward
 * marker. At 1.5 s IsForceClose is set, which unlocks CloseDialog and schedules OnCloseDialog 4 s
 * later. ItemCoinReward is assigned from outside and is the target of the label pulse, the sparkle
 * and the count-up animations.
 */
using System.Collections.Generic;
using DG.Tweening;
using Sellevo.Core;
using UnityEngine;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;

public class LevelCompleted : DialogGeneric2
{
    [HideInInspector] public bool IsStageCompletedBuf;   // Стадия уровня завершена(Будет передана владельцу диалога)
    [Header("Properties Level Completed"), SerializeField] private CanvasGroup m_canvasGroup;
    public ImageLoader ImageLoader;
    [SerializeField] private GameObject m_rewardItemPrefab;
    [SerializeField] private GameObject m_rewardsPanel;
    [SerializeField] private Text m_levelText1;
    [SerializeField] private Text m_levelText2;
    [SerializeField] public GameObject Fireworks;

    private bool m_isForceClose;
    private bool m_isClosed;

    /// <summary>
    /// Assigned by other code; BulbAnimationButton and StartCoinSparkle use it without a null
    /// check, and UpdateCounter needs its child Text to hold a plain integer.
    /// </summary>
    [HideInInspector] public GameObject ItemCoinReward;
    public GameObject[] PositionsForFlyingCoins;

    [SerializeField] public GameObject m_coinSparkle;
    private GameObject m_imageCoin;

    [SerializeField] public GameObject m_panelResourceAll;
    [SerializeField] public GameObject m_panelResourceCoin;


    /// <summary>
    /// Per-instance tween id that tags only the outer pulse loop, so DOTween.Kill on it stops that
    /// loop alone.
    /// </summary>
    object ANIMATION_ID_BULB = UniqueAnimationId.Get();
    bool m_isStartBulb;

    // Событие закрыть диалог
    public bool IsForceClose
    {
        get { return m_isForceClose; }
        // Each true assignment schedules one more delayed OnCloseDialog call; the flag is stored
        // after scheduling, and the scheduled call comes 4 s later, when it already reads true.
        set
        {
            if (value)
                ForceCloseDialogDelay();
            m_isForceClose = value;
        }
    }

    // Награды полученные после прохождения уровня
    public List<Price> Rewards { get; set; }

    // Точка входа при создании из сцены
    public void Start()
    {
        Init();
    }

    /// <summary>
    /// With false, kills the pulse loop and scales the label back to 1 over 0.6 s after a 0.1 s
    /// wait; with true, starts the loop unless one is already running.
    /// </summary>
    public void BulbAnimationButton(bool start)
    {
        if(start == false)
        {
            DOTween.Kill(ANIMATION_ID_BULB);
            var txt = ItemCoinReward.GetComponentInChildren<Text>();
            DOTween.Sequence().AppendInterval(0.1f).Append(txt.transform.DOScale(1, 0.6f));
            m_isStartBulb = false;
            return;
        }

        if (m_isStartBulb)
            return;

        m_isStartBulb = true;

        if (start == true)
        {
            var itemUI = ItemCoinReward.GetComponentInChildren<Text>();

            float delayFirst = 0.2f, delaySecond = 0.1f;

            // One iteration shrinks the label to 0.95 in 0.1 s, then grows it to 1.25 in 0.2 s,
            // while the outer loop waits the same 0.3 s; the inner tweens carry no id, so Kill
            // ends the loop but a pulse already running finishes.
            DOTween.Sequence().SetId(ANIMATION_ID_BULB).AppendCallback(()=> { 

                DOTween.Sequence().Append(itemUI.transform.DOScale(0.95f, delaySecond)).AppendCallback(()=> { 

                    itemUI.transform.DOScale(1.25f, delayFirst).SetEase(Ease.InOutCubic);

                });
               
            }).AppendInterval(delayFirst+delaySecond).SetLoops(9999999);


        }


    }


    public void StartCoinSparkle()
    {
        // Caches the GameObject of the first child Image of ItemCoinReward on the first call; each
        // call then adds one more sparkle instance centered on it.
        if (m_imageCoin == null)
            m_imageCoin = ItemCoinReward.GetComponentInChildren<Image>().gameObject;

        var v= GameObject.Instantiate(m_coinSparkle);
        v.transform.SetParent(m_imageCoin.transform);
        v.transform.localPosition = Vector3.zero;
    }
    

    /// <summary>
    /// Returns the entry at the index the caller gives; an index outside PositionsForFlyingCoins
    /// throws IndexOutOfRangeException.
    /// </summary>
    public GameObject GetRandomHostForCoinsFlyingPosition(int index)
    {
        return PositionsForFlyingCoins[index];
    }

    /// <summary>
    /// Point when starting creation of dialog
    /// </summary>
    protected override void StartShowСertainAnimation()
    {
        // The show phase is reported finished before the timed steps run; the 1.5 s wait plus the
        // 4 s delay it sets up make the dialog close itself about 5.5 s after showing.
        CompleteStartShowAnimationCallback();
        DOTween.Sequence().AppendInterval(0.3f).AppendCallback(() => {

            ShowBober();

        });
        DOTween.Sequence().AppendInterval(1.5f).AppendCallback(() => {
            IsForceClose = true;
        });
        Fireworks.SetActive(true);
        // Начисляем призы
        CollectReward(Rewards);
    }

    // Форсируем закрытие диалога поздней
    public void ForceCloseDialogDelay()
    {
        DOTween.Sequence().AppendInterval(4.0f).AppendCallback(OnCloseDialog);
    }

    /// <summary>
    /// Point when starting hiding dialog
    /// </summary>
    protected override void StartHideСertainAnimation()
    {
        CompleteEndHideAnimationCallback();
    }

    /// <summary>
    /// Calculation of start position
    /// </summary>
    protected override void UpdateStartPosition()
    {
    }

    // Получения призов
    private void CollectReward(List<Price> rewards)
    {
        // Null rewards skip crediting, but the pending marker is still written as level id, "@",
        // stage: level "A" at stage 2 gives "A@2".
        if (rewards != null)
        {
            foreach (var price in rewards)
            {
                Logger.Log("LevelCompletedBober::CollectReward (" + price.Currency + " = " + price.Amount + ")");
                CurrencyHelper.AddResource(price.Currency, (int)price.Amount, "dlg_lvl_completed");
            }
        }

        // Credited, but shown to the player by the map's claim (which clears it), after a restart too.
        Config.UserManager.Instance.SetValue(UMFields.PENDING_REWARD, GameManager.Instance.CurrentLevelId + "@" + GameManager.Instance.CurrentStage);
    }

    // Статический метод создания диалога
    public static LevelCompleted CreateAndShow(List<Price> rewards)
    {
        // Rewards are set after the prefab is created but before Unity calls Start, so Init
        // already sees them when it sets the reward panel's visibility.
        var dialog = CreateCanvasAndCreateDialog("Dialogs/DialogLevelCompleted/LevelCompleted");
        var component = dialog.GetComponentInChildren<LevelCompleted>();

        // Награда за прохождения стадии
        component.Rewards = rewards;

        return component;
    }

    // Предзагрузка префаба неактивными
    public static void PreloadLevelCompleted()
    {
        var prefab = ResourcesManager.Instance.Load<GameObject>("Dialogs/DialogLevelCompleted/LevelCompleted");

        var ob = GameObject.Instantiate(prefab);

        GameObject.Destroy(ob);
    }

    /// <summary>
    /// Close dialog
    /// </summary>
    public override void CloseDialog()
    {
        // Repeat calls return at once, and so do calls made before IsForceClose turns true 1.5 s
        // into the show.
        if (m_isClosed)
            return;

        if (IsForceClose == false)
            return;

        m_isClosed = true;
        
        DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, 0.0f, 1.0f);

        // Close	
        base.CloseDialog();
    }

    // Инициализируем диалог
    public void Init()
    {
        // Инициализируем контент

        // 1: Награды
        m_rewardsPanel.SetActive(Rewards != null && Rewards.Count > 0);

        // Текст стадия уровня пройдена
        string levelName = GameManager.Instance.CurrentLevel.Id;
        int stageNumber = GameManager.Instance.CurrentStage;
        m_levelText1.text = Localizator.Instance.Get(LevelsController.Instance.GetLevelById(levelName).IsMain ? "win.scene.shield.text.main" : "win.scene.shield.text.side");
        m_levelText2.text = LevelUtils.GetUserFriendlyLevelName(levelName, stageNumber);
    }

    /// <summary>
    /// Animates the coin label from its shown number to that number plus additionalValue through
    /// steps that reschedule themselves; no change, or a negative target, leaves the label
    /// untouched.
    /// </summary>
    public void UpdateCounter(CurrencyType type, int additionalValue)
    {
        Logger.Assert(type == CurrencyType.Coin, "LevelCompleted::UpdateCounter() - type != CurrencyType.Coin");
        Logger.Assert(ItemCoinReward != null, "LevelCompleted::Init() - ItemCoinReward == null");
        
        if (ItemCoinReward != null)
        {
            var label = ItemCoinReward.GetComponentInChildren<Text>();

            // int.Parse throws FormatException if the label holds anything other than a plain
            // integer.
            int currentValue = int.Parse(label.text);
            int newValue = currentValue + additionalValue;

            if (currentValue == newValue) return;
            if (newValue < 0) return;

            // Counting 50 up by 150: a 50, odin 25, time 0.0225, step ceil(1.5) = 2, paus
            // 0.0225*2/200 = 0.000225 s, then step doubles to 4; counting from 0, a is 1 instead.
            int a = currentValue == 0 ? 1 : currentValue;
            float odin = a * 100f / newValue ;
            float time =  odin * 0.0009f;
            float step = (int)System.Math.Ceiling((newValue-currentValue)/100f);
            float paus = time * step / (newValue);
            step*= 2;
            // Declared null first so that the lambda can refer to itself by name and reschedule
            // itself.
            UnityEngine.Events.UnityAction callbUpdate = null;
            if (currentValue!= newValue)
            {
                int value = 0;
                bool plus = newValue > currentValue;
                callbUpdate = () => {

                    // Counting down reaches this at once, since the start already exceeds the
                    // target, so the label jumps straight to the new value; counting from 50 up to
                    // 200 by 4 shows 198, then 202, then this sets 200.
                    if(currentValue >= newValue)
                    {
                        label.text = newValue.ToString();
                        return;
                    }

                    if (currentValue < 0)
                        return;
                    
                    if (plus)
                    {
                        currentValue += (int)System.Math.Ceiling(step);
                    }
                    else
                    {
                        currentValue -= (int)System.Math.Ceiling(step);
                    }
                    
                    value = currentValue;

                    label.text = value.ToString();

                    DOTween.Sequence().AppendInterval(paus).AppendCallback(() => {
                        if(callbUpdate != null)
                            callbUpdate();
                    });

                };
                callbUpdate();
            }
        }
    }

    public void ShowBober()
    {
        m_robinObject.SetActive(true);

        // Target X is half the x of the camera size minus 130; with an x of 1080 the character
        // ends at local X 410, overshooting first because of OutBack.
        float cameraSize = CameraUtils.CameraSizeInPoints().x;

        // The "Start" trigger fires when the 0.1 s wait and the 0.6 s slide have ended, 0.7 s
        // after the call.
        DOTween.Sequence()
                        .AppendInterval(0.1f)
                        .Append(m_robinObject.GetComponent<RectTransform>().DOLocalMoveX(cameraSize / 2 - 130, 0.6f).SetEase(Ease.OutBack))
                        .OnComplete(() => { m_robinAnimator.SetTrigger("Start"); });
    }

    public void HideBober()
    {

    }
    [SerializeField] public GameObject m_robinObject;
    [SerializeField] public Animator m_robinAnimator;
}
