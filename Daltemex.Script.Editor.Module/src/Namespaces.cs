// MainContentControl names this namespace in a using directive but calls nothing in it; no part
// holds it. This marker lets the directive resolve.
namespace Daltemex.Script.Client
{
    internal static class NamespaceMarker
    {
    }
}
