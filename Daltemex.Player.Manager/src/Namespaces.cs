// The module's files name these namespaces in using directives but call nothing in them; each holds only this
// marker, which lets the directives resolve.
namespace Daltemex.Common.Common
{
    internal static class NamespaceMarker
    {
    }
}
