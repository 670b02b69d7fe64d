// Stands in for spine-unity's namespace Spine.Unity, which the game imports but from which it uses nothing:
// a namespace exists in a referenced assembly only when it holds a type, hence this empty one.
namespace Spine.Unity
{
    public static class SpineUnityNamespace
    {
    }
}
