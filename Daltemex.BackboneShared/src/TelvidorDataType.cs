/*
 * Integer codes numbered 1 through 23, with no gaps or repeats, one for each named Telvidor data
 * kind. They are compile-time constants, so code in other assemblies has the numbers built in when
 * it is compiled: renumbering requires rebuilding that code, and a new kind should take the next
 * unused number.
 */
using Daltemex.Common;

namespace Daltemex.BackboneShared
{
  public class TelvidorDataType
  {
    #region GUID Data Types
    public const int TelvidorStringGuid = 1;
    public const int TelvidorStringCollectionGuid = 2;
    public const int TelvidorCommandGuid = 3;
    public const int TelvidorContractGuid = 4;
    public const int TelvidorFileGuid = 5;
    public const int TelvidorCollectorGuid = 6;
    public const int TelvidorCollection = 7;
    public const int TelvidorSnapShotCollection = 8;
    public const int TelvidorPublishCollection = 9;
    public const int TelvidorUpdateCollection = 10;
    public const int TelvidorHeartbeat = 11;
    public const int TelvidorSheet = 12;
    public const int TelvidorDynamicList = 13;
    public const int TelvidorLogMessage = 14;
    public const int TelvidorLogList = 15;
    public const int TelvidorPermissionSnapShot = 16;
    public const int TelvidorLocalDataSettings = 17;
    public const int TelvidorAckNackGuid = 18;
    public const int TelvidorSubscribe = 19;
    public const int TelvidorRoute = 20;
    public const int TelvidorBatchResponse = 21;
    public const int TelvidorPlayerIDBatchResponse = 22;
    public const int TelvidorPlayerIDBatchRequest = 23;
    #endregion
  }
}
