// Stands in for the Unity engine: Gizmos (editor drawing) and Graphics.Blit; nothing is drawn headless.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest) { }
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }
}
