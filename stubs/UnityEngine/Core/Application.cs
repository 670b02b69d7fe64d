// Stands in for the Unity engine's UnityEngine.Application (scene loading, paths, platform, log callbacks)
// and its RuntimePlatform enum. The game runs as in the editor's play mode on its Android target.
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        private static LogCallback s_logCallback;
        private static string s_dataPath;

        public static bool isPlaying
        {
            get { return true; }
        }

        public static bool isEditor
        {
            get { return true; }
        }

        // The game's build target (its UNITY_ANDROID build), which is what it reports to its backend.
        public static RuntimePlatform platform
        {
            // Always Android here, though isEditor is true; in the Unity editor this reports the
            // editor's own platform, such as WindowsEditor.
            get { return RuntimePlatform.Android; }
        }

        public static bool runInBackground { get; set; }

        public static string persistentDataPath
        {
            // Taken from GAME_DATA_DIR or a temp folder and created on every read; Unity gives a
            // fixed per-platform folder instead.
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Path.GetTempPath(), "game-data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // The checkout's src/ folder: the one holding src/Game.csproj, found upwards from the current
        // directory or the program's folder.
        public static string dataPath
        {
            get { return s_dataPath ?? (s_dataPath = FindDataPath()); }
        }

        public static string streamingAssetsPath
        {
            get { return Path.GetFullPath(Path.Combine(dataPath, "..", "StreamingAssets")); }
        }

        public static string loadedLevelName
        {
            get { return Scenes.LoadedName; }
        }

        public static int loadedLevel
        {
            get { return Scenes.LoadedIndex; }
        }

        public static void LoadLevel(string name)
        {
            Scenes.Request(name, false);
        }

        public static void LoadLevel(int index)
        {
            Scenes.Request(Scenes.NameOf(index), false);
        }

        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return Scenes.Request(levelName, false);
        }

        public static AsyncOperation LoadLevelAsync(int index)
        {
            return Scenes.Request(Scenes.NameOf(index), false);
        }

        public static AsyncOperation LoadLevelAdditiveAsync(string levelName)
        {
            return Scenes.Request(levelName, true);
        }

        public static void Quit()
        {
            // Ignored, as in the editor's play mode.
            Debug.Log("Application.Quit");
        }

        public static void RegisterLogCallback(LogCallback handler)
        {
            if (s_logCallback != null)
            {
                Debug.MessageLogged -= HandOn;
            }
            s_logCallback = handler;
            if (handler != null)
            {
                Debug.MessageLogged += HandOn;
            }
        }

        private static void HandOn(string condition, string stackTrace, LogType type)
        {
            LogCallback callback = s_logCallback;
            if (callback != null)
            {
                callback(condition, stackTrace, type);
            }
        }

        private static string FindDataPath()
        {
            foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
            {
                for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                {
                    if (File.Exists(Path.Combine(dir.FullName, "src", "Game.csproj")))
                    {
                        return Path.Combine(dir.FullName, "src").Replace('\\', '/');
                    }
                }
            }
            return Path.Combine(Directory.GetCurrentDirectory(), "src").Replace('\\', '/');
        }
    }
}
