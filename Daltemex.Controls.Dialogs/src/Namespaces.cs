// The files of 077 and 059 name these namespaces in using directives but call nothing in them; each holds only
// this marker, which lets the directives resolve.
namespace Daltemex.Common.ExtensionMethods
{
    /// <summary>
    /// Static and internal, so it cannot be created or inherited and is visible only inside this
    /// assembly; it adds no behavior for callers.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Common.Logging
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Common.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Common.Support
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Common.Interfaces.Controls
{
    /// <summary>
    /// A namespace newly named by those using directives needs its own marker of this same shape.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Common.Localization
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Common.Interop
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Common.Core
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Data.Extensions
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Data.Utilities
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Data.DataModels
{
    /// <summary>
    /// Without a type declared in it somewhere, a using directive that names this namespace fails
    /// to compile.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Data.CommonModels
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Data.SpecialModels
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.BackboneShared.Controls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.BackboneShared.Platform
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.BackboneShared.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.BackboneShared.Resources
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Interface
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Metadata.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Controls.Controls
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Controls.BaseFormHelper
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Controls.Views
{
    internal static class NamespaceMarker
    {
    }
}

namespace DialogControl
{
    /// <summary>
    /// DialogControl is a top-level namespace outside Daltemex, and its marker works like the
    /// others.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Data.Model
{
    /// <summary>
    /// Every marker has the same name without collision, because each sits in its own namespace.
    /// </summary>
    internal static class NamespaceMarker
    {
    }
}
