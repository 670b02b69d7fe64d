// Stands in for the Anti-Cheat Toolkit's CodeStage.AntiCheat.ObscuredTypes.ObscuredFloat: a float kept
// encoded in memory. Here it holds the plain value and converts to and from float; in XML it is a number.
using System;
using System.Globalization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    [Serializable]
    public struct ObscuredFloat : IEquatable<ObscuredFloat>, IComparable<ObscuredFloat>, IFormattable, IXmlSerializable
    {
        private float m_value;

        private ObscuredFloat(float value)
        {
            m_value = value;
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.m_value;
        }

        public static bool operator ==(ObscuredFloat a, ObscuredFloat b)
        {
            return a.m_value == b.m_value;
        }

        public static bool operator !=(ObscuredFloat a, ObscuredFloat b)
        {
            return a.m_value != b.m_value;
        }

        public bool Equals(ObscuredFloat other)
        {
            return m_value.Equals(other.m_value);
        }

        public override bool Equals(object obj)
        {
            return obj is ObscuredFloat && Equals((ObscuredFloat)obj);
        }

        public override int GetHashCode()
        {
            return m_value.GetHashCode();
        }

        public int CompareTo(ObscuredFloat other)
        {
            return m_value.CompareTo(other.m_value);
        }

        public override string ToString()
        {
            return m_value.ToString();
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
            m_value = ObscuredNumberXml.Read<float>(reader);
        }

        void IXmlSerializable.WriteXml(XmlWriter writer)
        {
            writer.WriteString(m_value.ToString("R", CultureInfo.InvariantCulture));
        }
    }
}
