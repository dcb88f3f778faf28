/*
 * The kinds of SQL object whose existence an IDbObjectVerifier can be asked to check.
 */
namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    public enum SqlObjectType
    {
        Table,
        View,
        StoredProcedure,
        UserDefinedScalarFunctions
    }
}
