/// <summary>
/// Kinds of map buildings. Names are stored in progress keys and read from GameData
/// (&lt;Type&gt;Castle&lt;/Type&gt;), so renaming one orphans saved data. None (0) means unset.
/// </summary>
public enum SpecialBuildingType
{
    None = 0,
    Building = 1,
    Castle = 2
}
