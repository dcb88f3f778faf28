/*
 * Contract for checking that named SQL objects of one type exist, with missing names and errors
 * reported separately.
 */
namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Validation
{
    public interface IDbObjectVerifier
    {
        bool TryVerifyObjectsExists(string sqlConnectionString, SqlObjectType sqlObjectType, string[] objectNameList, out string[] missingObjectsName, out string[] errors);
    }
}
