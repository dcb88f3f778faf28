/*
 * Certificate store locations the code supports: the current user, which is zero, or the local
 * machine.
 */
namespace Daltemex.Common.Backbone.X509Certificates
{
    public enum SupportedCertStoreType
    {
        CurrentUser = 0,
        LocalMachine
    };
}
