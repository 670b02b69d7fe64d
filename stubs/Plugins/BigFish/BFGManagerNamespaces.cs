// Stands in for the Big Fish SDK's namespaces BFGManager and Assets.BFGManager.BFGEnums, which the game
// imports but from which it uses nothing: a namespace exists in a referenced assembly only when it holds a
// type, hence these empty ones.
namespace BFGManager
{
    public static class BFGManagerNamespace
    {
    }
}

namespace Assets.BFGManager.BFGEnums
{
    public static class BFGEnumsNamespace
    {
    }
}
