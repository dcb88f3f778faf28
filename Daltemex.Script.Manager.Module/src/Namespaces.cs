// The module's files name these namespaces in using directives but call nothing in them; each holds only this
// marker, which lets the directives resolve.
namespace Daltemex.Api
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

namespace Daltemex.PlayerView.Common.Dialogs.Api
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Script.PropertyGridServices
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Script.InfoProviders
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Script.PropertyGridProviders
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Scriptor
{
    internal static class NamespaceMarker
    {
    }
}
