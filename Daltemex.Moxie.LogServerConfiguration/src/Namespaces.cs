// Namespaces that 060's files name in using directives only (from other versions of the tool): each holds
// only this marker, which lets the directives resolve.
namespace Daltemex.Moxie.ContentLogging.Configuration.Constants
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Moxie.ContentLogging.Configuration.Database.SchemaHandlers
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Moxie.Common.Certificates
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Moxie.Serialization.Interfaces
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Common.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Moxie.Diagnostics
{
    internal static class NamespaceMarker
    {
    }
}
