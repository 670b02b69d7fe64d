using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

public class UpdateResourceValueEvent : GameEvent
{
    public CurrencyType Currency;
    public int Total;
    public int Delta;
}

public class UpdateResourceValueVirtualEvent : GameEvent
{
    public CurrencyType Currency;
    public int Delta;
}

public static class CurrencyHelper
{
    // NOTE: Arrow is free not coins wast to buy arrow!!
    public static readonly Dictionary<CurrencyType, float> CoinsConversionRates = new Dictionary<CurrencyType, float>
    {
        {CurrencyType.Coin, 1f},
        {CurrencyType.RedCrystal, 0.00066666666f},
        {CurrencyType.GreenCrystal, 0.006666667f},
        {CurrencyType.Wood, 1.3333334f},
        {CurrencyType.Iron, 0.33333334f},
        {CurrencyType.Arrow, 0f},
    };

    private class BunchResourcesData
    {
        public WantFromResourceTexture From;
        public CurrencyType Type;
        public string Texture = string.Empty;
    }

    private static readonly List<BunchResourcesData> CurrencyTextures = new List<BunchResourcesData>
    {
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialAnvil, Texture = "Bonuses/iconAnvil" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialHammer, Texture = "Bonuses/iconHammer" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.Coin, Texture = "Bonuses/iconCoin" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.Wood, Texture = "Bonuses/iconPlank" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.Iron, Texture = "Bonuses/iconIron" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.Arrow, Texture = "Bonuses/iconArrow" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialStone, Texture = "Bonuses/iconStone" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialWater, Texture = "Bonuses/iconWellWater" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialFlour, Texture = "Bonuses/iconMillFlour" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialBread, Texture = "Bonuses/iconBread" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialCrop, Texture = "Bonuses/iconMillCorn" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialWellStone, Texture = "Bonuses/iconStone2" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialShipPart1, Texture = "Bonuses/iconCanvas" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialShipPart2, Texture = "Bonuses/iconHelm" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialCannonBall, Texture = "Bonuses/iconCannonball" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialSoldier, Texture = "Bonuses/iconMan" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialCloth, Texture = "Bonuses/iconCloth" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialBakery, Texture = "Bonuses/iconTile" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialScissors, Texture = "Bonuses/iconSword" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.Flower, Texture = "Bonuses/iconRose" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialBee, Texture = "Bonuses/iconBee" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialBulb, Texture = "Bonuses/iconBulb" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialHoney, Texture = "Bonuses/iconHoney" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialBear, Texture = "Bonuses/iconBear" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.SpecialMapPart, Texture = "Bonuses/iconMiniMap" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.Life, Texture = "mapIconHeart" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.PgotJohn, Texture = "Gameboard/Bonuses/iconJohn_gs" },


        new BunchResourcesData { From = WantFromResourceTexture.Helper, Type = CurrencyType.Coin, Texture = "Gameboard/Bonuses/iconCoin_gs" },
        new BunchResourcesData { From = WantFromResourceTexture.Helper, Type = CurrencyType.Arrow, Texture = "Gameboard/Bonuses/iconArrow_gs" },

        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.PgotCrystal, Texture = "Gameboard/Bonuses/iconGem_gs" },
        new BunchResourcesData { From = WantFromResourceTexture.Bonus, Type = CurrencyType.PgotSaw, Texture = "Gameboard/Bonuses/iconThunder_gs" },
    };

    private static void UpdateResource(CurrencyType currency, int amount, string analytics)
    {
        Config.UserManager.Instance.ShiftValue(currency.ToString(), (ObscuredInt)amount);
        if (amount != 0 && !string.IsNullOrEmpty(analytics))
            AnalyticsEvents.SendUpdateResourceEvent(currency, amount, analytics);

        var current = Config.UserManager.Instance.GetValue<ObscuredInt>(currency.ToString(), 0);
        EventDispatcher.Instance.Raise(new UpdateResourceValueEvent
        {
            Currency = currency,
            Total = current,
            Delta = amount
        });
    }

    public static void AddResource(CurrencyType currency, int amount, string analytics = null)
    {
        if (amount < 0)
        {
            Logger.LogError("AddResource: Cheating detected!");
            #if UNITY_EDITOR
                Debug.Break();
            #endif
        } else if (currency == CurrencyType.Life) {
            // Lives are kept by LifeController (with their restore timer), as building rewards add them.
            for (int i = 0; i < amount; i++)
                LifeController.Instance.AddLife();
        } else {
            UpdateResource(currency, amount, analytics);
        }
    }

    public static void SubstractResource(CurrencyType currency, int amount, string analytics = null)
    {
        if (amount < 0)
        {
            Logger.LogError("SubstractResource: Cheating detected!");
            #if UNITY_EDITOR
                Debug.Break();
            #endif
            amount = 1000000;
        }

        UpdateResource(currency, -amount, analytics);
    }

    private static void PayAmountOrAllAvailable(CurrencyType currency, int amount, string analytics)
    {
        int wholeAmount = Config.UserManager.Instance.GetValue<ObscuredInt>(currency.ToString(), 0);
        var delta = wholeAmount - amount;
        SubstractResource(currency, delta < 0 ? wholeAmount : amount, analytics);
    }

    public static bool IsEnoughtForPayment(CurrencyType currency, int amount, out int delta)
    {
        int currentAmount = Config.UserManager.Instance.GetValue<ObscuredInt>(currency.ToString(), 0);
        delta = amount - currentAmount;
        return delta <= 0; // delta negative or zero if enought.
    }

    public static PaymentResult TryPay(List<Price> prices, bool allowAutoConversion, bool doNotCharge, string analytics)
    {
        int _;
        return TryPay(prices, allowAutoConversion, doNotCharge, out _, analytics);
    }

    public static PaymentResult TryPay(Price price, bool allowAutoConversion, bool doNotCharge, string analytics)
    {
        int _;
        var prices = new List<Price> { price };
        return TryPay(prices, allowAutoConversion, doNotCharge, out _, analytics);
    }

    public static bool IsCurrencySpecial(CurrencyType type)
    {
        return (!CurrencyHelper.CoinsConversionRates.ContainsKey(type));
    }

    public static PaymentResult TryPay(List<Price> prices, bool allowAutoConversion, bool doNotCharge, out int sumInCoinsForAutoConversion, string analytics)
    {
        var paymentResult = PaymentResult.Default;
        sumInCoinsForAutoConversion = 0;
        var neededCoins = 0;
        var bEnoughtNatural = true;
        var bUnepxectedSpecialResourcePayment = false;
        foreach (var price in prices)
        {
            if (price.Currency == CurrencyType.Coin)
            {
                neededCoins = (int)price.Amount;
            }
            int deltaNatural;
            var bEnoughtNow = IsEnoughtForPayment(price.Currency, (int)price.Amount, out deltaNatural);
            if (!bEnoughtNow && !CurrencyHelper.CoinsConversionRates.ContainsKey(price.Currency))
            {
                // Special currency not natural.
                paymentResult |= PaymentResult.NotEnoughtSpecial;
                bUnepxectedSpecialResourcePayment = true;
                break;
            }
            if (!bEnoughtNow)
            {
                bEnoughtNatural = false;
                // Resource not enought and should be autochanged to coins.
                var conversionRate = CurrencyHelper.CoinsConversionRates[price.Currency];
                if (conversionRate == 0f)
                    continue; // Free currency, nothing to convert to coins.
                var minAmount = deltaNatural / conversionRate;
                var minAmountInt = (int)minAmount;
                sumInCoinsForAutoConversion += minAmountInt == 0 ? 1 : minAmountInt; //if not enought we should suffer not 0.95 for rounding of option cost, should paid 1 coin.
            }
        }

        if (bUnepxectedSpecialResourcePayment)
        {
            // Nothing to do here.
        } else if (!bEnoughtNatural && !allowAutoConversion)
        {
            // one or more resources not enought.
            paymentResult |= PaymentResult.NotEnoughtResources;
        } else {
            neededCoins += sumInCoinsForAutoConversion;

            int deltaCoins;
            var bEnoughtCoins = IsEnoughtForPayment(CurrencyType.Coin, neededCoins, out deltaCoins);
            if (!bEnoughtCoins)
            {
                paymentResult |= PaymentResult.NotEnoughtCoins;
            } else {
                paymentResult |= PaymentResult.Success;
                if (!doNotCharge)
                {
                    foreach (var price in prices)
                    {
                        if (price.Currency != CurrencyType.Coin)
                            PayAmountOrAllAvailable(price.Currency, (int)price.Amount, analytics);
                    }
                    if (neededCoins != 0)
                        SubstractResource(CurrencyType.Coin, neededCoins, analytics);
                }
            }
        }

        return paymentResult;
    }

    public static string GetCurrencyTextureByType(CurrencyType type, WantFromResourceTexture from = WantFromResourceTexture.Bonus)
    {
        string strRet = string.Empty;
        BunchResourcesData dataWanted;
        dataWanted = CurrencyTextures.FirstOrDefault(t => t.From == from && t.Type == type);
        if (dataWanted == null || dataWanted.Type == CurrencyType.Unknown)
        {
            dataWanted = CurrencyTextures.FirstOrDefault(t => t.From == WantFromResourceTexture.Helper && t.Type == type); // reverse request
        }
        if (dataWanted != null)
            strRet = dataWanted.Texture;

        #if UNITY_EDITOR
            if (strRet == string.Empty)
                Debug.Break();
        #endif
        if (type != CurrencyType.Unknown)
        {
            // For ignoring resource of undefined little
            Logger.Assert(strRet != string.Empty, "CurrencyHelper::GetCurrencyTexture() - from : " + from + ", type = " + type + " not found.");
        }

        return strRet;
    }
}
