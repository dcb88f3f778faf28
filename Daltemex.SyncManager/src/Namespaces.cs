// The module's files name these namespaces in using directives but call nothing in them; each holds only this
// marker, which lets the directives resolve.
namespace Daltemex.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.UI
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Log
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Preferences
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.BackboneConfigData
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Data.Forms
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Controls.CustomControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Controls.ActionButtons
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Presentation.SettingsInterface
{
    internal static class NamespaceMarker
    {
    }
}
