/*
 * Shows a map dialog with a price list and one action button, and handles payment, closing and
 * result callbacks for five modes. Init fills the price panel, title and button from a
 * DialogRebuildDef and plays an opening animation. OnClick tries the payment. Depending on the
 * result it closes, switches to Shop mode and re-runs Init, or opens a low-coins message. OnClose
 * and OnTouchBegan both lead to a close that animates out and destroys the parent object; after a
 * short delay it raises events and fires the Ok or Cancel callbacks. The def is shared state:
 * OnClick changes its Mode and Init rewrites its Text.
 */
using System;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Logger = Sellevo.Core.Logger;
using UserManager = Config.UserManager;

public class DialogRebuild : CommonBehaviour
{
    /// <summary>
    /// Overwritten in Start by the prefab loaded from resources; Init instantiates one copy of it
    /// for each price shown.
    /// </summary>
    [SerializeField] private GameObject m_dialogRebuildPricePrefab;
    [SerializeField] private Button m_button;
    [SerializeField] private GameObject m_coinOnButton;
    [SerializeField] private GameObject m_back;
    [SerializeField] private GameObject m_pricesPanel;
    [SerializeField] private Text m_title;
    [SerializeField] private CanvasGroup m_canvasGroup;

    private DialogRebuildDef m_def;
    private CancelEvent m_onCancel;
    private UnityAction<MapDialogDef> m_onOkUnityAction;

    /// <summary>
    /// Created up front, so it stays non-null unless a caller assigns null through OnOk.
    /// </summary>
    private OkEvent m_onOk = new OkEvent();
    private readonly object ANIMATION_ID = UniqueAnimationId.Get();
    private const float ANIMATION_DT = 0.15f;
    /// <summary>
    /// Set while a button pulse is running so BulbAnimationButton ignores repeated requests; a 1.1
    /// s timer clears it.
    /// </summary>
    private bool m_isStartAnimationBublb = false;
    /// <summary>
    /// Set by the first accepted close, so any later OnClose call returns at once.
    /// </summary>
    private bool m_isClosing = false;
    /// <summary>
    /// Tween id of the pulse sequence, used to kill a pulse that is still running before a new one
    /// starts.
    /// </summary>
    private object m_sequenceBulb = UniqueAnimationId.Get();

    public CancelEvent OnCancel
    {
        get { return m_onCancel; }
        set { m_onCancel = value; }
    }

    public OkEvent OnOk
    {
        get { return m_onOk; }
        set { m_onOk = value; }
    }

    public UnityAction<MapDialogDef> OnOkUnityAction
    {
        get { return m_onOkUnityAction; }
        set { m_onOkUnityAction = value; }
    }

    private void Start()
    {
        m_dialogRebuildPricePrefab = ResourcesManager.Instance.Load<GameObject>("Map/UI/DialogRebuildPrice");
    }

    private void OnDestroy()
    {
      
    }

    private void Update()
    {
    }

    /// <summary>
    /// Can run again on a live dialog, because OnClick switches Mode to Shop and calls Init again;
    /// that is why it clears the old price children first and re-enables the button at the end.
    /// </summary>
    public void Init(DialogRebuildDef def)
    {
        GameSoundManager.PlayPoupsEffect();
        
        Logger.Log("DialogRebuild: init with mode: " + def.Mode);
        m_def = def;
        // Turns literal backslash-n pairs from the data into real line breaks. The def itself is
        // rewritten, so a second Init finds no pairs left to convert.
        if (m_def.Text != null)
            m_def.Text = m_def.Text.Replace(@"\n", "\n");

        // Walks the children from last to first. Pooled EmptyImage icons are handed back to their
        // pool before the Destroy call, so the pool can reuse them.
        for (int i = m_pricesPanel.transform.childCount - 1; i >= 0; i--)
        {
            m_pricesPanel.GetComponentsInChildren<EmptyImage>().ToList().ForEach(e => e.FastDestroy());
            UnityEngine.Object.Destroy(m_pricesPanel.transform.GetChild(i).gameObject);
        }
        
        foreach (Price price in m_def.Prieces)
        {
            // Rebuild, Create and Claim show every price. Create uses slash mode, which displays
            // owned/required.
            if (m_def.Mode == DialogRebuildMode.Rebuild || m_def.Mode == DialogRebuildMode.Create || m_def.Mode == DialogRebuildMode.Claim)
            {
                GameObject priceGO = GameObject.Instantiate(m_dialogRebuildPricePrefab);
                priceGO.transform.SetParent(m_pricesPanel.transform, false);
                bool slashMode = m_def.Mode == DialogRebuildMode.Create;
                DialogRebuildPrice priceBuild = priceGO.GetComponent<DialogRebuildPrice>();
                priceBuild.Init(price, slashMode);
                int requireAmount;
                // Only Rebuild marks unaffordable prices: Create is excluded through slashMode,
                // and Claim is excluded explicitly.
                if (!slashMode && !CurrencyHelper.IsEnoughtForPayment(price.Currency, (int) price.Amount, out requireAmount) && m_def.Mode != DialogRebuildMode.Claim)
                {
                    // Recolours the text and pulses the item: it scales to 1.1 over 0.6 s, then
                    // back to 1.0 over 0.5 s, looped 4 times, for about 4.4 s in all.
                    priceBuild.SetColor(new Color(237 / 255f, 28 / 255f, 36 / 255f));
                    Sequence mySequence = DOTween.Sequence();
                    mySequence.Append(priceBuild.transform.DOScale(1.1f, 0.6f))
                        .Append(priceBuild.transform.DOScale(1.0f, 0.5f)).SetLoops(4);
                }
            }
            else if (m_def.Mode == DialogRebuildMode.Shop)
            {
                int requireAmount;
                // Shop mode lists only the prices the player can't cover, and each one shows the
                // missing requireAmount rather than the full price.
                if (!CurrencyHelper.IsEnoughtForPayment(price.Currency, (int) price.Amount, out requireAmount))
                {
                    GameObject priceGO = GameObject.Instantiate(m_dialogRebuildPricePrefab);
                    priceGO.transform.SetParent(m_pricesPanel.transform, false);
                    DialogRebuildPrice priceBuild = priceGO.GetComponent<DialogRebuildPrice>();
                    priceBuild.Init(new Price
                    {
                        Amount = requireAmount,
                        Currency = price.Currency
                    });
                }
            }
            else if (def.Mode == DialogRebuildMode.Hello)
            {
                // Hello removes the whole price panel, once for each entry of Prieces; with an
                // empty list nothing is removed.
                m_pricesPanel.GetComponentsInChildren<EmptyImage>().ToList().ForEach(e => e.FastDestroy());
                UnityEngine.Object.Destroy(m_pricesPanel);
            }
        }

        // For Create with costs, an arrow icon and the produced resource's icon are added once
        // after them.
        if (m_def.Mode == DialogRebuildMode.Create && m_def.Prieces.Count > 0)
        {
            Price result = m_def.ProducedResource;
            // DOKill stops any tweens left on the transforms of the pooled icons.
            EmptyImage.FastInstantiate("Dialog/iconDialogArrow", m_pricesPanel).transform.DOKill();
            EmptyImage.FastInstantiate(result.Currency, m_pricesPanel).transform.DOKill();
        }

        switch (m_def.Mode)
        {
            case DialogRebuildMode.Rebuild:
                m_title.text = m_def.Text;
                // Falls back to "REBUILD" only when BtnText is exactly the empty string.
                m_button.GetComponentInChildren<Text>().text = m_def.BtnText != string.Empty ? m_def.BtnText : "REBUILD";
                break;
            case DialogRebuildMode.Shop:
                int requireAmount;
                // The button label becomes the requireAmount that TryPay reports for the whole
                // price list, shown next to the coin icon.
                CurrencyHelper.TryPay(m_def.Prieces, true, true, out requireAmount, "dlg_rebuild");
                m_button.GetComponentInChildren<Text>().text = requireAmount.ToString();
                m_coinOnButton.SetActive(true);
                m_title.text = Localizator.Instance.Get("dialog.rebuild.shop.text");
                break;
            case DialogRebuildMode.Create:
                m_title.text = m_def.Text;
                m_button.GetComponentInChildren<Text>().text = m_def.BtnText;
                break;
            case DialogRebuildMode.Hello:
                m_title.text = string.IsNullOrEmpty(m_def.Text) ? "Hi there!" : m_def.Text;
                if (string.IsNullOrEmpty(m_def.BtnText))
                {
                    // With no button text the button is destroyed. OnTouchBegan then uses the coin
                    // object's rect instead, or closes on any touch.
                    UnityEngine.Object.Destroy(m_button.gameObject);
                }
                else
                {
                    m_button.GetComponentInChildren<Text>().text = m_def.BtnText;
                }
                break;
            case DialogRebuildMode.Claim:
                m_title.text = m_def.Text;
                m_button.GetComponentInChildren<Text>().text = m_def.BtnText;
                break;
            default:
                // Any other mode stops Init here, before the opening animation.
                throw new ArgumentOutOfRangeException();
        }

        gameObject.Localize();
        
        // Opening animation: the dialog grows from half height to full size in 0.25 s with an
        // OutBack overshoot, while its alpha fades from 0 to 1.
        gameObject.transform.localScale = new Vector3(1f, 0.5f, 1f);
        gameObject.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack);
        
        m_canvasGroup.alpha = 0f;
        DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, 1f, Dialog.InterpolationSpeed);

        // OnClick disables the button, so this re-enables it; it matters when OnClick re-runs Init
        // for Shop mode.
        m_button.interactable = true;
    }

    /// <summary>
    /// Pulses the button when a cancel is refused: it shrinks to 0.95 in 0.1 s, then grows
    /// elastically to 1.1 over 1.1 s.
    /// </summary>
    private void BulbAnimationButton()
    {
        if(m_isStartAnimationBublb)
        {
            return;
        }

        // Kills any earlier pulse so two sequences don't fight over the button's scale.
        DOTween.Kill(m_sequenceBulb);        

        float timeUp = 0.1f;
        float delaySecond = 1.1f;
        Int32 counter = 1;

        Sequence s = DOTween.Sequence().SetId(m_sequenceBulb)
                            .Append(m_button.transform.DOScale(0.95f, timeUp))
                            .AppendCallback(() => m_button.transform.DOScale(1.1f, delaySecond).SetEase(Ease.OutElastic));

        // A separate timer of delaySecond × counter = 1.1 s clears the guard flag, which allows
        // the next pulse.
        DOTween.Sequence().AppendInterval(delaySecond * counter)
            .OnComplete(() => m_isStartAnimationBublb = false);

        m_isStartAnimationBublb = true;
    }

    public void OnClose(DialogResult result)
    {
        Logger.Log("DialogRebuild: onClose with result: " + result);

        if (m_isClosing)
            return;


        // With DisableOnCancel, a cancel keeps the dialog open and pulses the button instead.
        // m_isClosing stays false, so a later Ok can still close it.
        if (m_def.DisableOnCancel && result == DialogResult.Cancel)
        {
            BulbAnimationButton();
            m_button.interactable = true;
            return;
        }

        m_isClosing = true;
        
        // A paid Rebuild appends PriceContainerTag to the "@"-separated list stored under
        // "Fsm/payments". For example, an existing "a" with tag "b" gives "a@b", and an empty
        // value gives "b".
        if (result == DialogResult.Ok && m_def.Mode == DialogRebuildMode.Rebuild) //need to set payment data
        {
            if (string.IsNullOrEmpty(m_def.PriceContainerTag))
                Logger.LogError("DialogResult: Rebuild Mode: m_def.PriceContainerTag is null or empty!");
            else
            {
                string payments = UserManager.Instance.GetValue("Fsm/payments", string.Empty);
                if (payments.Length > 0) 
                    payments += "@";
                payments += m_def.PriceContainerTag;
                UserManager.Instance.SetValue("Fsm/payments", payments);
            }

        }

        EventDispatcher.Instance.Raise(new TutorialMapBuildingFirstLockEvent());

        const float waitBeforeDismissDT = 1.5f;
        const float HIDE_TIME = 0.3f;

        // Close animation: the dialog flattens to 0.6 height and zero depth in 0.3 s with an
        // InBack ease.
        gameObject.transform.DOScale(new Vector3(1f, 0.6f, 0), HIDE_TIME).SetEase(Ease.InBack);
        
        // The fade starts at 0.3 − 0.15 = 0.15 s and runs for 0.135 s, so the parent object is
        // destroyed at about 0.285 s, near the end of the scale-out.
        DOTween.Sequence().AppendInterval(HIDE_TIME - ANIMATION_DT).AppendCallback(() =>
        {
            DOTween.To(() => m_canvasGroup.alpha, x => m_canvasGroup.alpha = x, 0, 0.135f).OnComplete(() =>
            {
                Destroy(transform.parent.gameObject);
            });
        });
        // The callbacks run at 0.15 × 1.5 = 0.225 s, after the close is committed but before the
        // parent is destroyed.
        DOTween.Sequence().AppendInterval(ANIMATION_DT * waitBeforeDismissDT).AppendCallback(() =>
        {
            EventDispatcher.Instance.Raise(new ToggleMapDialogEvent {IsDialogVisible = false, Owner = m_def.Owner});

            switch (result)
            {
                case DialogResult.None:
                    break;
                case DialogResult.Ok:
                    if (m_def.Mode == DialogRebuildMode.Claim)
                    {
                        // Accepting a Claim clears the stored pending reward before the Ok
                        // callbacks run.
                        UserManager.Instance.SetValue("PendingReward", string.Empty);
                    }

                    InvokeCallbacksOnOk();
                    break;
                case DialogResult.Cancel:
                    if (m_onCancel != null)
                        m_onCancel.Invoke(null);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("result", result, null);
            }
            // The forced FSM transition is raised after the result handling, for every result
            // including None.
            if (m_def.ForceTransitionsToStateOnClose != FsmState.None)
            {
                EventDispatcher.Instance.Raise(new ForceFsmTransitionEvent
                {
                    State = m_def.ForceTransitionsToStateOnClose
                });
            }
        });
    }

    /// <summary>
    /// Fires both Ok hooks with null, the event first and then the plain action; either hook may be
    /// null.
    /// </summary>
    public void InvokeCallbacksOnOk()
    {
        if (m_onOk != null)
            m_onOk.Invoke(null);
        if (m_onOkUnityAction != null)
            m_onOkUnityAction(null);
    }

    /// <summary>
    /// Disables the button first so repeated clicks can't pay twice while the close animation runs.
    /// </summary>
    public void OnClick()
    {
        GameSoundManager.PlayButtonClickEffect();
        
        Logger.Log("DialogRebuild: onClick");

        m_button.interactable = false;

        if (m_def.Mode == DialogRebuildMode.Rebuild || m_def.Mode == DialogRebuildMode.Create)
        {
            PaymentResult paymentResult = CurrencyHelper.TryPay(m_def.Prieces, false, false, "dlg_rebuild");
            // Results are checked in order. Success closes with Ok, and NotEnoughtSpecial cancels
            // without offering the shop. Any other failure offers the shop only if the def allows
            // it.
            if (paymentResult.Has(PaymentResult.Success))
            {
                OnClose(DialogResult.Ok);
            }
            else if (paymentResult.Has(PaymentResult.NotEnoughtSpecial))
            {
                OnClose(DialogResult.Cancel);
            }
            else if (m_def.AllowShop)
            {
                // Switches this same dialog to Shop mode; Init then lists the missing amounts and
                // re-enables the button.
                m_def.Mode = DialogRebuildMode.Shop;
                Init(m_def);
            }
            else
            {
                OnClose(DialogResult.Cancel);
            }
        }
        else if (m_def.Mode == DialogRebuildMode.Shop)
        {
            PaymentResult paymentResult = CurrencyHelper.TryPay(m_def.Prieces, true, false, "dlg_rebuild");
            if (paymentResult.Has(PaymentResult.Success))
            {
                OnClose(DialogResult.Ok);
            }
            else
            {
                // After a failed Shop payment the dialog stays open and clickable, and a low-coins
                // message offers a button that opens the shop.
                m_button.interactable = true;
                var dialog = DialogMessageBox.CreateAndShow()
                    .AddTitle(Localizator.Instance.Get("lowCoins.dialog.title"))
                    .SetMessage(Localizator.Instance.Get("lowCoins.dialog.message"));
                DialogButtonDef buttonDef = new DialogButtonDef();
                buttonDef.ButtonType = DialogButtonType.Orange;
                dialog.AddButton(buttonDef, () => DialogShop.CreateAndShow(ShopType.All, false), false);
            }
        }
        else if (m_def.Mode == DialogRebuildMode.Hello)
        {
            OnClose(DialogResult.Cancel);
        }
        else if (m_def.Mode == DialogRebuildMode.Claim)
        {
            OnClose(DialogResult.Ok);
        }
    }

    /// <summary>
    /// A touch inside the button's world rectangle is left to the button itself; a touch anywhere
    /// else cancels.
    /// </summary>
    protected override void OnTouchBegan(Vector3 touchPosition)
    {
        RectTransform button;
        if (m_button != null)
            button = m_button.GetComponent<RectTransform>();
        else
        {
            if (m_coinOnButton != null)
                button = m_coinOnButton.GetComponent<RectTransform>();
            else
                button = null;
        }

        // With neither the button nor the coin object present, any touch cancels.
        if (button == null)
        {
            OnClose(DialogResult.Cancel);
            return;
        }
        Vector3[] buttonCorners = new Vector3[4];
        button.GetWorldCorners(buttonCorners);
        // The hit rect spans world corners 0 and 2, so it follows the button at any scale.
        var buttonRect = new Rect(buttonCorners[0].x, buttonCorners[0].y, buttonCorners[2].x - buttonCorners[0].x, buttonCorners[2].y - buttonCorners[0].y);
        if (buttonRect.Contains(touchPosition))
            return;
        OnClose(DialogResult.Cancel);
    }
}
