/*
 * Holds the signed-in user's identity and tokens and persists them as XML in User.xml through
 * PlayerPrefsFileSystem. XmlSerialierHelper turns objects into indented XML without a declaration
 * or namespace attributes and back again, treating null or empty input as null. User is created
 * only through its static factories, which either load the saved file or start blank, and
 * SaveToConfig overwrites the file with the current values.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Sellevo.Core;
using UnityEngine;
using Logger = Sellevo.Core.Logger;

namespace Social
{
    public static class XmlSerialierHelper
    {
        /// <summary>
        /// The output is indented and has no leading XML declaration.
        /// </summary>
        private static readonly XmlWriterSettings WriterSettings = new XmlWriterSettings
        {
            OmitXmlDeclaration = true,
            Indent = true,
        };

        /// <summary>
        /// A single empty prefix-and-namespace pair stops the serializer from adding the xsi and
        /// xsd namespace attributes to the root element.
        /// </summary>
        private static readonly XmlSerializerNamespaces Namespaces =
            new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty, string.Empty), });

        /// <summary>
        /// Null input gives null rather than an empty document.
        /// </summary>
        public static string Serialize(object obj)
        {
            if (obj == null)
            {
                return null;
            }
            return DoSerialize(obj);
        }

        private static string DoSerialize(object obj)
        {
            using (var ms = new MemoryStream())
            {
                using (var writer = XmlWriter.Create(ms, WriterSettings))
                {
                    // The serializer is built from the runtime type, so a derived object is
                    // written with its own members.
                    var serializer = new XmlSerializer(obj.GetType());
                    serializer.Serialize(writer, obj, Namespaces);
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }

        /// <summary>
        /// Null or empty text gives null; text that is not valid XML for T makes XmlSerializer
        /// throw InvalidOperationException.
        /// </summary>
        public static T Deserialize<T>(string data) where T : class
        {
            if (string.IsNullOrEmpty(data))
            {
                return null;
            }
            return DoDeserialize<T>(data);
        }

        private static T DoDeserialize<T>(string data) where T : class
        {
            using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(data)))
            {
                var serializer = new XmlSerializer(typeof(T));
                return (T)serializer.Deserialize(ms);
            }
        }
    }

    /// <summary>
    /// A StringWriter that reports UTF-8 without a byte-order mark as its Encoding, which is the
    /// encoding an XmlWriter built on it declares.
    /// </summary>
    public class Utf8StringWriter : StringWriter
    {
        public override Encoding Encoding
        {
            get
            {
                return new UTF8Encoding(false);
            }
        }
    }

    /// <summary>
    /// XmlSerializer writes public read/write properties, so the saved XML has one element per
    /// property below, Email included; the attributes on the private fields do not change that.
    /// </summary>
    [XmlRoot("User")]
    public class User
    {
        [XmlIgnore]
        private static readonly string FILE_PATH = "User.xml";

        #region Private users data

        [XmlElement]
        private string m_id;

        [XmlElement]
        private string m_socialToken;

        [XmlElement]
        private string m_backendToken;

        [XmlElement]
        private string m_name;

        [XmlElement]
        private string m_facebookId;

        [XmlElement]
        private string m_supportId;

        [XmlElement]
        private LoginProvider m_loginProvider;

        [XmlIgnore]
        private string m_email;

        #endregion

        public string Id
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        public string SocialToken
        {
            get
            {
                return m_socialToken;
            }
            set
            {
                m_socialToken = value;
            }
        }

        public string BackendToken
        {
            get
            {
                return m_backendToken;
            }
            set
            {
                m_backendToken = value;
            }
        }

        public string Name
        {
            get
            {
                return m_name;
            }
            set
            {
                m_name = value;
            }
        }

        public string Email
        {
            get
            {
                return m_email;
            }
            set
            {
                m_email = value;
            }
        }

        public LoginProvider LoginProvider
        {
            get
            {
                return m_loginProvider;
            }
            set
            {
                m_loginProvider = value;
            }
        }

        public string FacebookId
        {
            get
            {
                return m_facebookId;
            }
            set
            {
                m_facebookId = value;
            }
        }

        public string SupportId
        {
            get
            {
                return m_supportId;
            }
            set
            {
                m_supportId = value;
            }
        }

        /// <summary>
        /// Private, so instances come only from CreateFromConfigIfExists and CreateNew.
        /// </summary>
        private User() { }

        private string Serialize()
        {
            return XmlSerialierHelper.Serialize(this);
        }

        /// <summary>
        /// Any failure falls back to a blank user. For example, an empty User.xml makes Deserialize
        /// return null, reading user.Id then throws NullReferenceException, and the catch leads to
        /// new User().
        /// </summary>
        public static User CreateFromConfigIfExists()
        {
            Logger.Log("User: CreateFromConfigIfExists");
            try
            {
                if (PlayerPrefsFileSystem.Instance.IsFileExists(FILE_PATH))
                {
                    var data = PlayerPrefsFileSystem.Instance.LoadFromFile(FILE_PATH);
                    var user = XmlSerialierHelper.Deserialize<User>(data);
                    Logger.Log("User: CreateFromConfigIfExists: user found: " + user.Id + " " + user.Name);
                    return user;
                }
            }
            catch (Exception)
            {
                Logger.Log("Error when load user config");
                Logger.Log("User: CreateFromConfigIfExists: no user, create new!");
            }
            return new User();
        }

        public static User CreateNew()
        {
            return new User();
        }

        /// <summary>
        /// Overwrites User.xml with all current values, so a blank user saved by ClearUser erases
        /// the previous login.
        /// </summary>
        public void SaveToConfig()
        {
            PlayerPrefsFileSystem.Instance.SaveToFile(FILE_PATH, Serialize());
        }
    }
}
