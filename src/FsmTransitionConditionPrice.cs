/*
 * Decides a quest transition by whether the player can pay a tagged price container, reading
 * balances through CurrencyHelper and paid tags stored under PAYMENTS_KEY. A recorded payment
 * counts as payable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds when the player can (CanPay) or cannot (CanNotPay) pay the prices of the object's
/// PriceContainer with this tag. A container already paid through DialogRebuild (its tag is in
/// progress "Fsm/payments") counts as payable.
/// </summary>
[Serializable]
public class FsmTransitionConditionPrice : IFsmTransitionCondition
{
    public const string PAYMENTS_KEY = "Fsm/payments";

    [SerializeField] private string m_priceContainerTag;
    [SerializeField] private PriceCondition m_condition;

    /// <summary>
    /// Not serialized and set only by the three-argument constructor; otherwise it stays null, and
    /// CanPayAll logs an error and returns false.
    /// </summary>
    private List<Price> m_prices;

    public FsmTransitionConditionPrice()
    {
    }

    public FsmTransitionConditionPrice(string tag, List<Price> prices, PriceCondition condition)
    {
        m_priceContainerTag = tag;
        m_prices = prices;
        m_condition = condition;
    }

    public string PriceContainerTag
    {
        get { return m_priceContainerTag; }
    }

    public PriceCondition Condition
    {
        get { return m_condition; }
    }

    public bool Check()
    {
        // IsPaid is tried first, so a paid tag skips the balance check; with CanNotPay, a paid tag
        // gives false.
        bool canPay = IsPaid() || CanPayAll();
        return m_condition == PriceCondition.CanPay ? canPay : !canPay;
    }

    public string GetDescription()
    {
        var sb = new System.Text.StringBuilder();
        sb.Append(m_condition).Append(" '").Append(m_priceContainerTag).Append("':");
        if (m_prices != null)
        {
            foreach (Price price in m_prices)
            {
                sb.Append(' ').Append(price.Currency).Append('x').Append((int)price.Amount);
            }
        }
        return sb.ToString();
    }

    private bool CanPayAll()
    {
        if (m_prices == null)
        {
            Sellevo.Core.Logger.LogErrorFormat("FsmTransitionConditionPrice: no prices for tag '{0}'", m_priceContainerTag);
            return false;
        }

        foreach (Price price in m_prices)
        {
            int delta;
            // A single short price makes the whole set unpayable; delta is not read.
            if (!CurrencyHelper.IsEnoughtForPayment(price.Currency, (int)price.Amount, out delta))
            {
                return false;
            }
        }
        return true;
    }

    private bool IsPaid()
    {
        if (string.IsNullOrEmpty(m_priceContainerTag))
        {
            return false;
        }

        string payments = Config.UserManager.Instance.GetValue(PAYMENTS_KEY, string.Empty);
        // The stored value is tags joined by '@', e.g. "a@b"; only a whole part matches, so tag
        // "a" does not match "ab".
        return Array.IndexOf(payments.Split('@'), m_priceContainerTag) >= 0;
    }
}
