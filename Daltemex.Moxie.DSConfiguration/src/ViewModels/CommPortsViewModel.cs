/*
 * Holds the state a communications-ports settings page binds to: the cache location, the data
 * server port and an optional dedicated data pipe port, plus two commands for browsing for and
 * moving the cache. Each setter stores a new value and raises OnPropertyChanged with the
 * property's name only when the value differs, so assigning the same value again causes no binding
 * refresh. The commands are plain settable properties, so they stay null until whoever builds the
 * view model assigns them.
 */
using System.Windows;
using System.Windows.Input;
using Daltemex.Moxie.DSConfiguration.Views;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
  public sealed class CommPortsViewModel : DSConfigurationViewModel
  {
    #region private variables
    private string _pageTitle;
    private string _cacheLocation;
    private int _dataServerPort;
    private bool _dedicatedDataPipeIsUsed;
    private int _dedicatedDataPipePort;
    private bool _ignoreCacheMove;
    /// <summary>
    /// Starts as Visibility.Visible, the enum's zero value, until a caller assigns another value.
    /// </summary>
    private Visibility _cacheMovePartsVisiblity;
    private ICommand _BrowseForCacheLocation;
    private ICommand _MoveCacheLocation;
    #endregion

    #region public properties
    public string PageTitle
    {
      get
      {
        return _pageTitle;
      }
      set
      {
        if (_pageTitle != value)
        {
          _pageTitle = value;
          // The string passed must match the property name exactly, or bound controls never learn
          // of the change.
          OnPropertyChanged("PageTitle");
        }
      }
    }

    public string CacheLocation
    {
      get
      {
        return _cacheLocation;
      }
      set
      {
        // The comparison is by string value, and null counts as different from the empty string,
        // so changing "" to null notifies.
        if (_cacheLocation != value)
        {
          _cacheLocation = value;
          OnPropertyChanged("CacheLocation");
        }
      }
    }

    public int DataServerPort
    {
      get
      {
        return _dataServerPort;
      }
      set
      {
        if (_dataServerPort != value)
        {
          _dataServerPort = value;
          OnPropertyChanged("DataServerPort");
        }
      }
    }

    public bool DedicatedDataPipeIsUsed
    {
      get
      {
        return _dedicatedDataPipeIsUsed;
      }
      set
      {
        if (_dedicatedDataPipeIsUsed != value)
        {
          _dedicatedDataPipeIsUsed = value;
          OnPropertyChanged("DedicatedDataPipeIsUsed");
        }
      }
    }

    /// <summary>
    /// Stored and reported independently of DedicatedDataPipeIsUsed, and it has no range check, so
    /// any int, including 0 or a negative value, is accepted.
    /// </summary>
    public int DedicatedDataPipePort
    {
      get
      {
        return _dedicatedDataPipePort;
      }
      set
      {
        if (_dedicatedDataPipePort != value)
        {
          _dedicatedDataPipePort = value;
          OnPropertyChanged("DedicatedDataPipePort");
        }
      }
    }

    public bool IgnoreCacheMove
    {
      get { return _ignoreCacheMove; }
      set
      {
        if (value != _ignoreCacheMove)
        {
          _ignoreCacheMove = value;
          OnPropertyChanged("IgnoreCacheMove");
        }
      }
    }

    public Visibility CacheMovePartsVisiblity
    {
      get { return _cacheMovePartsVisiblity; }
      set
      {
        if (_cacheMovePartsVisiblity != value)
        {
          _cacheMovePartsVisiblity = value;
          OnPropertyChanged("CacheMovePartsVisiblity");
        }
      }
    }
    #endregion

    #region commands
    public ICommand BrowseForCacheLocation
    {
      get
      {
        return _BrowseForCacheLocation;
      }
      set
      {
        // Commands are compared by reference, so assigning a new instance notifies even if it
        // behaves the same.
        if (_BrowseForCacheLocation != value)
        {
          _BrowseForCacheLocation = value;
          OnPropertyChanged("BrowseForCacheLocation");
        }
      }
    }

    public ICommand MoveCacheLocation
    {
      get
      {
        return _MoveCacheLocation;
      }
      set
      {
        if (_MoveCacheLocation != value)
        {
          _MoveCacheLocation = value;
          OnPropertyChanged("MoveCacheLocation");
        }
      }
    }
    #endregion
  }
}
