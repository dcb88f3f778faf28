/*
 * Holds a locator reference: the original locator with its system metadata and data type, the
 * reference kind, the referenced item's full path, data type, existence and system metadata. The
 * constructor fixes all of these; HasViewPermission starts true and is the only value callers can
 * change afterwards.
 */
namespace Daltemex.BackboneShared
{
  public class TelvidorLocatorReferenceArgs
  {

    public int DataType { get; private set; }

    public bool Exists { get; private set; }

    public LocatorReferenceType LocatorReferenceType { get; private set; }

    public string OriginalLocator { get; private set; }

    public string OriginalLocatorSystemMetadata { get; private set; }

    public int OriginalLocatorDataType { get; private set; }

    public string ReferenceItemFullPath { get; private set; }
    
    public string SystemMetadata { get; private set; }

    public bool HasViewPermission { get; set; }

    /// <summary>
    /// Arguments are stored as given with no null or range checks; originalLocatorDataType and
    /// dataType are both int, so swapped arguments still compile.
    /// </summary>
    public TelvidorLocatorReferenceArgs(string originalLocator, string originalLocatorSystemMetaData,
        int originalLocatorDataType, LocatorReferenceType locatorReferenceType, string referenceItemFullPath, int dataType, bool exists, string systemMetadata)
    {
      OriginalLocator = originalLocator;
      OriginalLocatorSystemMetadata = originalLocatorSystemMetaData;
      OriginalLocatorDataType = originalLocatorDataType;
      ReferenceItemFullPath = referenceItemFullPath;
      SystemMetadata = systemMetadata;
      Exists = exists;
      DataType = dataType;
      LocatorReferenceType = locatorReferenceType;
      HasViewPermission = true;
    }

  }
}
