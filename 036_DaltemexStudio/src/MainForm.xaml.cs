namespace Daltemex.Studio
{
  /// <summary>
  /// Identifies which connection raised a connection change.
  /// </summary>
  public enum ConnectChangeSource
  {
    DataServer,
    SqlServer,
    FileCache
  }
}
