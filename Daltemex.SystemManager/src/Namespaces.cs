// The module's files name these namespaces in using directives but call nothing in them; each holds only this
// marker, which lets the directives resolve.
namespace OLocalization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.PlayerView.Common.Server
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.ModuleFramework.LandeLiaService
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.IdTypeConstants
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.SystemManager.Common.Services
{
    internal static class NamespaceMarker
    {
    }
}
