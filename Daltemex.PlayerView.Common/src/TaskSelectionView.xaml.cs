/*
 * Dialog that lists script tasks in a grid and returns the user's choice through DialogResult and
 * SelectedTasks. The constructor binds the tasks, sets up the columns, then sets the title and
 * selection mode by SourceModule. For PlayerIdTable a selection is every task whose Selected flag
 * is true; for the other modules it is the grid's selected rows. OK, double-click and the close
 * button each end the dialog by setting DialogResult.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Common;
using Daltemex.Controls.StandardGrid;
using Daltemex.Data;
using Daltemex.Tasks.Common;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// <para><b>Interaction Logic</b></para>
    ///
    /// <para>This component handles the Task View.  It is loosely coupled.</para>
    ///
    /// </summary>
    public partial class TaskSelectionView : Window, ITaskSelectionView
    {
        private readonly LocalBackboneServer _localBackboneServer;
        private readonly List<ScriptTask> _tasksCollection;
        private SourceModule _sourceModule;

        public ITaskSelectionViewModel Model
        {
            get { return DataContext as ITaskSelectionViewModel; }
            set { DataContext = value; }
        }

        public List<ScriptTask> SelectedTasks => GetSelectedTasks();

        /// <summary>
        /// multiSelection only matters for PlayerManager and ScriptManager; PlayerIdTable always
        /// allows extended selection.
        /// </summary>
        public TaskSelectionView(bool multiSelection, List<ScriptTask> tasks, LocalBackboneServer backboneServer, SourceModule sourceModule)
        {
            _tasksCollection = tasks;
            _localBackboneServer = backboneServer;

            InitializeComponent();

            // Must follow InitializeComponent because it uses _tasksGrid; it takes the module as
            // an argument because _sourceModule is assigned only afterwards.
            SetupPlayerTaskView(sourceModule);

            _sourceModule = sourceModule;
            switch (sourceModule)
            {
                case SourceModule.PlayerManager:
                    Title = PlayerViewResources.SelectTask;
                    _tasksGrid.SelectionMode = multiSelection
                        ? DataGridSelectionMode.Extended
                        : DataGridSelectionMode.Single;
                    break;
                case SourceModule.ScriptManager:
                    Title = PlayerViewResources.SelectTasksToAssign;
                    _tasksGrid.SelectionMode = multiSelection
                        ? DataGridSelectionMode.Extended
                        : DataGridSelectionMode.Single;
                    break;
                case SourceModule.PlayerIdTable:
                    Title = PlayerViewResources.SelectTasksToAssign;
                    _tasksGrid.SelectionMode = DataGridSelectionMode.Extended;
                    break;
            }
        }

        void ITaskSelectionView.Close(bool? result)
        {
            DialogResult = result;
            Close();
        }

        private void ButtonCloseClick(object sender, RoutedEventArgs e)
        {
            // Cancelling sets false so the caller can tell it apart from OK, which sets true.
            DialogResult = false;
            Close();
        }

        private void ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            TaskSelected();
        }

        private List<ScriptTask> GetSelectedTasks()
        {
            List<ScriptTask> tasks = new List<ScriptTask>();

            // In this mode the result comes from the Selected flags on the bound collection, not
            // from row selection; a null flag counts as unselected.
            if (_sourceModule == SourceModule.PlayerIdTable)
            {
                foreach (ScriptTask scriptTask in _tasksCollection)
                {
                    if (scriptTask.Selected != null && scriptTask.Selected.Value)
                    {
                        tasks.Add(scriptTask);
                    }
                }
            }
            else
            {
                foreach (object item in _tasksGrid.SelectedItems)
                {
                    // The as cast yields null for an item that is not a ScriptTask, so such an
                    // item adds a null entry.
                    tasks.Add(item as ScriptTask);
                }
            }

            return tasks;
        }

        private void SetupPlayerTaskView(SourceModule sourceModule)
        {
            _tasksGrid.BindData(_tasksCollection);

            // Defaults are applied and then the stored layout is loaded; the loop below then makes
            // every column visible, so the header filter that follows alone decides what stays
            // shown.
            var controller = new TaskColumnController("AssignTasks", _tasksGrid, _localBackboneServer);
            controller.SetupDefaultProperties(true);
            controller.LoadTaskViewFromStorage();
            foreach (DataGridColumn column in _tasksGrid.Columns)
            {
                column.Visibility = Visibility.Visible;
            }

            // Matched against header text: PlayerManager keeps these three columns, ScriptManager
            // adds RunMode, and PlayerIdTable adds RunMode and Selected.
            List<string> visibleColumns = new List<string>() { "TaskName", "TaskPath", "ScriptName" };
            if (sourceModule != SourceModule.PlayerManager)
            {
                visibleColumns.Add("RunMode");
            }
            if (sourceModule == SourceModule.PlayerIdTable)
            {
                visibleColumns.Add("Selected");
            }

            foreach (DataGridColumn column in _tasksGrid.Columns)
            {
                // The comparison is exact and case-sensitive, so any column whose header text
                // differs from these names is collapsed.
                if (!visibleColumns.Contains(column.Header.ToString()))
                {
                    column.Visibility = Visibility.Collapsed;
                }
            }
        }

        private void TaskSelected()
        {
            DialogResult = true;
            Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        /// <summary>
        /// A double-click anywhere in the grid confirms the dialog, even when no row is selected.
        /// </summary>
        private void _tasksGrid_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TaskSelected();
        }

        private void _tasksGrid_OnGridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OK is enabled only while at least one row is selected, although in PlayerIdTable
            // mode the result comes from the Selected flags.
            _OkButton.IsEnabled = _tasksGrid.SelectedItems.Count > 0;
        }
    }
}
