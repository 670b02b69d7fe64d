/*
 * Holds a lazily created singleton whose Data container stores user progress. It points that
 * singleton at a file, which is loaded if present or created by saving otherwise.
 */
namespace Config
{
    public class UserManager : ConfigHandler
    {
        public const string DEFAULT_FILE_PATH = "progress.xml";

        private static UserManager s_instance;

        private UserManager() : base(false, true)
        {
        }

        private static string m_filePath = DEFAULT_FILE_PATH;

        /// <summary>
        /// Needs s_instance to be set already; both public loaders read Instance first to ensure
        /// that.
        /// </summary>
        private static void Reload()
        {
            if(PlayerPrefsFileSystem.Instance.IsFileExists(m_filePath))
            {
                s_instance.LoadFromFile(m_filePath);
            }
            else
            {
                // With no file yet, the path is assigned and Save writes the current data, which
                // creates the file.
                s_instance.FilePath = m_filePath;
                s_instance.Save();
            }
        }

        public static Container Instance
        {
            get
            {
                if(s_instance == null)
                {
                    s_instance = new UserManager();
                }
                return s_instance.Data;
            }
        }

        /// <summary>
        /// m_filePath is static and survives this call; the next Instance access builds a new,
        /// unloaded object.
        /// </summary>
        public static void Destroy()
        {
            s_instance = null;
        }

        public static void SetFilePathAndLoad(string path)
        {
            Container data = Instance;
            m_filePath = path;
            Reload();
        }

        public static void SetDefaultFilePathAndLoad()
        {
            Container data = Instance;
            m_filePath = DEFAULT_FILE_PATH;
            Reload();
        }
    }
}
