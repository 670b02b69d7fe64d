using System;

/// <summary>
/// One possible drop: the resource, its chance in percent and the amount range (inclusive).
/// </summary>
[Serializable]
public class ResourceDropProbability
{
    public CurrencyType ResourceType;
    public int Probability;
    public int AmountFrom;
    public int AmountTo;
}
