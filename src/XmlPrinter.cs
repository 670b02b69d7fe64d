/*
 * Reformats an XML string with indentation and returns an empty string when the input cannot be
 * parsed.
 */
using System.IO;
using System.Text;
using System.Xml;

public static class XmlPrinter
{
    public static string Ident(string xml)
    {
        string result = string.Empty;
        MemoryStream stream = new MemoryStream();
        XmlTextWriter writer = new XmlTextWriter(stream, Encoding.Unicode);
        XmlDocument document = new XmlDocument();
        // With no resolver set, external resources that the document references are not fetched.
        document.XmlResolver = null;

        try
        {
            document.LoadXml(xml);
            writer.Formatting = Formatting.Indented;

            document.WriteContentTo(writer);
            writer.Flush();
            stream.Flush();

            // The stream is rewound so the reader reads back everything the writer flushed.
            stream.Position = 0;

            StreamReader reader = new StreamReader(stream);
            string formatted = reader.ReadToEnd();
            result = formatted;
        }
        catch(XmlException)
        {
        }

        // Closing happens after both the success path and the parse-failure path.
        stream.Close();
        writer.Close();

        return result;
    }
}
