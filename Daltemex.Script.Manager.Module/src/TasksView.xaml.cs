/*
 * Shows the script tasks in a grid inside a dock window, binding it to the shared task collection
 * from the module's data server and restoring its column layout from storage. Each property change
 * on a tracked task starts a one-second dispatcher timer, and when it fires the grid is re-sorted
 * once and scrolled to the selection, so a burst of changes causes a single sort. Collection
 * notifications keep the property handlers in step with the tasks present and ask the active
 * player view to refresh its task grid. The context menu, double-click and Delete key all run the
 * shared player commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevComponents.WpfRibbon;
using MenuItem = System.Windows.Controls.MenuItem;
using DevComponents.WpfDock;
using Daltemex.PlayerView.Common;
using System.Windows.Threading;
using System.ComponentModel.Design;
using Daltemex.Tasks.Common;
using System.Collections.Specialized;
using Daltemex.Controls;
using Daltemex.Controls.StandardGrid;
using Daltemex.Moxie.ImageResources;
using Daltemex.Script.Dialogs;
namespace Daltemex.Script.Manager.Module
{
   /// <summary>
   /// Interaction logic for TasksView.xaml
   /// </summary>
   public partial class TasksView : UserControl
   {
      /// <summary>
      /// Supplies the data server, local server and main form used during setup and on collection
      /// changes.
      /// </summary>
      private readonly ScriptManagerModule _moduleRef;

      /// <summary>
      /// Loads and applies the stored column layout under the key "AllTasks".
      /// </summary>
      private Daltemex.Tasks.Common.TaskColumnController _allTasks;

      /// <summary>
      /// Non-null only while a sort is pending; FilterTimerStart relies on this to avoid starting a
      /// second timer.
      /// </summary>
      private DispatcherTimer _sortTimer;
      /// <summary>
      /// Guards creation of the timer; SortTimerStop runs without taking it.
      /// </summary>
      private readonly object _sortTimerLock = new object();

      public TasksView(DockWindow parent, ScriptManagerModule moduleRef)
      {
         // Fails before anything is built, since SetupPlayerTaskView reads DataServer and
         // LocalServer from this reference.
         if(moduleRef == null) throw new NullReferenceException("moduleRef");

         _moduleRef = moduleRef;
         InitializeComponent();
         ParentDockWindow = parent;

         // The view puts itself in the given window, so a null parent fails here.
         parent.Content = this;
         SetupPlayerTaskView();
         // Assigned after SetupPlayerTaskView, which also adds a context menu to the grid.
         _tasksGrid.ContextMenu = CreateTaskContentMenu();
      }

      /// <summary>
      /// Builds a new list on every read, in the grid's current item order.
      /// </summary>
      public List<Daltemex.Tasks.Common.ScriptTask> AllTasks
      {
         get { return GetAllTasks(); }
      }

      private DockWindow _parentDockWindow;

      public DockWindow ParentDockWindow
      {
         get { return _parentDockWindow; }
         set { _parentDockWindow = value; }
      }
      public List<Daltemex.Tasks.Common.ScriptTask> SelectedTasks
      {
         get { return GetSelectedTasks(); }
      }

      public StandardGridControl TasksGrid
      {
         get { return _tasksGrid; }
      }

      /// <summary>
      /// Any other object becomes a new inactive task with an empty name, so the returned lists
      /// always have one entry per grid item.
      /// </summary>
      private Daltemex.Tasks.Common.ScriptTask AsScriptTask(object item)
      {
         if(item is Daltemex.Tasks.Common.ScriptTask)
            return (Daltemex.Tasks.Common.ScriptTask)item;

         return new Daltemex.Tasks.Common.ScriptTask(Daltemex.Tasks.Common.TaskActiveState.False, string.Empty);
      }

      /// <summary>
      /// Creates five command items, then a separator and the Properties item, each with a 16-pixel
      /// icon; the commands decide what each item does.
      /// </summary>
      private ContextMenu CreateTaskContentMenu()
      {
         var contextMenu = new ContextMenu();

         MenuItem newTaskMenu = new MenuItem();
         newTaskMenu.Header = Daltemex.Script.Manager.Module.Properties.Resources.NewTask;
         newTaskMenu.Command = PlayerCommands.NewTask;
         Image newTaskImage = new Image();
         newTaskImage.Height = 16;
         newTaskImage.Source = ImageDpiHelper.GetImageResourse("Common/Tasks/New_Small");
         newTaskMenu.Icon = newTaskImage;
         contextMenu.Items.Add(newTaskMenu);

         MenuItem viewTaskMenu = new MenuItem();
         viewTaskMenu.Header = PlayerViewResources.TaskView;
         viewTaskMenu.Command = PlayerCommands.ViewScript;
         Image viewTaskImage = new Image();
         viewTaskImage.Height = 16;
         viewTaskImage.Source = ImageDpiHelper.GetImageResourse("Modules/ScriptEngineManager/Script/View_Small");
         viewTaskMenu.Icon = viewTaskImage;
         contextMenu.Items.Add(viewTaskMenu);

         MenuItem openTaskMenu = new MenuItem();
         openTaskMenu.Header = PlayerViewResources.OpenScript;
         openTaskMenu.Command = PlayerCommands.OpenInModule;
         Image openTaskImage = new Image();
         openTaskImage.Height = 16;
         openTaskImage.SnapsToDevicePixels = true;
         openTaskImage.Source = ImageDpiHelper.GetImageResourse("Common/HeaderToolbar/Open_Small");
         openTaskMenu.Icon = openTaskImage;
         contextMenu.Items.Add(openTaskMenu);

         MenuItem copyMenu = new MenuItem();
         copyMenu.Header = PlayerViewResources.Copy;
         copyMenu.Command = PlayerCommands.CopyTasks;
         Image copyMenuImage = new Image();
         copyMenuImage.Height = 16;
         copyMenuImage.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Copy_small");
         copyMenu.Icon = copyMenuImage;
         contextMenu.Items.Add(copyMenu);

         MenuItem deleteTaskMenu = new MenuItem();
         deleteTaskMenu.Header = Daltemex.Script.Manager.Module.Properties.Resources.DeleteTask;
         deleteTaskMenu.Command = PlayerCommands.DeleteTask;
         Image deleteTaskImage = new Image();
         deleteTaskImage.Height = 16;
         deleteTaskImage.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Delete_small");
         deleteTaskMenu.Icon = deleteTaskImage;
         contextMenu.Items.Add(deleteTaskMenu);

         contextMenu.Items.Add(new Separator());

         MenuItem propertiesMenu = new MenuItem();
         propertiesMenu.Header = ModuleRibbon.ButtonProperties;
         propertiesMenu.Command = PlayerCommands.Properties;
         Image propertiesMenuImage = new Image();
         propertiesMenuImage.Height = 16;
         propertiesMenuImage.Source = ImageDpiHelper.GetImageResourse("Common/Edit/Properties_small");
         propertiesMenu.Icon = propertiesMenuImage;
         contextMenu.Items.Add(propertiesMenu);

         return contextMenu;

      }

      /// <summary>
      /// Finds the first visible column that already has a sort direction and sorts the whole view
      /// by its SortMemberPath; without such a column it does nothing.
      /// </summary>
      private void DoManualGridSort()
      {
         if(_tasksGrid.View == null)
            return;

         Daltemex.Controls.SortableObservableCollection<DataGridColumn> colsToSort = new Daltemex.Controls.SortableObservableCollection<DataGridColumn>(_tasksGrid.Columns);

         string sortPath = "";
         DataGridColumn sortColumn = null;
         foreach(DataGridColumn col in colsToSort)
         {
            if(col.Visibility == Visibility.Visible)
            {
               if(col.SortDirection != null)
               {
                  sortPath = col.SortMemberPath;
                  sortColumn = col;
                  break;
               }
            }
         }

         if(sortColumn == null)
            return;

         // Case-insensitive keys let the comparer find the sort path whatever its letter case.
         var newDir = new Dictionary<string, ListSortDirection?>(StringComparer.OrdinalIgnoreCase);

         switch(sortColumn.SortDirection)
         {
            case null:
               newDir[sortPath] = ListSortDirection.Ascending;
               sortColumn.SortDirection = ListSortDirection.Ascending;
               break;

            // Ascending stays ascending and any other direction becomes descending, so a column
            // showing Descending on "Name" gives the comparer "Name" = Descending.
            case ListSortDirection.Ascending:
               newDir[sortPath] = ListSortDirection.Ascending;
               break;

            default:
               newDir[sortPath] = ListSortDirection.Descending;
               break;
         }

         sortColumn.SortDirection = newDir[sortPath];
         try
         {
            // A CustomSort that cannot be applied is ignored and the grid keeps its current order.
            _tasksGrid.View.CustomSort = new TaskColumnComparer(newDir);
         }
         catch (Exception)
         {                  
         }
      }

      /// <summary>
      /// Only one timer exists at a time; calls made while a sort is pending return at once, so ten
      /// task changes within one second cause a single sort.
      /// </summary>
      private void FilterTimerStart()
      {
         lock (_sortTimerLock)
         {
            if (_sortTimer != null)
               return;

            _sortTimer = new DispatcherTimer(DispatcherPriority.Normal);
            // One second, as days, hours, minutes and seconds.
            _sortTimer.Interval = new TimeSpan(0, 0, 0, 1);
            _sortTimer.Tick += SortTimer_Tick;
            _sortTimer.Start();
         }
      }

      private List<Daltemex.Tasks.Common.ScriptTask> GetAllTasks()
      {
         var tasks = new List<Daltemex.Tasks.Common.ScriptTask>();

         foreach(var item in _tasksGrid.Items)
         {
            tasks.Add(AsScriptTask(item));
         }

         return tasks;
      }

      private List<Daltemex.Tasks.Common.ScriptTask> GetSelectedTasks()
      {
         var tasks = new List<Daltemex.Tasks.Common.ScriptTask>();

         foreach(var item in _tasksGrid.SelectedItems)
         {
            tasks.Add(AsScriptTask(item));
         }

         return tasks;
      }

      private void SetupPlayerTaskView()
      {
         // The shared collection is set up from the data server before the grid binds to it.
         Daltemex.Tasks.Common.DataServerScriptTasks.InitializeDataServerScriptTaskCollection(_moduleRef.DataServer);
         _tasksGrid.BindData(Daltemex.Tasks.Common.DataServerScriptTasks.AllScriptTasks());
         _tasksGrid.PreviewKeyDown += TasksGrid_PreviewKeyDown;
         _allTasks = new Daltemex.Tasks.Common.TaskColumnController("AllTasks", _tasksGrid, _moduleRef.LocalServer);
         _allTasks.SetupDefaultProperties(false);
         _allTasks.LoadTaskViewFromStorage();
         // Runs after the stored layout loads, so the first two columns are hidden even if the
         // saved view showed them; with a single column nothing is hidden.
         if(_tasksGrid.Columns.Count > 1)
         {
            _tasksGrid.Columns[0].Visibility = Visibility.Collapsed;
            _tasksGrid.Columns[1].Visibility = Visibility.Collapsed;
         }
         _tasksGrid.AddContextMenu(PlayerCommon.CreateTaskListWindowContextMenu());

         // Tasks already present at binding time get a PropertyChanged handler here; later adds
         // and removes are handled by the collection notification.
         SetupTaskEvents(Daltemex.Tasks.Common.DataServerScriptTasks.AllScriptTasks());
         Daltemex.Tasks.Common.DataServerScriptTasks.AllScriptTasks().CollectionChanged += TaskCollection_Changed;
      }

      /// <summary>
      /// Every element is cast to ScriptTask, so an element of another type throws; a null list is
      /// ignored.
      /// </summary>
      private void SetupTaskEvents(IList tasks)
      {
         if(tasks == null)
            return;

         foreach(Daltemex.Tasks.Common.ScriptTask task in tasks)
         {
            task.PropertyChanged += Task_PropertyChanged;
         }
      }

      /// <summary>
      /// Unhooks and clears the timer so the next FilterTimerStart builds a new one.
      /// </summary>
      private void SortTimerStop()
      {
         if(_sortTimer != null)
         {
            _sortTimer.Stop();
            _sortTimer.IsEnabled = false;
            _sortTimer.Tick -= SortTimer_Tick;
            _sortTimer = null;
         }
      }

      private void SortTimer_Tick(object sender, EventArgs e)
      {
         // Stopping first makes the timer fire once, and lets changes raised during the sort
         // schedule a new sort.
         SortTimerStop();

         //This delay is to eliminate the blinking list.  Multiple clear/fill fire off at the same time; this way they are delayed and combined.
         DoManualGridSort();

         if(_tasksGrid.SelectedItem != null)
            _tasksGrid.ScrollIntoView(_tasksGrid.SelectedItem);
      }

      private void TaskCollection_Changed(object sender, NotifyCollectionChangedEventArgs e)
      {
         // Old items are unhooked before new ones are hooked, so a replaced task stops triggering
         // sorts.
         if(e.OldItems != null)
         {
            foreach(Daltemex.Tasks.Common.ScriptTask task in e.OldItems)
               task.PropertyChanged -= Task_PropertyChanged;
         }

         if(e.NewItems != null)
         {
            SetupTaskEvents(e.NewItems);
         }

         // The refresh is skipped when no main form or active player view exists.
         if((_moduleRef != null) && (_moduleRef.ModuleMainForm != null) && (_moduleRef.ModuleMainForm.ActivePlayerView != null))
           _moduleRef.ModuleMainForm.ActivePlayerView.UpdateSelectedPlayerTaskGridView();
      }

      /// <summary>
      /// Opens properties with null parameter and target, leaving the command to work out the
      /// selected tasks.
      /// </summary>
      private void TasksGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
      {
         PlayerCommands.Properties.Execute(null, null);
      }

      /// <summary>
      /// The event is not marked handled, so the grid still gets the Delete key after the command
      /// runs.
      /// </summary>
      private void TasksGrid_PreviewKeyDown(object sender, KeyEventArgs e)
      {
         if(e.Key == Key.Delete)
            PlayerCommands.DeleteTask.Execute(null, null);
      }

      /// <summary>
      /// Any property change on any tracked task only schedules a sort; the sort itself runs on the
      /// next timer tick.
      /// </summary>
      private void Task_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         FilterTimerStart();
      }
   }
}
