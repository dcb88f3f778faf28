// Stand-in for the shared DevComponents WPF namespaces (not served by any registry): the product names these
// namespaces in using directives but calls nothing in them, so each holds only this marker, which lets the
// directives resolve.
namespace DevComponents.WpfShared
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevComponents.WpfControls
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevComponents.Collections
{
    internal static class NamespaceMarker
    {
    }
}
