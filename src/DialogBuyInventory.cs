using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows what a purchase brought (the currency's icon and "+amount"), flies the icon to the currency's
/// counter (ShopAnimationTarget) and closes. SetOnCompleteAll's callback runs when the flight ends, just
/// before the close.
/// </summary>
public class DialogBuyInventory : DialogGeneric2
{
    private const string PREFAB_PATH = "Dialogs/DialogBuyInventory";

    [SerializeField]
    [Header("Properties DialogBuyInventory")]
    private ImageLoader m_icon;

    [SerializeField]
    private Text m_amount;

    [SerializeField]
    private float m_delayBeforeFly = 0.6f;

    [SerializeField]
    private float m_flyDuration = 0.5f;

    private CurrencyType m_currency;
    private Action m_onCompleteAll;

    public static DialogBuyInventory CreateAndShow()
    {
        GameObject root = CreateCanvasAndCreateDialog(PREFAB_PATH);
        return root.GetComponentInChildren<DialogBuyInventory>();
    }

    public DialogBuyInventory SetOnCompleteAll(Action onCompleteAll)
    {
        m_onCompleteAll = onCompleteAll;
        return this;
    }

    public void Init(CurrencyType currency, int amount)
    {
        m_currency = currency;
        m_icon.TexturePath = CurrencyHelper.GetCurrencyTextureByType(currency);
        m_amount.text = "+" + amount;
    }

    protected override void CompleteStartShowAnimationCallback()
    {
        base.CompleteStartShowAnimationCallback();

        Sequence sequence = DOTween.Sequence().AppendInterval(m_delayBeforeFly);
        Transform target = FindTarget();
        if (target != null)
        {
            sequence.Append(m_icon.transform.DOMove(target.position, m_flyDuration).SetEase(Ease.InBack));
        }
        sequence.AppendCallback(() =>
        {
            if (m_onCompleteAll != null)
            {
                m_onCompleteAll();
            }
            CloseDialog();
        });
    }

    /// <summary>
    /// The counter of the currency on screen, if the scene has one.
    /// </summary>
    private Transform FindTarget()
    {
        if (ShopAnimationTarget.Instance == null || ShopAnimationTarget.Instance.Targets == null)
        {
            return null;
        }
        ResourceAnimationTarget target = ShopAnimationTarget.Instance.Targets.Find(t => t.Key == m_currency);
        return target != null ? target.Target : null;
    }
}
