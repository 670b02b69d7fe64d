using System;
using CodeStage.AntiCheat.ObscuredTypes;
using Sellevo.Core;

/// <summary>
/// A piece carrying a resource: matching it pays the cargo (a virtual bonus); it cannot be sawn.
/// Level file keys: Currency (currency name), Amount.
/// </summary>
[Serializable]
public class PieceWithCargoSoul : PieceSoul
{
    private Price m_price = new Price();

    public Price Price
    {
        get { return m_price; }
    }

    public override void Init(Config.Container data)
    {
        m_price = new Price
        {
            Currency = EnumUtils.ParseEnum<CurrencyType>(data.GetValue("Currency", "Coin")),
            Amount = (ObscuredInt) data.GetValue("Amount", 1)
        };
    }
}
