// Namespaces of the studio framework that game files import but take no type from. Declaring them
// is enough for those using directives to compile.
namespace Sellevo.Core.Configuration
{
}

namespace Sellevo.Core.Net
{
}

namespace Sellevo.Utils
{
}

namespace Sellevo.Std
{
}

namespace Sellevo.Graphics
{
}

namespace Sellevo.GameFramework
{
}

namespace Sellevo.Game
{
}
