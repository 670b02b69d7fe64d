// Stands in for the Unity engine's UnityEngine.Resources (the game only asks it to drop unused assets).
namespace UnityEngine
{
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation operation = new AsyncOperation();
            operation.Finish();
            return operation;
        }
    }
}
