/// <summary>
/// Unknown is 0, and Special to Rebuildable take 1 to 6 in written order.
/// </summary>
public enum PieceBehaviour
{
    Unknown,
    Special,
    Static,
    Walking /*куда идет*/,
    Teleporting /*куда телепортируется*/,
    Growing /*на что заменяется*/,
    Rebuildable
}
