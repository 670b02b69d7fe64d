// Stands in for the Unity engine's UnityEngine.SystemInfo and Caching (the device facts the game asks for).
namespace UnityEngine
{
    public static class SystemInfo
    {
        // Megabytes; enough for the game to pick its full-HD graphics pack.
        public static int systemMemorySize
        {
            get { return 2048; }
        }
    }

    public static class Caching
    {
        // Nothing is cached: bundles are read from their folders each time.
        public static bool CleanCache()
        {
            return true;
        }
    }
}
