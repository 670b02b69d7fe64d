/*
 * XML round-trip helpers built on XmlSerializer for type T.
 */
using System.IO;
using System.Xml.Serialization;

public static class SerializeExtension
{
	/// <summary>
	/// Returns object, so callers cast to T; a new serializer is built on every call.
	/// </summary>
	public static object DeserializeObject<T>(this string toDeserialize)
    {
    	XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
    	StringReader textReader = new StringReader(toDeserialize);

    	return xmlSerializer.Deserialize(textReader);
    }

    /// <summary>
    /// T is the static type, so typeof(T), not the runtime type, decides the root element and the
    /// members written.
    /// </summary>
    public static string SerializeObject<T>(this T toSerialize)
    {
	    XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));
	    StringWriter textWriter = new StringWriter();
	    
	    xmlSerializer.Serialize(textWriter, toSerialize);
	    return textWriter.ToString();
	}
}
