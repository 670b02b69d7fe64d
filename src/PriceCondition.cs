/*
 * Two conditions; CanPay is zero and thus the default.
 */
using UnityEngine;

public enum PriceCondition
{
    CanPay,
    CanNotPay
}
