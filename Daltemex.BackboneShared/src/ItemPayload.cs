/*
 * Bundles a data item with its update type, flags, file send/delete switches, user id and
 * permissions flag; the constructor avoids a null Item and UpdateType.
 */
namespace Daltemex.BackboneShared
{
  public class ItemPayload
  {
    public ItemPayload()
    {
      Item = new DataItem();
      UpdateType = string.Empty;
    }

    public IDataItem Item { get; set; }
    public string UpdateType { get; set; }
    public uint UpdateFlags { get; set; }
    public bool SendFile { get; set; }
    public bool DeleteFile { get; set; }
    public int UserId { get; set; }
    public bool NeedPerms { get; set; }

  }
}
