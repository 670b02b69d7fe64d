// Stands in for the Unity engine's UnityEngine.Screen: a fixed portrait screen (the game's reference is 640x960).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get; internal set; } = 640;
        public static int height { get; internal set; } = 960;
    }
}
