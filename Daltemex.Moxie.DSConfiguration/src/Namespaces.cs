// 078's files name these namespaces in using directives but call nothing in them; no part of the suite holds
// them, so each holds only this marker, which lets the directives resolve.
namespace Daltemex.Backbone.Data
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Backbone.Log
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.LoginLibrary
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.EnterpriseLibrary
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.EnterpriseLibrary.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.EnterpriseLibrary.Db
{
    internal static class NamespaceMarker
    {
    }
}
