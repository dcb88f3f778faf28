/*
 * Holds the data server name and port, an editing flag and a test-connection command for a proxy
 * settings page. Each setter raises OnPropertyChanged by name only when the value actually
 * changes.
 */
using System.Windows.Input;
using Daltemex.Moxie.DSConfiguration.Views;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
  public class ProxyViewModel : DSConfigurationViewModel
  {
    #region private variables

    private string _pageTitle;
    private string _dataServerName;
    private int _dataServerPort;
    private bool _isEditingEnabled;
    private ICommand _TestConnection;

    #endregion

    #region Public properties
    /// <summary>
    /// An auto-property with no change notification, so replacing the view after binding does not
    /// refresh anything bound to it.
    /// </summary>
    public IConfigurationView View { get; set; }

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
          OnPropertyChanged("PageTitle");
        }
      }
    }

    public string DataServerName
    {
      get
      {
        return _dataServerName;
      }

      set
      {
        // The comparison is by string value, so assigning an equal string notifies nothing, while
        // null and "" count as different.
        if (_dataServerName != value)
        {
          _dataServerName = value;
          OnPropertyChanged("DataServerName");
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
        // There is no range check, and the port stays 0, the int default, until assigned.
        if (_dataServerPort != value)
        {
          _dataServerPort = value;
          OnPropertyChanged("DataServerPort");
        }
      }
    }

    public bool IsEditingEnabled
    {
      get
      {
        return _isEditingEnabled;
      }

      set
      {
        if (_isEditingEnabled != value)
        {
          _isEditingEnabled = value;
          OnPropertyChanged("IsEditingEnabled");
        }
      }
    }
    #endregion

    #region commands
    public ICommand TestConnection
    {
      get { return _TestConnection; }
      set
      {
        // TestConnection is null until a caller assigns it.
        if (_TestConnection != value)
        {
          _TestConnection = value;
          OnPropertyChanged("TestConnection");
        }
      }
    }
    #endregion
  }
}
