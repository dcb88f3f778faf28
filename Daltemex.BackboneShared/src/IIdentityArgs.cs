/*
 * Backbone request arguments that add an array of identities.
 */
namespace Daltemex.BackboneShared
{
    public interface IIdentityArgs : IBackboneArgs
    {
        IIdentity[] Identities { get; set; }
    }
}
