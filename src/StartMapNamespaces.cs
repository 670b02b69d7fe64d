// Namespaces that start-up and map files import but take no type from (analytics, localisation,
// extension and view helpers of the studio's other projects). Declaring them is enough for those
// using directives to compile.
namespace Game.Analytics
{
}

namespace Localization
{
}

namespace Extensions
{
}

namespace Assets.Scripts.Views
{
}
