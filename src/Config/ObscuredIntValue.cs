using System.Globalization;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Config
{
    /// <summary>
    /// A whole number of the progress (the currencies are kept as ObscuredInt), read from its text: the
    /// value handler that a client-support field ("Config.ObscuredIntValue") names for a number.
    /// </summary>
    public class ObscuredIntValue : Value<ObscuredInt>
    {
        public override void Deserialize(string text)
        {
            m_value = int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
        }
    }
}
