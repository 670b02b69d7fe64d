/*
 * Serializable triple of currency, integer Value and comparison operation.
 */
using System;

[Serializable]
public struct FsmTransitionConditionResourcesDef
{
    public CurrencyType Currency;
    public int Value;
    public CompareOperation Operation;
}
