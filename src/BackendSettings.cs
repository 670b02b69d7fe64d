/// <summary>
/// Plain struct of four string settings; each starts as null.
/// </summary>
public struct BackendSettings
{
    public string Host;
    public string Protocol;
    public string ClientPlatform;
    public string GameVersion;
}
