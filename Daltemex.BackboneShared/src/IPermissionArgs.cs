/*
 * Backbone request arguments that add an array of permission entries.
 */
namespace Daltemex.BackboneShared
{
    public interface IPermissionArgs : IBackboneArgs
    {
        PermissionEntry[] PermissionEntries { get; set; }
    }
}
