// Stands in for the Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredInt: an int that the
// toolkit keeps encoded in memory. Here it holds the plain value and behaves exactly as an int
// (conversions both ways, ++/--, comparisons, ToString, equality); in XML it reads and writes as a number.
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredInt : IEquatable<ObscuredInt>, IComparable<ObscuredInt>, IComparable<int>, IComparable, IFormattable, IXmlSerializable
    {
        private int m_value;

        private ObscuredInt(int value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredInt(int value)
        {
            return new ObscuredInt(value);
        }

        public static implicit operator int(ObscuredInt value)
        {
            return value.m_value;
        }

        public static ObscuredInt operator ++(ObscuredInt value)
        {
            return new ObscuredInt(value.m_value + 1);
        }

        public static ObscuredInt operator --(ObscuredInt value)
        {
            return new ObscuredInt(value.m_value - 1);
        }

        public static bool operator ==(ObscuredInt a, ObscuredInt b)
        {
            return a.m_value == b.m_value;
        }

        public static bool operator !=(ObscuredInt a, ObscuredInt b)
        {
            return a.m_value != b.m_value;
        }

        public bool Equals(ObscuredInt other)
        {
            return m_value == other.m_value;
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredInt && Equals((ObscuredInt)obj);
        }

        public override int GetHashCode()
        {
            return m_value.GetHashCode();
        }

        public int CompareTo(ObscuredInt other)
        {
            return m_value.CompareTo(other.m_value);
        }

        public int CompareTo(int other)
        {
            return m_value.CompareTo(other);
        }

        public int CompareTo(object obj)
        {
            if (obj is ObscuredInt)
            {
                return CompareTo((ObscuredInt)obj);
            }
            return m_value.CompareTo(obj);
        }

        public override string ToString()
        {
            return m_value.ToString();
        }

        public string ToString(string format)
        {
            return m_value.ToString(format);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return m_value.ToString(format, provider);
        }

        XmlSchema IXmlSerializable.GetSchema()
        {
            return null;
        }

        void IXmlSerializable.ReadXml(XmlReader reader)
        {
            m_value = ObscuredNumberXml.Read<int>(reader);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(m_value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
