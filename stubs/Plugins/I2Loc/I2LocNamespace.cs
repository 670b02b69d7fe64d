// Stands in for I2 Localization's namespace I2.Loc, which the game imports but from which it uses nothing:
// a namespace exists in a referenced assembly only when it holds a type, hence this empty one.
namespace I2.Loc
{
    public static class I2LocNamespace
    {
    }
}
