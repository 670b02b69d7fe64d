/// <summary>
/// The sheriff's bomb that falls on a marked cell ("GameBoard/CellsKillerBomb").
/// </summary>
public class CellsKillerBomb : CellsKillerMowItem
{
}
