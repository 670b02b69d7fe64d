// Namespace that tutorial files import but take no type from. Declaring it is enough for those
// using directives to compile.
namespace Assets.Scripts.EventHandling.Events
{
}
