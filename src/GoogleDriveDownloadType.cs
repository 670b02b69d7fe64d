/// <summary>
/// Two download formats; SpreadsheetAsTsv is zero and the default.
/// </summary>
public enum GoogleDriveDownloadType
{
    SpreadsheetAsTsv,
    Text
}
