/*
 * Serializable price: currency and amount kept as ObscuredInt.
 */
using System;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public struct Price
{
    public CurrencyType Currency;
    public ObscuredInt Amount; 
}
