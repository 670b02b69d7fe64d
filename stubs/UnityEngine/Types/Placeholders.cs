// Stands in for the Unity engine: namespaces the game's scripts only import (using lines) and never use.
// One empty type each, so that the namespaces exist.
namespace UnityEngine.SceneManagement
{
    public static class SceneManagementPlaceholder
    {
    }
}

namespace UnityEngine.Assertions
{
    public static class AssertionsPlaceholder
    {
    }
}

namespace UnityEngine.Analytics
{
    public static class AnalyticsPlaceholder
    {
    }
}

namespace UnityEngine.Rendering
{
    public static class RenderingPlaceholder
    {
    }
}

namespace UnityEditor
{
    public static class UnityEditorPlaceholder
    {
    }
}
