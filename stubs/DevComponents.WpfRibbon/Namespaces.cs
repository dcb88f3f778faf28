// Stand-in for the DevComponents library DevComponents.WpfRibbon (not served by any registry): the product
// names these namespaces of the ribbon library in using directives but calls nothing in them, so each holds
// only this marker, which lets the directives resolve.
namespace DevComponents.WpfRibbon.Editors
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevComponents.WpfRibbon.Localization
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevComponents.WpfRibbonHelpers
{
    internal static class NamespaceMarker
    {
    }
}

namespace DevComponents.Wpf.Ribbon
{
    internal static class NamespaceMarker
    {
    }
}
