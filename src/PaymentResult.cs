/*
 * Flags enum; NotEnoughtCoins | NotEnoughtResources is 6, and Default is zero.
 */
using System;
using UnityEngine;

[Flags]
public enum PaymentResult
{
    Default = 0,
    Success = 1,
    NotEnoughtCoins = 2,
    NotEnoughtResources = 4,
    NotEnoughtSpecial = 8
}
