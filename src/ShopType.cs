/// <summary>
/// The shop layouts DialogShop opens. The names, lower-cased, are analytics keys ("crystal",
/// "lightning", "john").
/// </summary>
public enum ShopType
{
    All,
    Coin,
    Crystal,
    CrystalForTutorial,
    Lightning,
    John,
    Life,
    OutOfCells,
    OutOfMoves
}
