// The modules name these namespaces of the module library in using directives but call nothing in
// them; each holds only this marker, which lets the directives resolve.
namespace Daltemex.Module.Support
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Module.Commands
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Module.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Module.Configuration
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Module.Client
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Module.ZoneModuleCommon
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Module.SettingsInterface
{
    internal static class NamespaceMarker
    {
    }
}
