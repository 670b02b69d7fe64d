/// <summary>
/// Where ConfigsCache looks for a data file: a TextAsset in the asset bundles, or "&lt;name&gt;.xml"
/// in a folder on disk.
/// </summary>
public enum SearchPathType
{
    UnityAssets,
    RegularFolder,
}
