/*
 * Internal enumeration of status schema versions with explicit integer values, where None is zero.
 */
namespace Daltemex.Moxie.LogServer.Database.Management.Schema
{
    enum StatusSchemaVersion
    {
        None = 0,
        DaltemexLog610StatusRtm = 6010,
        DaltemexLog611StatusRtm = 6011,
        DaltemexLog708StatusRtm = 7008
    }
}
