/*
 * Applies an XML meta file onto an existing GameData, overwriting scalar settings and values
 * inside lists that GameData already holds. ReadMetaFile walks the document with one forward-only
 * XmlReader. For each element directly under the root, it either reads a scalar or hands that same
 * reader to a section parser. Each section parser reads until it meets the non-start node named
 * after its section, then returns so the top loop resumes after that section. Apart from WinTier,
 * which is rebuilt, entries are located by key with Find and only their values are replaced; two
 * shared price helpers do this for several sections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Stateless: every member is static or const, and each parser writes only into the GameData passed
/// in.
/// </summary>
public class GameDataParser 
{
    /// <summary>
    /// Element names for a single Price inside purchase data; PriceParser also receives them as its
    /// exit key, so the same name opens and closes its loop.
    /// </summary>
    private const string PRICE_KEY = "Price";
    private const string PURCHASE_KEY = "Purchase";

    /// <summary>
    /// Names of the top-level sections; each also serves as the end-element name that makes its
    /// section parser return.
    /// </summary>
    private const string SPECIAL_BUILDING_DATAS_KEY = "SpecialBuildingDatas";
    private const string WIN_TIER_KEY = "WinTier";
    private const string PIECE_SCORES_KEY = "PieceScores";
    private const string SUPER_MATCH_BONUSES_KEY = "SuperMatchBonuses";
    private const string RESOURCE_DROPS_KEY = "ResourceDrops";
    private const string QUESTS_PRICES_KEY = "QuestsPrices";
    private const string PRODUCTS_KEY = "Products";
    private const string PACKS_KEY = "Packs";
    private const string OFFERS_KEY = "Offers";

    /// <summary>
    /// Returns the same GameData instance it was given, after mutating it. Element names with no
    /// case are ignored, so a file can set any subset of values; for example, a root holding only a
    /// LoginBonus element of 50 changes nothing but LoginBonus.
    /// </summary>
    public static GameData ReadMetaFile(string text, GameData data)
    {
        TextReader reader = new StringReader(text);
        using (XmlReader xmlReader = XmlReader.Create(reader))
        {
            while (xmlReader.Read())
            {
                // Skips end tags, text and whitespace; IsStartElement moves to content first, so
                // comments and whitespace are passed over as well.
                if (!xmlReader.IsStartElement()) continue;
                // Only the root (depth 0) and its direct children (depth 1) are matched, so an
                // inner name such as Key or Price left unread by a section parser cannot trigger a
                // top-level case.
                if (xmlReader.Depth > 1) continue;
                switch (xmlReader.Name)
                {
                    // ReadElementContentAsInt reads the text and moves past the end tag; content
                    // that is not an integer throws and aborts the whole read, leaving earlier
                    // assignments in data in place.
                    case "InstantMovesCount":
                        data.InstantMovesCount = xmlReader.ReadElementContentAsInt();
                        break;
                    case "InstantMovesPrice":
                        data.InstantMovesPrice = xmlReader.ReadElementContentAsInt();
                        break;
                    case "InstantSawPrice":
                        data.InstantSawPrice = xmlReader.ReadElementContentAsInt();
                        break;
                    case "InstantSherifMovesPrice":
                        data.InstantSherifMovesPrice = xmlReader.ReadElementContentAsInt();
                        break;
                    case "LoginBonus":
                        data.LoginBonus = xmlReader.ReadElementContentAsInt();
                        break;
                    case "LifesMaxCount":
                        data.LifesMaxCount = xmlReader.ReadElementContentAsInt();
                        break;
                    case "LifesStartCount":
                        data.LifesStartCount = xmlReader.ReadElementContentAsInt();
                        break;
                    case "LifesRestoreTime":
                        data.LifesRestoreTime = xmlReader.ReadElementContentAsInt();
                        break;
                    // Read as a float, unlike the integer settings; XML number rules apply, so a
                    // decimal point rather than a comma is expected.
                    case "ComboMatchBonus":
                        data.ComboMatchBonus = xmlReader.ReadElementContentAsFloat();
                        break;
                    // Each section parser gets the reader positioned on the section's start
                    // element and leaves it on the section's end element, so the outer loop
                    // continues after the section.
                    case SPECIAL_BUILDING_DATAS_KEY:
                        SpecialBuildingDatasParser(data, xmlReader);
                        break;
                    case WIN_TIER_KEY:
                        WinTierParser(data, xmlReader);
                        break;
                    case PIECE_SCORES_KEY:
                        PieceScoresParser(data, xmlReader);
                        break;
                    case RESOURCE_DROPS_KEY:
                        ResourceDropsParser(data, xmlReader);
                        break;
                    case SUPER_MATCH_BONUSES_KEY:
                        SuperMatchBonusesParser(data, xmlReader);
                        break;
                    case QUESTS_PRICES_KEY:
                        QuestsPricesParser(data, xmlReader);
                        break;
                    case PRODUCTS_KEY:
                        ProductsParser(data, xmlReader);
                        break;
                    case PACKS_KEY:
                        PacksParser(data, xmlReader);
                        break;
                    case OFFERS_KEY:
                        OffersParser(data, xmlReader);
                        break;
                }
            }
            xmlReader.Close();
        }

        return data;
    }

    /// <summary>
    /// Replaces WinTier with a fresh list, so earlier tiers are dropped rather than merged. Every
    /// start element inside the section is read as one integer in document order, whatever its
    /// name.
    /// </summary>
    private static void WinTierParser(GameData data, XmlReader reader)
    {
        data.WinTier = new List<ObscuredInt>();
        while (reader.Read())
        {
            if (reader.IsStartElement())
                data.WinTier.Add(reader.ReadElementContentAsInt());
            else if (reader.Name == WIN_TIER_KEY)
                return;
        }
    }

    /// <summary>
    /// Pairs each Piece element with the Score that follows it and writes the score into the
    /// PieceScores entry for that piece type. Entries are never added here, only overwritten.
    /// Example: Piece naming a PieceType member X, then Score 40, sets X's Score to 40 and clears
    /// the pending piece.
    /// </summary>
    private static void PieceScoresParser(GameData data, XmlReader reader)
    {
        var piece = PieceType.None;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "Piece":
                        // Enum.Parse is case-sensitive and throws on a name PieceType lacks, so
                        // piece names must match the enum members exactly.
                        piece = (PieceType) Enum.Parse(typeof(PieceType), reader.ReadElementContentAsString());
                        break;
                    case "Score":
                        // A Score with no pending Piece is skipped; continue restarts the while
                        // loop, so its text is passed over without being read.
                        if (piece == PieceType.None)
                            continue;
                        data.PieceScores.Find(scoreData => scoreData.Piece == piece).Score = reader.ReadElementContentAsInt();
                        // Clearing the piece keeps a second Score from landing on the same entry.
                        piece = PieceType.None;
                        break;
                }
            }
            else if (reader.Name == PIECE_SCORES_KEY)
                return;
        }
    }

    /// <summary>
    /// Type selects a SpecialBuildingDatas entry and takes its BuildingElements list.
    /// BuildingElementType then picks one element from that list, and CostValue or CoinValue
    /// overwrite that element's fields. The null checks drop values that arrive before their
    /// selector or whose element type matches nothing.
    /// </summary>
    private static void SpecialBuildingDatasParser(GameData data, XmlReader reader)
    {
        List<BuildingElementDesc> elements = null;
        BuildingElementDesc element = null;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "Type":
                        var type = (SpecialBuildingType)Enum.Parse(typeof(SpecialBuildingType), reader.ReadElementContentAsString());
                        elements = data.SpecialBuildingDatas.Find(buildingData => buildingData.Type == type).BuildingElements;
                        break;
                    case "BuildingElementType":
                        if (elements == null)
                            break;
                        var eType = (BuildingElementEnum) Enum.Parse(typeof(BuildingElementEnum), reader.ReadElementContentAsString());
                        element = elements.Find(desc => desc.BuildingElementType == eType);
                        break;
                    case "CostValue":
                        if (element == null)
                            break;
                        element.CostValue = reader.ReadElementContentAsInt();
                        break;
                    case "CoinValue":
                        if (element == null)
                            break;
                        element.CoinValue = reader.ReadElementContentAsInt();
                        break;
                }
            }
            else
            {
                switch (reader.Name)
                {
                    // Closing one SpecialBuildingData clears both selections, so values in the
                    // next block cannot land on the previous building.
                    case "SpecialBuildingData":
                        elements = null;
                        element = null;
                        break;
                    case "SpecialBuildingDatas":
                        return;
                }
            }
        }
    }

    /// <summary>
    /// Uses the same selector pattern. Key (a PieceType) chooses a ResourceDrops entry and its
    /// Variants, and ResourceType chooses one variant. Probability, AmountFrom and AmountTo then
    /// overwrite that variant. Example: Key X, ResourceType Coin, Probability 30, AmountFrom 5,
    /// AmountTo 10 leave X's Coin variant with Probability 30 and amounts 5 to 10.
    /// </summary>
    private static void ResourceDropsParser(GameData data, XmlReader reader)
    {
        List<ResourceDropProbability> probabilities = null;
        ResourceDropProbability probability = null;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "Key":
                        var key = (PieceType)Enum.Parse(typeof(PieceType), reader.ReadElementContentAsString());
                        var def = data.ResourceDrops.Find(def1 => def1.Key == key);
                        probabilities = def.Variants;
                        break;
                    case "ResourceType":
                        if (probabilities == null)
                            break;
                        var rType = (CurrencyType)Enum.Parse(typeof(CurrencyType), reader.ReadElementContentAsString());
                        probability = probabilities.Find(probability1 => probability1.ResourceType == rType);
                        break;
                    case "Probability":
                        if (probability == null)
                            break;
                        probability.Probability = reader.ReadElementContentAsInt();
                        break;
                    case "AmountFrom":
                        if (probability == null)
                            break;
                        probability.AmountFrom = reader.ReadElementContentAsInt();
                        break;
                    case "AmountTo":
                        if (probability == null)
                            break;
                        probability.AmountTo = reader.ReadElementContentAsInt();
                        break;
                }
            }
            else
            {
                switch (reader.Name)
                {
                    // The end of one definition resets both selections, so the next Key starts
                    // clean.
                    case "ResourceDropProbabilityDef":
                        probabilities = null;
                        probability = null;
                        break;
                    case "ResourceDrops":
                        return;
                }
            }
        }
    }

    /// <summary>
    /// MatchCount must come before Rewards. Rewards then updates the SuperMatchBonuses entry with
    /// that count through PricesParser, which consumes everything up to the Rewards end tag. If no
    /// entry matches, the Rewards children stay in this loop and are ignored, since Currency and
    /// Amount have no case here.
    /// </summary>
    private static void SuperMatchBonusesParser(GameData data, XmlReader reader)
    {
        var matchCount = 0;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "MatchCount":
                        matchCount = reader.ReadElementContentAsInt();
                        break;
                    case "Rewards":
                        MatchBonusData bonusData = data.SuperMatchBonuses.Find(data1 => data1.MatchCount == matchCount);
                        if (bonusData == null)
                            break;
                        PricesParser(bonusData.Rewards, reader, "Rewards");
                        // Reset to 0 so a later Rewards without its own MatchCount targets count 0
                        // rather than the previous count.
                        matchCount = 0;
                        break;
                }
            }
            else if (reader.Name == SUPER_MATCH_BONUSES_KEY)
                return;
        }
    }

    /// <summary>
    /// Same flow as the super match bonuses, keyed by a string. Key names the QuestsPrices entry,
    /// and the following Prices section is merged into that entry's price list; questKey returns to
    /// empty after each use.
    /// </summary>
    private static void QuestsPricesParser(GameData data, XmlReader reader)
    {
        var questKey = string.Empty;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "Key":
                        questKey = reader.ReadElementContentAsString();
                        break;
                    case "Prices":
                        var containerData = data.QuestsPrices.Find(data1 => data1.Key == questKey);
                        if (containerData == null)
                            break;
                        PricesParser(containerData.Prices, reader, "Prices");
                        questKey = string.Empty;
                        break;
                }
            }
            else if (reader.Name == QUESTS_PRICES_KEY)
                return;
        }
    }

    /// <summary>
    /// Inside each ProductData, the first Title picks every product with that title and gathers all
    /// their purchases into one list. Each later Title selects one purchase from that list by its
    /// own title, and the Price and Purchase elements after it update that purchase. Example: a
    /// block titled A with purchases A1 and A2 gathers A's purchases, A1 selects that purchase and
    /// its prices are read, then A2 switches the selection.
    /// </summary>
    private static void ProductsParser(GameData data, XmlReader reader)
    {
        var isProductsStarted = false;
        List<PurchaseData> purchases = null;
        PurchaseData currentPurchaseData = null;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    // Title elements outside a ProductData are ignored through this flag.
                    case "ProductData":
                        isProductsStarted = true;
                        break;
                    case "Title":
                        if (!isProductsStarted)
                            break;
                        string title = reader.ReadElementContentAsString();
                        // purchases is null only for the first Title of a block, which is what
                        // marks that Title as a product title rather than a purchase title.
                        if (purchases == null)
                        {
                            var products = data.Products.FindAll(product => product.Title == title);
                            purchases = new List<PurchaseData>();
                            foreach (var product in products)
                                purchases.AddRange(product.Purchases);
                        }
                        else
                            currentPurchaseData = purchases.Find(purchase => purchase.Title == title);
                        break;
                    case PRICE_KEY:
                        if (currentPurchaseData == null)
                            break;
                        // PriceParser returns a new Price only when the file's currency equals the
                        // stored one, so the file can change a purchase's amount but not its
                        // currency.
                        currentPurchaseData.Price = PriceParser(currentPurchaseData.Price, reader, PRICE_KEY);
                        break;
                    case PURCHASE_KEY:
                        if (currentPurchaseData == null)
                            break;
                        currentPurchaseData.Purchase = PriceParser(currentPurchaseData.Purchase, reader, PURCHASE_KEY);
                        break;
                }
            }
            else
            {
                switch (reader.Name)
                {
                    // Closing a ProductData clears the flag, the gathered list and the selection,
                    // so the next block's first Title is again read as a product title.
                    case "ProductData":
                        isProductsStarted = false;
                        purchases = null;
                        currentPurchaseData = null;
                        break;
                    case PRODUCTS_KEY:
                        return;
                }
            }
        }
    }

    /// <summary>
    /// In each PackData block, Title selects the pack with that title, and its Purchases section is
    /// merged into the pack's price list by PricesParser. A Title outside a PackData is ignored.
    /// </summary>
    private static void PacksParser(GameData data, XmlReader reader)
    {
        var isPackStarted = false;
        PackData packData = null;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "PackData":
                        isPackStarted = true;
                        break;
                    case "Title":
                        if (!isPackStarted)
                            break;
                        string title = reader.ReadElementContentAsString();
                        packData = data.Packs.Find(pData => pData.Title == title);
                        break;
                    case "Purchases":
                        if (packData == null)
                            break;
                        PricesParser(packData.Purchases, reader, "Purchases");
                        break;
                }
            }
            else
            {
                switch (reader.Name)
                {
                    case "PackData":
                        isPackStarted = false;
                        packData = null;
                        break;
                    case PACKS_KEY:
                        return;
                }
            }
        }
    }
    
    /// <summary>
    /// Searches only the purchases of the first entry in Offers, which therefore must hold at least
    /// one entry or the indexer throws. Each PurchaseData block selects a purchase by Title and
    /// updates its Price and Purchase as ProductsParser does.
    /// </summary>
    private static void OffersParser(GameData data, XmlReader reader)
    {
        var isOffersStarted = false;
        PurchaseData purchaseData = null;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "PurchaseData":
                        isOffersStarted = true;
                        break;
                    case "Title":
                        if (!isOffersStarted)
                            break;
                        string title = reader.ReadElementContentAsString();
                        purchaseData = data.Offers[0].Purchases.Find(pData => pData.Title == title);
                        break;
                    case PRICE_KEY:
                        if (purchaseData == null)
                            break;
                        purchaseData.Price = PriceParser(purchaseData.Price, reader, PRICE_KEY);
                        break;
                    case PURCHASE_KEY:
                        if (purchaseData == null)
                            break;
                        purchaseData.Purchase = PriceParser(purchaseData.Purchase, reader, PURCHASE_KEY);
                        break;
                }
            }
            else
            {
                switch (reader.Name)
                {
                    // Ending a PurchaseData clears the selection, so a stray Price is not applied
                    // to the previous purchase.
                    case "PurchaseData":
                        isOffersStarted = false;
                        purchaseData = null;
                        break;
                    case OFFERS_KEY:
                        return;
                }
            }
        }
    }

    /// <summary>
    /// Updates a list of prices: each Currency then Amount pair replaces the entry with that
    /// currency by a new Price carrying the file's amount. Currencies absent from the list are
    /// skipped, so the list's set of currencies never changes. Example: [Coin 10, Life 1] with the
    /// pair Coin 25 becomes [Coin 25, Life 1]. Returning on exitKey lets one helper serve Rewards,
    /// Prices and Purchases.
    /// </summary>
    private static void PricesParser(List<Price> prices, XmlReader reader, string exitKey)
    {
        var currency = CurrencyType.Unknown;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "Currency":
                        currency = (CurrencyType) Enum.Parse(typeof(CurrencyType), reader.ReadElementContentAsString());
                        break;
                    case "Amount":
                        // An Amount with no pending currency is skipped without being read.
                        if (currency == CurrencyType.Unknown)
                            continue;
                        var index = prices.FindIndex(price => price.Currency == currency);
                        // The new Price is assigned back by index. When no entry matches, the
                        // Amount text is left unread and is passed over by the next Read.
                        if (index != -1)
                            prices[index] = new Price { Currency = currency, Amount = reader.ReadElementContentAsInt() };
                        currency = CurrencyType.Unknown;
                        break;
                }
            }
            else if (reader.Name == exitKey)
                return;
        }
    }

    /// <summary>
    /// Single-value counterpart of PricesParser: returns the given price, replaced only if a
    /// Currency and Amount pair names the same currency. Example: stored Coin 100 with file Coin
    /// 120 returns Coin 120, while file Life 3 leaves Coin 100. Running out of input before exitKey
    /// also returns the current value.
    /// </summary>
    private static Price PriceParser(Price price, XmlReader reader, string exitKey)
    {
        var currency = CurrencyType.Unknown;
        while (reader.Read())
        {
            if (reader.IsStartElement())
            {
                switch (reader.Name)
                {
                    case "Currency":
                        currency = (CurrencyType) Enum.Parse(typeof(CurrencyType), reader.ReadElementContentAsString());
                        break;
                    case "Amount":
                        if (currency == CurrencyType.Unknown || price.Currency != currency)
                            continue;
                        price = new Price {Currency = currency, Amount = reader.ReadElementContentAsInt()};
                        currency = CurrencyType.Unknown;
                        break;
                }
            }
            else if (reader.Name == exitKey)
                return price;
        }
        return price;
    }
}
