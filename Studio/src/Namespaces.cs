// The Studio's files name these namespaces in using directives but call nothing in them; each holds only
// this marker, which lets the directives resolve.
namespace Daltemex.Studio.Export
{
    /// <summary>
    /// Being static, a marker cannot be instantiated. Being internal, it adds no public type. The
    /// same class name repeats without clashing because each full name differs.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Studio.Import
{
    /// <summary>
    /// Deleting a marker breaks the build for every using directive of that namespace, unless some
    /// other type declares it.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Studio.InfoDetail
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Studio.LogView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Studio.ProjectView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Studio.ToolboxView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Studio.RegistryAccess
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Studio.SimplifiedUi.Mediators
{
    /// <summary>
    /// Declaring this nested namespace also brings Daltemex.Studio.SimplifiedUi into being.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Dialog
{
    /// <summary>
    /// The namespaces from here on sit outside Daltemex.Studio, yet this assembly still declares
    /// them.
    /// </summary>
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

namespace Daltemex.Service
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Export
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Import
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.TransferView
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Backbone.Managers
{
    /// <summary>
    /// This declaration also brings Daltemex.Backbone into being.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Login.Helpers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Splash.Classes
{
    internal static class NamespaceMarker
    {
    }
}
