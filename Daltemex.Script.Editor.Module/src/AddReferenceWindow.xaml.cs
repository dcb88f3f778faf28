/*
 * Lets the user pick assemblies from two grids and returns them through SelectedAssemblies once OK
 * is pressed; one grid is filled from a GAC enumerator and the other from a framework enumerator.
 * The first time visibility changes while no GAC enumerator exists, a background task builds and
 * loads both enumerators in turn. Each directory and file the GAC scan visits is shown as a line
 * in a status list. After each load, the task posts work to the dispatcher that binds the grid and
 * sorts its first column ascending, and after both it hides the status panel. OK refuses to close
 * with an empty selection, while Cancel closes with a false result.
 */
using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using Daltemex.Controls.StandardGrid;
using Daltemex.Script.Editor.Module.Properties;

namespace Daltemex.Script.Editor.Module
{
    public partial class AddReferenceWindow : Window, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raised by the GacAssemblyEnumerator setter right after PropertyChanged, so listeners get
        /// both notifications on whatever thread performed the assignment.
        /// </summary>
        public event EventHandler GacAssemblyEnumeratorChanged;

        protected void OnGacAssemblyEnumeratorChanged()
        {
            if (GacAssemblyEnumeratorChanged != null)
                GacAssemblyEnumeratorChanged(this, new EventArgs());
        }

        public event EventHandler FrameworkAssemblyEnumeratorChanged;

        protected void OnFrameworkAssemblyEnumeratorChanged()
        {
            if (FrameworkAssemblyEnumeratorChanged != null)
                FrameworkAssemblyEnumeratorChanged(this, new EventArgs());
        }

        private GacAssemblyEnumerator _GacAssemblyEnumerator;
        public GacAssemblyEnumerator GacAssemblyEnumerator
        {
            get { return _GacAssemblyEnumerator; }
            // The setter is private and is only called from the background task, so both change
            // events fire on a worker thread, not the UI thread.
            private set
            {
                _GacAssemblyEnumerator = value;
                OnPropertyChanged("GacAssemblyEnumerator");
                OnGacAssemblyEnumeratorChanged();
            }
        }

        private FrameworkAssemblyEnumerator _FrameworkAssemblyEnumerator;
        public FrameworkAssemblyEnumerator FrameworkAssemblyEnumerator
        {
            get { return _FrameworkAssemblyEnumerator; }
            // The setter is public, unlike the GAC one, and the assignment at load time also
            // raises both events on the worker thread.
            set
            {
                _FrameworkAssemblyEnumerator = value;
                OnPropertyChanged("FrameworkAssemblyEnumerator");
                OnFrameworkAssemblyEnumeratorChanged();
            }
        }

        /// <summary>
        /// Builds a new array on every read, with framework selections first and GAC selections
        /// after them; an assembly selected in both grids appears twice.
        /// </summary>
        public AssemblyName[] SelectedAssemblies
        {
            get
            {
                var list = new List<AssemblyName>();

                if (_FrameworkGrid.SelectedItems.Count > 0)
                    foreach (AssemblyName assembly in _FrameworkGrid.SelectedItems)
                        list.Add(assembly);

                if (_GACGrid.SelectedItems.Count > 0)
                    foreach (AssemblyName assembly in _GACGrid.SelectedItems)
                        list.Add(assembly);

                return list.ToArray();
            }
        }

        public AddReferenceWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Fires on both show and hide; a load starts only while GacAssemblyEnumerator is still
        /// null.
        /// </summary>
        private void Window_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            //We will be loading assemblies the 1st time this screen is opened
            if (GacAssemblyEnumerator == null)
            {
                Action task = () =>
                {
                    // Assigned before the handlers are attached and before loading, so the
                    // property is non-null while the scan is still running.
                    GacAssemblyEnumerator = new GacAssemblyEnumerator();
                    // With a dispatcher set, the enumerator posts each found assembly to the UI
                    // thread instead of adding it from a worker thread.
                    GacAssemblyEnumerator.UIDispatcher = this.Dispatcher;
                    GacAssemblyEnumerator.EnumeratingDirectory += GacAssemblyEnumerator_EnumeratingDirectory;
                    GacAssemblyEnumerator.EvaluatingFile += GacAssemblyEnumerator_EvaluatingFile;
                    // Blocks this task until the whole tree has been walked; errors inside the
                    // scan are swallowed by the enumerator.
                    GacAssemblyEnumerator.LoadAssemblies();
                    Action action1 = () =>
                    {
                        // Runs on the UI thread because the grids belong to it, and it is queued
                        // only after LoadAssemblies has returned.
                        _GACGrid.ItemSource = GacAssemblyEnumerator.Assemblies;
                        _GACGrid.Columns[0].SortDirection = System.ComponentModel.ListSortDirection.Ascending;
                    };
                    this.Dispatcher.BeginInvoke(action1);

                    // The framework load starts only after the GAC load has finished, on the same
                    // task and without status handlers, so the status list shows GAC progress
                    // only.
                    FrameworkAssemblyEnumerator = new FrameworkAssemblyEnumerator();
                    FrameworkAssemblyEnumerator.UIDispatcher = this.Dispatcher;
                    FrameworkAssemblyEnumerator.LoadAssemblies();
                    Action action2 = () =>
                    {
                        _FrameworkGrid.ItemSource = FrameworkAssemblyEnumerator.Assemblies;
                        _FrameworkGrid.Columns[0].SortDirection = System.ComponentModel.ListSortDirection.Ascending;
                    };
                    this.Dispatcher.BeginInvoke(action2);

                    // Queued last, so it runs after both grid bindings and after every status line
                    // the GAC scan queued.
                    Action hideStatusListboxAction = () => { _StatusDockPanel.Visibility = Visibility.Hidden; };
                    this.Dispatcher.BeginInvoke(hideStatusListboxAction);
                };

                var t = new Task(task);
                t.Start();
            }
        }
        /// <summary>
        /// The enumerator raises this on its worker threads, so the handler only queues the status
        /// line for the UI thread.
        /// </summary>
        void GacAssemblyEnumerator_EnumeratingDirectory(object sender, DirectoryEventArgs e)
        {
            Action action = () =>
            {
                AddStatusListBoxLine(e.Directory.FullName);
            };
            this.Dispatcher.BeginInvoke(action);
        }
        void GacAssemblyEnumerator_EvaluatingFile(object sender, FileEventArgs e)
        {
            Action action = () =>
            {
                AddStatusListBoxLine(e.File.FullName);
            };
            this.Dispatcher.BeginInvoke(action);
        }
        /// <summary>
        /// Runs on the UI thread through the handlers' BeginInvoke; one line is added per directory
        /// and file visited, and the list is never cleared.
        /// </summary>
        private void AddStatusListBoxLine(string listBoxLine)
        {
            _StatusListBox.Items.Add(listBoxLine);
            //This causes the ListBox to scroll
            _StatusListBox.SelectedIndex = _StatusListBox.Items.Count - 1;
            _StatusListBox.ScrollIntoView(_StatusListBox.Items[_StatusListBox.Items.Count - 1]);
        }
        /// <summary>
        /// With an empty selection, a message is shown and the window stays open with DialogResult
        /// unset; otherwise the caller can read SelectedAssemblies after the dialog returns.
        /// </summary>
        private void _OKButton_Click(object sender, RoutedEventArgs e)
        {
            var assemblies = SelectedAssemblies;

            if (assemblies.Length == 0)
            {
                MessageBox.Show(Properties.Resources.NoAssembliesSelected);
                return;
            }

            // Setting DialogResult is only allowed on a window opened with ShowDialog; WPF throws
            // otherwise.
            this.DialogResult = true;
            this.Close();
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
