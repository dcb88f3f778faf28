/*
 * Lets the user pick a running application that has a main window, and returns a text expression
 * that identifies it by name and, optionally, by window title. On load the list shows a single
 * "Loading..." placeholder. A one-shot timer then starts a background process scan, and the sorted
 * results replace the placeholder. Choosing an item by double-click or OK builds SelectedProcess
 * and closes the dialog with a true result. The test button positions the chosen application's
 * window and reports its window handle.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Daltemex.Presentation.Zones;


namespace Daltemex.Presentation.Design.Dialogs
{
    /// <summary>
    /// Snapshot of one process taken during the scan; the list shows these values and the selection
    /// expression is built from them.
    /// </summary>
    public class WindowProcess
    {
        public string Name { get; set; }
        public string WindowTitle { get; set; }
        public string FilePath { get; set; }
        public int Id { get; set; }

        public WindowProcess(int id, string name, string title, string path)
        {
            this.Id = id;
            this.Name = name;
            this.WindowTitle = title;
            this.FilePath = path;
        }
    }
    /// <summary>
    /// Interaction logic for SelectProcessDlg.xaml
    /// </summary>
    public partial class SelectProcessDlg : Window
    {
        public string SelectedProcess
        {
            get;
            private set;
        }

        public List<WindowProcess> WindowsProcesses
        {
            get;
            private set;
        }

        public SelectProcessDlg()
        {
            //
            // Set container as the owner
            //
            this.Owner = Application.Current.MainWindow;

            InitializeComponent();

            this.Loaded += new RoutedEventHandler(Window1_Loaded);

            _cbUseTitle.IsChecked = false;
            // Binding expressions in the list resolve against this dialog.
            _processList.DataContext = this;
        }

        private async Task<List<WindowProcess>> GetAllApplications()
        {
            var windowsProcesses = new List<WindowProcess>();

            // The scan runs on a thread-pool thread so the dialog stays responsive; the results
            // are sorted only after the await returns.
            await Task.Run(() =>
            {
                Process[] processes = Process.GetProcesses();

                foreach (Process p in processes)
                {
                    // Any process that throws while its properties are read is left out, and the
                    // scan goes on with the next one.
                    try
                    {
                        // Only processes with a main window and a readable module file name are
                        // kept.
                        if (p.MainWindowHandle != IntPtr.Zero && p.MainModule != null && p.MainModule.FileName != null)
                        {
                            var windowPrcss = new WindowProcess(p.Id, p.ProcessName, p.MainWindowTitle, p.MainModule.FileName);
                            windowsProcesses.Add(windowPrcss);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
            });

            // Sorted by process name for display.
            return windowsProcesses.OrderBy(p => p.Name).ToList();
        }

        private void Window1_Loaded(object sender, RoutedEventArgs e)
        {
            this.WindowsProcesses = new List<WindowProcess>();

            WindowProcess windowPrcss = new WindowProcess(0, "Loading...", "", "");
            this.WindowsProcesses.Add(windowPrcss);

            _processList.Binding = this.WindowsProcesses;

            // A 100 ms DispatcherTimer defers the scan until the window has loaded and shown its
            // placeholder entry.
            var timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Tick += new EventHandler(Timer_Tick);
            timer.Start();
        }

        private async void Timer_Tick(object sender, EventArgs e)
        {
            var timer = sender as DispatcherTimer;
            if (timer != null)
            {
                // The handler detaches itself and stops the timer, so the scan runs once per load.
                timer.Tick -= new EventHandler(Timer_Tick);
                timer.Stop();
                timer = null;
            }

            this.Cursor = Cursors.Wait;

            // A new list is assigned and bound, replacing the placeholder entry; the wait cursor
            // shows until it arrives.
            this.WindowsProcesses = await GetAllApplications();
            _processList.Binding = this.WindowsProcesses;
            this.Title = "Select Application";
            this.Cursor = Cursors.Arrow;
        }

        private void _ListBoxGroup_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // OK is enabled only while an item is selected.
            this.btnOK.IsEnabled = _processList.SelectedItem != null;
        }

        private void Process_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            UserHasMadeSelection();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            UserHasMadeSelection();
        }

        private void UserHasMadeSelection()
        {
            var wp = _processList.SelectedItem as WindowProcess;

            // Builds, for example, Name: "viewer", or with the title box checked Name: "viewer",
            // Title: "Report"; setting DialogResult then closes the modal dialog.
            this.SelectedProcess = "Name: \"" + wp.Name + "\"" + (_cbUseTitle.IsChecked.Value ? ", Title: \"" + wp.WindowTitle + "\"" : string.Empty);

            DialogResult = true;
        }

        private void btnTest_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens if no item is selected.
            var wp = _processList.SelectedItem as WindowProcess;
            if (wp == null)
                return;

            var applicationSelectionExpression = "Name: \"" + wp.Name + "\"" + (_cbUseTitle.IsChecked.Value ? ", Title: \"" + wp.WindowTitle + "\"" : string.Empty);

            var applicationSelectionExpressions = applicationSelectionExpression.Split(new string[] { "\","  }, StringSplitOptions.RemoveEmptyEntries);

            foreach (var applicationSelectionCritera in applicationSelectionExpressions)
            {
                var item = applicationSelectionCritera.Trim();
                var applicationSelectionValue = item.Substring(item.IndexOf(": \"") + 3);
                if (applicationSelectionValue.EndsWith("\""))
                    applicationSelectionValue = applicationSelectionValue.Substring(0, applicationSelectionValue.Length - 1);

                if (item.StartsWith("Name:", StringComparison.OrdinalIgnoreCase))
                {
                }
                else if (item.StartsWith("Title:", StringComparison.OrdinalIgnoreCase))
                {
                }
            }

            // Find Process by its name and resize its window then.
            AppHelper.PositionApplication(wp.Name, wp.WindowTitle, 100, 100, 800, 600);

            // GetProcessesByName matches the process name, and only the first match's window
            // handle is reported.
            Process[] processes = Process.GetProcessesByName(wp.Name);
            if (processes.Count() > 0)
                MessageBox.Show($"Found {wp.Name} Window Handle is " + processes[0].MainWindowHandle.ToString());
            else
                MessageBox.Show("Process not found");
        }
    }
}
