// The module's files name these namespaces in using directives (and an alias of BackboneManager) but call
// nothing in them; each holds only this marker, which lets the directives resolve.
namespace Daltemex.Shared
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Shared.Guids
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Data.Object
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

namespace Daltemex.BackboneShared
{
    internal static class BackboneManager
    {
    }
}
