/*
 * A dialog window that lets the user pick one ink folder of a sync task definition. Constructors
 * store the definition and take the owner from the main window, an explicit parent or a native
 * handle; the tree is created only in the Loaded handler, which puts a new InkTreeControl into
 * _Border and subscribes to its two events. Both events funnel into UpdateSelection, which copies
 * a non-null folder into SelectedInkFolder and enables the OK button. Clicking OK closes the
 * window with DialogResult true, leaving SelectedInkFolder holding the choice.
 */
namespace Daltemex.SyncManager
{
  using System;
  using System.Collections.ObjectModel;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Interop;

  using global::Daltemex.Common;
  using global::Daltemex.Data;
  using global::Daltemex.Sync.Manager.Shared;


  public partial class OpenInkFolderDialog : Window
  {
    private BackboneServerIdentifier _RemoteServerIdentity { get; set; }
    private ObservableCollection<string> _RecentPaths;
    private string _RecentPathNavigated;
    private string _InitialFolder;
    #region InkItemsFolder

    private ObservableCollection<FolderContent> _InkItemsFolder;

    public ObservableCollection<FolderContent> InkItemsFolder
    {
      get
      {
        return this._InkItemsFolder;
      }

      set
      {
        this._InkItemsFolder = value;
      }
    }

    private InkTreeControl _InkFolderTreeView;
    #endregion

    #region SelectedDataItem

    #region SelectedDataItem dependency property

    /// <summary>
    /// No change callback is registered, so setting this property does not touch the OK button;
    /// UpdateSelection does that.
    /// </summary>
    public static readonly DependencyProperty SelectedInkFolderProperty =
        DependencyProperty.Register("SelectedInkFolder",
        typeof(InkFolderModel), typeof(OpenInkFolderDialog),
        new UIPropertyMetadata((PropertyChangedCallback)null));

    private InkFolderModel _SelectedInkFolder;

    public InkFolderModel SelectedInkFolder
    {
      get { return (InkFolderModel)GetValue(SelectedInkFolderProperty); }
      set { SetValue(SelectedInkFolderProperty, value); }
    }

    #endregion

    #region SelectedDataItem property event handlers


    #endregion
    #endregion

    #region public properties

    public string InitialFolder
    {
      get { return _InitialFolder; }
      set { _InitialFolder = value; }
    }
    private SyncTaskDefinitionCore _TaskDefinition;
    public SyncTaskDefinitionCore TaskDefinition
    {
      get { return _TaskDefinition; }
      set { _TaskDefinition = value; }
    }

    #endregion

    #region private methods

    /// <summary>
    /// Called when the load completes
    /// </summary>
    private void LoadSetup()
    {
      // Init the var
      _RecentPaths = new ObservableCollection<string>();

      // Built on Loaded, after the constructor has stored TaskDefinition; SelectedInkFolder is
      // still null here unless set before the window loads.
      _InkFolderTreeView = new InkTreeControl(TaskDefinition, SelectedInkFolder);
      _InkFolderTreeView.FolderNavigationCompleteEvent +=
          _InkTreeView_FolderNavigationCompleteEvent;
      _InkFolderTreeView.TreeFolderSelectionEvent +=
          new InkTreeControl.SelectedInkFolderEventHandler(_InkTreeView_TreeFolderSelectionEvent);

      _Border.Child = _InkFolderTreeView;
    }

    public OpenInkFolderDialog(SyncTaskDefinitionCore taskDefinition)
    {
      TaskDefinition = taskDefinition;
      InitializeComponent();
      Loaded +=
        new RoutedEventHandler(OpenFolderDialog_Loaded);


      // A window cannot own itself, so the owner is set only when this dialog is not the main
      // window.
      if (System.Windows.Application.Current.MainWindow != this)
      {
        this.Owner = System.Windows.Application.Current.MainWindow;
      }
    }


    public OpenInkFolderDialog(Window parent, SyncTaskDefinitionCore TaskDefinition)
    {
      this.TaskDefinition = TaskDefinition;
      InitializeComponent();
      Loaded +=
        new RoutedEventHandler(OpenFolderDialog_Loaded);


      if (parent != this)
      {
        this.Owner = parent;
      }

    }

    /// <summary>
    /// For hosts without a WPF parent, WindowInteropHelper makes the native window handle the
    /// owner.
    /// </summary>
    public OpenInkFolderDialog(IntPtr ownerWindowHandle, SyncTaskDefinitionCore TaskDefinition)
    {
      this.TaskDefinition = TaskDefinition;
      InitializeComponent();

      this.Loaded += OpenFolderDialog_Loaded;

      WindowInteropHelper helper = new WindowInteropHelper(this);
      helper.Owner = ownerWindowHandle;
    }
    private void OpenFolderDialog_Loaded(object sender, System.EventArgs e)
    {
      LoadSetup();
    }

    private string _LastSelectedFolder = string.Empty;

    /// <summary>
    /// Runs when the tree's navigator finishes, and acts only once the tree control exists.
    /// </summary>
    private void _InkTreeView_FolderNavigationCompleteEvent(object sender, SelectedInkFolderEventArgs e)
    {
      if (_InkFolderTreeView != null)
      {
        var dataItem = e.InkFolder; // newly selected item (can be null)
        UpdateSelection(e);
      }
    }

    /// <summary>
    /// _LastSelectedFolder keeps the display text of the latest pick; SelectedInkFolder keeps the
    /// model.
    /// </summary>
    private void _InkTreeView_TreeFolderSelectionEvent(object sender, SelectedInkFolderEventArgs e)
    {
      // Store the last selection
      _LastSelectedFolder = e.SelectedFolder;
      UpdateSelection(e);
    }

    /// <summary>
    /// A null event or folder is ignored, so an earlier selection and the OK button state stay as
    /// they were; here a chosen folder can be replaced but not cleared.
    /// </summary>
    private void UpdateSelection(SelectedInkFolderEventArgs e)
    {
      if (e != null && e.InkFolder != null)
      {
        SelectedInkFolder = e.InkFolder;
        // Enable/disable the open button accordingly
        _OKButton.IsEnabled = (SelectedInkFolder != null);
      }
    }


    #region CoerceSelectedStringProperty (property coercion method)

    private static object CoerceSelectedStringProperty(DependencyObject d, object value)
    {
      string outputString = value as string;
      if (outputString == null)
      {
        return string.Empty;
      }
      else
      {
        return outputString;
      }
    }

    #endregion

    #region ClearSelection
    private static void ClearSelection(ItemsControl itemsControl)
    {
      foreach (object item in itemsControl.Items)
      {

        TreeViewItem treeViewItem = itemsControl.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;


        if (treeViewItem != null)
        {
          treeViewItem.IsSelected = false;
          ClearSelection(treeViewItem);
        }
      }
    }
    #endregion
    #endregion

    #region main event handlers


    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      WindowHelper.RemoveMinMax(this);
    }

    private static void SelectedFolderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var explorerDialog = d as OpenInkFolderDialog;
      explorerDialog._OKButton.IsEnabled = !(e.NewValue == null);
    }

    private void NavigateTree(string initialDirectory)
    {
    }

    /// <summary>
    /// Raised when the open button is clicked
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void _OKButton_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult on a window shown with ShowDialog ends the dialog, and ShowDialog
      // returns true.
      DialogResult = true;
      Close();
    }

    #endregion

  }
}
