/*
 * Carries source and response machine and queue names, a folder, an item, a locator string, a guid
 * and a ResolveToLocator flag. The constructor fills every string with an empty string and creates
 * a default DataFolder and DataItem, so a fresh instance has no nulls, though the setters accept
 * null.
 */
using System;

namespace Daltemex.BackboneShared
{
  public class TelvidorLocatorArgs : ITelvidorLocatorArgs
  {
    public TelvidorLocatorArgs()
    {
      _SourceMachine = string.Empty;
      _SourceQueue = string.Empty;
      _ResponseMachine = string.Empty;
      _ResponseQueue = string.Empty;
      _Folder = new DataFolder();
      _Item = new DataItem();
      _Locator = string.Empty;
      _Guid = string.Empty;
    }

    private string _SourceMachine;
    public string SourceMachine
    {
      get { return _SourceMachine; }
      set { _SourceMachine = value; }
    }
    private string _SourceQueue;
    public string SourceQueue
    {
      get { return _SourceQueue; }
      set { _SourceQueue = value; }
    }
    private string _ResponseMachine;
    public string ResponseMachine
    {
      get { return _ResponseMachine; }
      set { _ResponseMachine = value; }
    }
    private string _ResponseQueue;
    public string ResponseQueue
    {
      get { return _ResponseQueue; }
      set { _ResponseQueue = value; }
    }
    private IDataFolder _Folder;
    public IDataFolder Folder
    {
      get { return _Folder; }
      set { _Folder = value; }
    }
    private IDataItem _Item;
    public IDataItem Item
    {
      get { return _Item; }
      set { _Item = value; }
    }
    private string _Locator;
    public string Locator
    {
      get { return _Locator; }
      set { _Locator = value; }
    }
    private string _Guid;
    public string Guid
    {
      get { return _Guid; }
      set { _Guid = value; }
    }

    /// <summary>
    /// Not set in the constructor, so it starts false.
    /// </summary>
    private bool _ResolveToLocator;
    public bool ResolveToLocator
    {
      get { return _ResolveToLocator; }
      set { _ResolveToLocator = value; }
    }
  }
}
