/*
 * Kinds of requested change: create, update or delete.
 */
namespace Daltemex.MapBuilder
{
    internal enum RequestedAction
    {
        RequestCreate,
        RequestUpdate,
        RequestDelete
    }
}
