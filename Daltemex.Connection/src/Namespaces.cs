// The programs name these namespaces of the connection library in using directives but call
// nothing in them; each holds only this marker, which lets the directives resolve.
namespace Connection
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Connection.Agent
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Connection.Legacy
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Connection.Core.Base
{
    internal static class NamespaceMarker
    {
    }
}

namespace Daltemex.Connection.Core.Jobs
{
    internal static class NamespaceMarker
    {
    }
}
