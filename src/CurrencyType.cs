/*
 * Assigns every currency an explicit integer code from 0 to 34, so each name keeps its number
 * regardless of member order.
 */
using UnityEngine;

/// <summary>
/// КОДЫ ВАЛЮТ ИЗ БАЗЫ ДАННЫХ
/// </summary>
public enum CurrencyType
{
    /// <summary>
    /// Unknown is 0, so an unset or default CurrencyType field reads as Unknown rather than Coin.
    /// </summary>
    Unknown                  = 0,
    Coin                     = 1,
    RedCrystal               = 2,
    GreenCrystal             = 3,
    Wood                     = 4,
    Iron                     = 5,
    Arrow                    = 6,
    SpecialHammer            = 7,
    SpecialHoney             = 8,
    Energy                   = 9,
    SpecialScissors          = 10,
    SpecialWindMillBlades    = 11,
    SpecialAnvil             = 12,
    Flower                   = 13,
    SpecialBee               = 14,
    SpecialStone             = 15,
    SpecialWater             = 16,
    SpecialCrop              = 17,
    SpecialFlour             = 18,
    SpecialBread             = 19,
    SpecialShipPart1         = 20,
    SpecialShipPart2         = 21,
    SpecialShipPart3         = 22,
    PgotCrystal              = 23,
    PgotSaw                  = 24,
    SpecialWellStone         = 25,
    SpecialCannonBall        = 26,
    SpecialSoldier           = 27,
    Life                     = 28,
    SpecialCloth             = 29,
    SpecialBakery            = 30,
    PgotJohn                 = 31,
    SpecialMapPart           = 32,
    SpecialBulb              = 33,
    /// <summary>
    /// Codes run without gaps from 1 to 34; changing a number alters which currency any stored
    /// integer denotes, and casting an unlisted integer still yields a CurrencyType.
    /// </summary>
    SpecialBear              = 34,
}
