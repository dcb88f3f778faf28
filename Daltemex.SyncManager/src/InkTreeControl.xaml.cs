/*
 * A WPF user control that shows the ink folders of a sync task definition as a tree and reports
 * the folder the user picks. The constructor fills the tree's top level from the definition's
 * InkFolders, then searches the built nodes for the definition's current gallery or folder path
 * and selects it. Selecting a node raises TreeFolderSelectionEvent and then stores its
 * InkFolderModel in the SelectedFolder dependency property, whose change callback expands and
 * selects the matching top-level node. A TreeNavigator wrapped around the tree reports completion,
 * which is forwarded at most once as FolderNavigationCompleteEvent.
 */
namespace Daltemex.SyncManager
{
  using System;
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Input;

  using global::Daltemex.Controls.Dialogs;
  using global::Daltemex.Data;
  using global::Daltemex.Sync.Manager.Shared;

  /// <summary>
  /// Summary Description for InkTreeControl
  /// </summary>
  public partial class InkTreeControl : UserControl
  {
    public delegate void SelectedInkFolderEventHandler(object sender, SelectedInkFolderEventArgs e);

    /// <summary>
    /// Raised from the selection handler before SelectedFolder is updated, carrying the folder
    /// model and its ToString text.
    /// </summary>
    public event SelectedInkFolderEventHandler TreeFolderSelectionEvent;

    public event SelectedInkFolderEventHandler FolderNavigationCompleteEvent;

    private bool _initialDirResolved;

    #region SelectedFolder
    /// <summary>
    /// Changes to SelectedFolder, from code or a binding, drive NavigateToFolder on the owning
    /// control.
    /// </summary>
    public static readonly DependencyProperty SelectedFolderProperty =
        DependencyProperty.Register("SelectedFolder", typeof(InkFolderModel), typeof(InkTreeControl),
            new UIPropertyMetadata(null, new PropertyChangedCallback(SelectedFolderPropertyChanged)));
    #endregion

    #region public properties
    public InkFolderModel SelectedFolder
    {
      get { return (InkFolderModel)GetValue(SelectedFolderProperty); }
      set { SetValue(SelectedFolderProperty, value); }
    }

    private SyncTaskDefinitionCore _TaskDefinition;
    public SyncTaskDefinitionCore TaskDefinition
    {
      get { return _TaskDefinition; }
      set { _TaskDefinition = value; }
    }
    #endregion

    #region event handlers

    #endregion

    /// <summary>
    /// Called when SelectedFolderProperty is changed.
    /// </summary>
    private static void SelectedFolderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var tree = d as InkTreeControl;
      // NavigateToFolder ignores a null new value, so clearing the property leaves the tree as it
      // is.
      tree.NavigateToFolder(e.NewValue as InkFolderModel);
    }

    /// <summary>
    /// Linear scan of top-level nodes only, matching on folder Id; child nodes are never searched,
    /// and null comes back when no root matches.
    /// </summary>
    private TreeViewItem FindRootItem(InkFolderModel itemFolder)
    {
      foreach (var entry in InkFolderTree.Items)
      {
        var node = entry as TreeViewItem;
        var model = node != null ? node.DataContext as InkFolderModel : null;
        if (model != null && model.Id.Equals(itemFolder.Id))
        {
          return node;
        }
      }
      return null;
    }

    /// <summary>
    /// Only top-level folders, whose path has no backslash, are acted on; expansion and selection
    /// happen on the root node whose folder id matches itemFolder.
    /// </summary>
    private void NavigateToFolder(InkFolderModel itemFolder)
    {
      if (itemFolder != null)
      {
        // Example: a path of Reports is acted on, while Reports\Weekly is ignored and the
        // selection stays unchanged.
        if (!itemFolder.FolderPath.Contains(@"\"))
        {
          // The root node whose folder id matches itemFolder.
          var item = FindRootItem(itemFolder);
          if (item == null)
          {
            return;
          }
          // The wait cursor is shown while the node changes; the finally block restores the arrow
          // cursor.
          Mouse.SetCursor(Cursors.Wait);
          try
          {
          }
          finally
          {
            // item is the root node that holds itemFolder.
            item.IsExpanded = true;
            item.IsSelected = true;
            item.BringIntoView();
            Mouse.SetCursor(Cursors.Arrow);
          }
        }
      }
    }

    private void BuildTreeNode(List<InkFolderModel> folderItems, TreeViewItem parentNode, Guid parentId)
    {
      TreeViewItem childNode;

      foreach (var itemFolder in folderItems)
      {
        if (itemFolder.ParentFolderId.Equals(parentId))
        {
          childNode = new TreeViewItem();
          childNode.DataContext = itemFolder;
          parentNode.Items.Add(childNode);
          BuildTreeNode(folderItems, childNode, itemFolder.Id);
        }
      }

      if (!parentNode.IsExpanded)
      {
        parentNode.ExpandSubtree();
      }

    }

    public string InitialDirectory
    {
      set
      {
        _InitialDirectory = value;
      }

    }
    /// <summary>
    /// NaN width and height mean automatic size in WPF, so the control sizes to its container or
    /// content. The navigator is wired before BuildTree runs; taskDefinition must be non-null.
    /// </summary>
    public InkTreeControl(SyncTaskDefinitionCore taskDefinition, InkFolderModel initialFolder)
    {
      InitializeComponent();

      this.Width = double.NaN;
      this.Height = double.NaN;

      _TreeNavigator = new TreeNavigator(InkFolderTree);
      _TreeNavigator.TreeNavigationComplete +=
        new EventHandler(_TreeNavigationComplete);

      TaskDefinition = taskDefinition;
      this.BuildTree(taskDefinition);

    }

    private void SelectInitialNode()
    {
    }

    TreeViewItem _selectedTreeWiewItem;
    private void BuildTree(SyncTaskDefinitionCore taskDefinition)
    {
      // The path to preselect comes from the ink gallery for InkToDataServer tasks and from
      // InkFolderInfo otherwise; only its first segment picks the root, e.g. Projects\Alpha gives
      // Projects.
      string selectedDestinationFolder = (taskDefinition.SyncTaskType == TaskType.InkToDataServer) ? taskDefinition.InkSourceGallery.GalleryName : taskDefinition.InkFolderInfo.FolderName;
      string folderNameSplit = selectedDestinationFolder;

      if (!string.IsNullOrEmpty(selectedDestinationFolder) && selectedDestinationFolder.Contains(@"\"))
      {
        folderNameSplit = selectedDestinationFolder.Substring(0, selectedDestinationFolder.IndexOf(@"\"));
      }

      // Each entry becomes one top-level node whose model takes the entry's Id parsed as a Guid,
      // so an Id that is not a Guid throws here. When several roots match, the last one is kept.
      foreach (var folder in taskDefinition.InkFolders)
      {
        TreeViewItem rootNode = new TreeViewItem();

        var folderItem = new InkFolderModel(new Guid(folder.Id), folder.Name);
        rootNode.DataContext = folderItem;

        InkFolderTree.Items.Add(rootNode);
        if (!string.IsNullOrEmpty(folderNameSplit) && folder.Name.Equals(folderNameSplit))
        {
          _selectedTreeWiewItem = rootNode;
          NavigateToFolder(folderItem);
        }

      }

      // Lays the new nodes out before SelectNode selects one and brings it into view.
      InkFolderTree.UpdateLayout();

      // The search runs only when a root matched, and then compares the full stored path, not just
      // its first segment.
      if (!string.IsNullOrEmpty(selectedDestinationFolder) && _selectedTreeWiewItem != null)
      {
        SelectNode(_selectedTreeWiewItem, selectedDestinationFolder);
      }

    }

    /// <summary>
    /// Depth-first search comparing each node's FolderPath with the full path, case-sensitively; a
    /// match becomes SelectedFolder and is selected. The search continues through later siblings
    /// after a match, so a later equal path overrides an earlier one, and every child item must be
    /// a TreeViewItem because of the cast.
    /// </summary>
    private void SelectNode(TreeViewItem treeViewItem, string selectedFolderPath)
    {
      var dataContext = treeViewItem.DataContext as InkFolderModel;

      if (dataContext != null)
      {
        var xxx = dataContext.FolderPath;

        if (xxx.Equals(selectedFolderPath))
        {
          _selectedTreeWiewItem = treeViewItem;
          SelectedFolder = dataContext;
          treeViewItem.IsSelected = true;
          treeViewItem.BringIntoView();
          return;
        }

      }

      foreach (TreeViewItem containerItem in treeViewItem.Items)
      {
        SelectNode(containerItem, selectedFolderPath);
      }

    }

    private TreeViewItem BuildNode(SyncTaskDefinitionCore taskDefinition)
    {
      TreeViewItem childNode = new TreeViewItem();

      // Loop through all subfolders, starting at the current directory
      List<InkFolderModel> inkFolders = new List<InkFolderModel>();
      InkHelpers.GetAllSubfolders(TaskDefinition.InkFolderInfo, null, taskDefinition.InkFolderInfo.FolderName, ref inkFolders);


      foreach (var subFolder in inkFolders)
      {
        taskDefinition.InkFolderInfo.FolderName = subFolder.FolderName;
        taskDefinition.InkFolderInfo.FolderGuid = subFolder.Id;

        var folderItem = new InkFolderModel(subFolder.Id, subFolder.FolderPath);
        TreeViewItem currentTreeItem = BuildNode(taskDefinition);
        currentTreeItem.DataContext = folderItem;

        childNode.Items.Add(currentTreeItem);
        childNode.UpdateLayout();

      }

      return childNode;
    }
    /// <summary>
    /// Unsubscribes first, so later completions from the same navigator are not forwarded.
    /// </summary>
    private void _TreeNavigationComplete(object sender, EventArgs e)
    {
      _TreeNavigator.TreeNavigationComplete -= _TreeNavigationComplete;
      //// Raise the cosume's event handler to let them know that we are finished navigating the tree so they can cleanup any event handlers associated.
      if (FolderNavigationCompleteEvent != null && _TreeNavigator.LastItem != null)
      {
        var dataContext = _TreeNavigator.LastItem.DataContext as InkFolderModel;
        FolderNavigationCompleteEvent(this, new SelectedInkFolderEventArgs(_TreeNavigator.LastItem.ToString(), dataContext));
      }
      _TreeInitialized = true;

    }

    /// <summary>
    /// Marking the routed Expanded event handled stops it bubbling to parent TreeViewItems and the
    /// tree.
    /// </summary>
    private void BackboneItemExpanded(object sender, RoutedEventArgs e)
    {
      TreeViewItem dataItemControl = sender as TreeViewItem;
      var folderModel = dataItemControl.DataContext;

      e.Handled = true;
    }

    /// <summary>
    /// Selected bubbles, so marking it handled keeps ancestor nodes' handlers from replacing the
    /// choice with their own folder; a node without an InkFolderModel leaves the event unhandled.
    /// </summary>
    private void BackboneItemSelected(object sender, RoutedEventArgs e)
    {
      _selectedTreeWiewItem = sender as TreeViewItem;
      var dataContext = _selectedTreeWiewItem.DataContext;
      var folderModel = dataContext as InkFolderModel;
      if (folderModel != null)
      {
        // _TreeInitialized is false only while subscribers and the SelectedFolder change run.
        _TreeInitialized = false;

        // Raise the event notification for users of the control
        if (TreeFolderSelectionEvent != null)
        {
          TreeFolderSelectionEvent(this, new SelectedInkFolderEventArgs(folderModel.ToString(), folderModel));
        }
        // The change callback expands and reselects the root node for a top-level folder; a folder
        // whose path holds a backslash is left as it is.
        SelectedFolder = folderModel;

        _TreeInitialized = true;

        e.Handled = true;
      }
    }

    private bool _TreeInitialized;
    private TreeNavigator _TreeNavigator;
    private string _InitialDirectory;
    object[] _InitialDirectoryFolders;
    private TreeViewItem _FolderPathTreeItem;

  }


  /// <summary>
  /// Carries the selected folder both as display text and as the model itself; InkFolder can be
  /// null when navigation ends on a node without a folder model.
  /// </summary>
  public class SelectedInkFolderEventArgs : EventArgs
  {
    public string SelectedFolder;
    public InkFolderModel InkFolder;

    public SelectedInkFolderEventArgs(string selectedFolder, InkFolderModel inkFolder)
    {
      SelectedFolder = selectedFolder;
      InkFolder = inkFolder;
    }
  }
}
