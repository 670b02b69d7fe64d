using System.Text;

/// <summary>
/// Text of the data files. They ship as plain XML, so GetString only reads UTF-8 (dropping a byte
/// order mark) and Decrypt/Encrypt hand their text back unchanged; null stays null.
/// </summary>
public static class CipherUtility
{
    public static string GetString(byte[] bytes)
    {
        if (bytes == null)
        {
            return null;
        }
        var text = Encoding.UTF8.GetString(bytes);
        return text.Length > 0 && text[0] == '\uFEFF' ? text.Substring(1) : text;
    }

    public static string Decrypt(string text)
    {
        return text;
    }

    public static string Encrypt(string text)
    {
        return text;
    }
}
