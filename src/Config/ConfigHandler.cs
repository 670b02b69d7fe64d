/*
 * Wraps a Container with loading and saving. Text comes in through LoadFromString or LoadFromFile,
 * is optionally decrypted, parsed as XML and deserialized into a fresh container. Saving
 * serializes the container under a "config" root, optionally encrypts it, and stores it through
 * PlayerPrefsFileSystem. The handler subscribes to its container's change event, so with AutoSave
 * on and a file path known every change triggers Save; m_filePath is set by LoadFromFile or
 * SaveToFile, and Save needs it.
 */
using System;
using System.Xml.Linq;

namespace Config
{
    public class ConfigHandler
    {
        /// <summary>
        /// When true, stored text is decrypted on load and encrypted on save with CipherUtility.
        /// </summary>
        public readonly bool Encoded;
        public readonly bool AutoSave;
        
        Container m_data;
        const string m_name = "config";
        string m_filePath = string.Empty;

        public ConfigHandler(bool encoded, bool autosave = false)
        {
            Encoded = encoded;
            AutoSave = autosave;
            m_data = new Container();
            m_data.OnContainerContentChanged += OnContainerContentChanged;
        }
        
        public Container Data
        {
            get { return m_data; }
            // A container assigned here is not subscribed by the handler, so AutoSave follows only
            // containers created in the constructor or in LoadFromString.
            set { m_data = value; }
        }

        public string FilePath
        {
            get { return m_filePath; }
            set { m_filePath = value; }
        }
        
        public bool LoadFromString(string s)
        {
            // The old container is dropped first, so a failed parse leaves an empty container in
            // Data rather than the previous contents.
            m_data = new Container();
            XDocument xdoc;
            try
            {
                xdoc = XDocument.Parse(Encoded ? CipherUtility.Decrypt(s) : s);
                m_data.Deserialize(xdoc.Root);
                // Subscribing after Deserialize means any change events raised while filling the
                // container do not reach the handler.
                m_data.OnContainerContentChanged += OnContainerContentChanged;
                return true;
            }
            catch (Exception e)
            {
                // The empty container is still subscribed so that later edits can autosave.
                m_data.OnContainerContentChanged += OnContainerContentChanged;
                Sellevo.Core.Logger.LogErrorFormat("Can't load config (path: '{0}') error: {1}\n {2} ", m_filePath, e.Message, e.StackTrace);
            }
            return false;
        }

        private void OnContainerContentChanged(string name)
        {
            if (AutoSave && !string.IsNullOrEmpty(m_filePath))
                Save();
        }
        
        public bool LoadFromFile(string fullFilePath)
        {
            if (!PlayerPrefsFileSystem.Instance.IsFileExists(fullFilePath)) 
            {
                Sellevo.Core.Logger.LogErrorFormat("Can't load config: '{0}' - file not exists.", fullFilePath);
                return false;
            }
            // The path is recorded before reading, so even a failed parse leaves this file as the
            // target for Save.
            m_filePath = fullFilePath;
            var result = PlayerPrefsFileSystem.Instance.LoadFromFile(m_filePath);
            if (string.IsNullOrEmpty(result))
            {
                Sellevo.Core.Logger.LogErrorFormat("Can't load config: '{0}' - file empty.", fullFilePath);
                return false;
            }
            return LoadFromString(result);
        }

        public override string ToString()
        {
            var serialized = m_data.Serialize(m_name);
            return serialized;
        }

        public bool SaveToFile(string fullFilePath)
        {
            // With Encoded false the stored text is exactly the XML from ToString; with it true,
            // the stored text is the encrypted form of that XML.
            string serializeData = Encoded ?  CipherUtility.Encrypt(ToString()) : ToString() ;
            
            m_filePath = fullFilePath;
            return PlayerPrefsFileSystem.Instance.SaveToFile(fullFilePath, serializeData);
        }

        public bool Save()
        {
            if (!string.IsNullOrEmpty(m_filePath))
                return SaveToFile(m_filePath);
            
            // Reached when no file was loaded or saved yet. Autosave never lands here, because
            // OnContainerContentChanged checks the path first.
            throw new Exception("Filename is not specified!");
        }
    }
}
