/// <summary>
/// None is zero; the four cheers follow as one through four.
/// </summary>
public enum CheerType
{
    None = 0,
    Amazing,
    Great,
    Perfect,
    Splendid
}
