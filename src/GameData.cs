/*
 * Holds the game's balance and shop configuration. It is loaded from the cached GameData config
 * text the first time Instanse is read, then passed through GameDataParser.ReadMetaFile. Shop code
 * reads products, packs and instant prices from it. GetPackProductByType gathers one currency's
 * purchases across all products sorted by amount, and GetNeededCoinsProduct picks two coin offers
 * from that list and records them for analytics. Destroy clears the cached instance so the next
 * access loads again.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[Serializable]
public class GameData
{
    private static GameData m_instanse;

    public ObscuredInt InstantMovesCount;
    public ObscuredInt InstantMovesPrice;
    public ObscuredInt InstantSawPrice;
    public ObscuredInt LoginBonus;
    public ObscuredInt InstantSherifMovesPrice;
    public ObscuredFloat ComboMatchBonus;

    public ObscuredInt LifesMaxCount;
    public ObscuredInt LifesStartCount;
    public ObscuredInt LifesRestoreTime;

    public List<ProductData> Products;
    public List<PackData> Packs;
    public List<ProductData> Offers;
    public List<ObscuredInt> WinTier;
    public List<PriceContainerData> QuestsPrices;
    public List<ResourceDropProbabilityDef> ResourceDrops;
    public List<PieceScoreData> PieceScores;
    public List<MatchBonusData> SuperMatchBonuses;
    public List<SpecialBuildingData> SpecialBuildingDatas;
    public List<RandomPieceWeight> RandomPieceWeightDatas;
    
    /// <summary>
    /// Private, so other code obtains the data through Instanse.
    /// </summary>
    private GameData()
    {}
    
    /// <summary>
    /// If Load returns null the field stays null and the next access tries again.
    /// </summary>
    public static GameData Instanse { get { return m_instanse ?? (m_instanse = Load()); } }

    public List<BuildingElementDesc> GetSpecialBuildingDataByType(SpecialBuildingType type)
    {
        SpecialBuildingData data = SpecialBuildingDatas.Find(item => item.Type == type);
        // Unknown types give a new empty list rather than null.
        return data == null ? new List<BuildingElementDesc>() : data.BuildingElements;
    }

    public List<PurchaseData> GetPackProductByType(CurrencyType type)
    {
        List<PurchaseData> purchases = new List<PurchaseData>();
        foreach (ProductData productData in Products)
        {
            purchases.AddRange(productData.Purchases.FindAll(data => data.Purchase.Currency == type));
        }

        // Sorted ascending by amount: amounts 500, 100 and 1000 from different products become
        // 100, 500, 1000.
        purchases.Sort((a, b) => ((int) a.Purchase.Amount).CompareTo((int) b.Purchase.Amount));
        return purchases;
    }

    public List<PurchaseData> GetNeededCoinsProduct(int coins)
    {
        List<PurchaseData> priceList = GetPackProductByType(CurrencyType.Coin);
        // The first offer with at least coins: with amounts 100, 500, 1000, 2500 and coins 300,
        // the last smaller one is at 0, so indexFirst is 1 (500).
        int indexFirst = priceList.FindLastIndex(item => (int) item.Purchase.Amount < coins) + 1;
        PurchaseData data = priceList[indexFirst];		
        
        // Index 2 while the first offer sits below it, otherwise the largest offer: in the example
        // indexFirst 1 gives 2 (1000), and coins 800 give indexFirst 2 and indexSecond 3 (2500).
        int indexSecond = priceList.IndexOf(data) >= 2 ? priceList.Count - 1 : 2;
        PurchaseData data2 = priceList[indexSecond];

        // Stores 1-based positions with their amounts; DialogShopItem.OnClick looks up the chosen
        // amount here.
        AnalyticsEvents.OfferDada = new List<KeyValuePair<int, int>>
        {
            new KeyValuePair<int, int>(indexFirst + 1, (int) data.Purchase.Amount), 
            new KeyValuePair<int, int>(indexSecond + 1, (int)data2.Purchase.Amount)
        };

        return new List<PurchaseData> {data, data2};
    }

    private static GameData Load()
    {
        var content = ConfigsCache.Instance.GetFileText("GameData", true);
        if (content != null)
        {
            GameData result = (GameData) content.DeserializeObject<GameData>();
            // SuperMatchBonuses is sorted ascending by MatchCount before the parser runs.
            result.SuperMatchBonuses.Sort((a,b) => a.MatchCount.CompareTo(b.MatchCount));
            return GameDataParser.ReadMetaFile(content, result);
        }
        // A missing config logs an error and returns null.
        Sellevo.Core.Logger.LogError("Can't load: GameData");

        return null;
    }
    public static void Destroy()
    {
        m_instanse = null;
    }
}

[Serializable]
public class BaceShopItemData
{
    public string Title;
    public string UnlockLevel = "0";

    /// <summary>
    /// True when UnlockLevel is reported completed or the last unlocked level is at or after it;
    /// UnlockLevel defaults to "0".
    /// </summary>
    public bool IsActive
    {
        get { return LevelsController.Instance.IsStageCompleted(UnlockLevel, 1) || LevelUtils.CompareLevelsPositions(LevelsController.Instance.GetLastUnlockedLevelId(), UnlockLevel, LevelComparsionResult.AfterOrSame);}
    }
}

[Serializable]
public class ProductData : BaceShopItemData
{
    public int ColorIndex;
    public SaleData Sale;
    public List<PurchaseData> Purchases;
}

[Serializable]
public class PackData : BaceShopItemData
{
    public string Timer;
    public string PurchaseId;
    public List<Price> Purchases;

    /// <summary>
    /// Timer is parsed as an XML duration such as PT24H for 24 hours; a malformed value throws
    /// FormatException.
    /// </summary>
    public TimeSpan Delay { get { return System.Xml.XmlConvert.ToTimeSpan(Timer); } }
}

[Serializable]
public class PurchaseData
{
    public string PurchaseId;
    public string Title;
    public string Icon;
    public Price Price;
    /// <summary>
    /// Price is what the player pays; Purchase is the currency and amount they receive.
    /// </summary>
    public Price Purchase;
}

[Serializable]
public class SaleData
{
    public string Label;
    public int ColorIndex;
    /// <summary>
    /// Index of the row entry that carries the sale flag; a value past the last purchase hides the
    /// flag.
    /// </summary>
    public int Position;
}

[Serializable]
public class PriceContainerData
{
    public string Key;
    public List<Price> Prices;
}

[Serializable]
public class PieceScoreData
{
    public PieceType Piece;
    public ObscuredInt Score;
}

[Serializable]
public class MatchBonusData
{
    public int MatchCount;
    public List<Price> Rewards;
}

[Serializable]
public class SpecialBuildingData
{
    public SpecialBuildingType Type;
    public List<BuildingElementDesc> BuildingElements;
}
