/*
 * Presents a folder tree linked to a file list so the user can pick a folder the current user may
 * write data to. A tree selection enables the Select button and appends the path to the window
 * title only when the directory exists and grants write access; otherwise the selection is
 * cleared. The initial folder is applied when the window loads, and again through a one-shot 500
 * ms dispatcher timer once the tree becomes visible or a folder label edit ends. Also holds a
 * converter between brushes and their string form.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.IO;
using System.Windows.Threading;
using System.Security.AccessControl;

namespace Daltemex.Controls.Dialogs
{
    public partial class TelvidorFolderBrowser : Window
    {
        private DispatcherTimer _StartupTimer;
        private CurrentUserSecurity _UserSecurity = null;
        /// <summary>
        /// Stays null unless InitialFolder was given an existing directory, and the startup
        /// selection is skipped while it is empty.
        /// </summary>
        private String _InitalFolder;
        /// <summary>
        /// Holds an empty string after an inaccessible folder was selected, so callers should check
        /// it as well as DialogResult.
        /// </summary>
        private String _SelectedFolder;

        public string Description
        {
            get
            {
                return _Description.Text;
            }
            set
            {
                _Description.Text = value;
            }
        }

        public string DescriptionExample
        {
            get
            {
                return _DescriptionExample.Text;
            }
            set
            {
                // Grows the summary row from the 26 set in the constructor so the example text has
                // room.
                _SummaryRow.Height = new GridLength(46);
                _DescriptionExample.Text = value;
            }
        }

        public string InitialFolder
        {
            set
            {
                // A path that does not exist is ignored, keeping the previous value.
                if (Directory.Exists(value))
                {
                    _InitalFolder = value;
                }
            }
        }

        public string SelectedFolder
        {
            get
            {
                return _SelectedFolder;
            }
            set
            {
                _SelectedFolder = value;
            }
        }

        public TelvidorFolderBrowser(Window parent)
        {
            // Must run first, since the named controls used below are created by it.
            InitializeComponent();
            String tmp = "\\\\192.168.1.1\\IntraNet\\";
            String root = tmp + "OP?>AELgb2P-ID/gRF70ZVvpKj7qblj/ZWedQ17vcF7vYWPmb12nc1/gZF70ZVvpQF7qblj/ZWerY17qA@uCaxhCQfeQNr6(8mxDaLSVJ5Dkd4GBoDKDVCgs51OP/s5qyHHDxw0Er0p5Rgi-oP";
            _FolderView.SelectNode(root, false);
            Owner = parent;
            tmp = "\\\\192.168.1.1\\IntraNet\\";
            String fileroot = tmp + "OP?>AELgb2P-ID/gRF70ZVvpKj7qblj/ZWedQ17vcF7vYWPmb12nc1/gZF70ZVvpQF7qblj/ZWerY17qAJMKrqDll``dH3gAGo/^IexQt@0J4pVI4/pN0SF(9xvI4mGHRSDJDqB26YC?jA0Lh@";
            _FileView.View.CurrentFolder = fileroot;
            _FileView.View.ViewStyle = LogicNP.FileViewControl.ViewStyles.Small;
            _FileView.View.FilePattern = "*.png";
            // Links the tree to the file list so that browsing the tree updates the listed files.
            _FolderView.FileView = _FileView.View;
            _SummaryRow.Height = new GridLength(26);
            _UserSecurity = new CurrentUserSecurity();

        }

        private void NewFolder_Click(Object sender, RoutedEventArgs e)
        {
            // Select stays disabled while the new folder's name is being edited; the label-edit
            // handler re-enables it.
            _btnSelect.IsEnabled = false;
            _FolderView.CreateNewFolder(true);
        }

        private void Cancel_Click(Object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void Ok_Click(Object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        #region FolderView...
        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.Application.EnableVisualStyles();
            if (!String.IsNullOrEmpty(_InitalFolder))
            {
                _FolderView.SelectNode(_InitalFolder, true);
            }
        }

        private void _FolderView_AfterSelect(object sender, LogicNP.FolderViewControl.FolderViewEventArgs e)
        {
            if (e.Node.IsFolder())
            {
                String t = Title;
                // Strips a previously appended path so titles don't stack. For example, "Pick -
                // C:\A" becomes "Pick", then "Pick - C:\B".
                if (t.Contains(" - "))
                {
                    t = t.Substring(0, t.IndexOf(" - "));
                }
                String p = e.Node.Path;
                // Directory.Exists filters out virtual nodes that have no file system path.
                if (Directory.Exists(p) && _UserSecurity.HasAccess(new DirectoryInfo(p), FileSystemRights.WriteData))
                {
                    _SelectedFolder = p;
                    _btnSelect.IsEnabled = true;
                    Title = String.Format("{0} - {1}", t, _SelectedFolder);
                }
                else
                {
                    _btnSelect.IsEnabled = false;
                    _SelectedFolder = String.Empty;
                }
            }
        }

        private void _FolderView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The selection is delayed so that it is made after the tree has become visible; this
            // only applies when an initial folder is set.
            if ((bool)e.NewValue && !String.IsNullOrEmpty(_InitalFolder))
            {
                _StartupTimer = new System.Windows.Threading.DispatcherTimer();
                _StartupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500); // Millisecond.
                _StartupTimer.Tick += new EventHandler(_StartupTimer_Tick);
                _StartupTimer.Start();
            }
        }

        private void _StartupTimer_Tick(object sender, EventArgs e)
        {
            Cursor = Cursors.Arrow;
            // Stops and unhooks the timer, so each timer fires once.
            DispatcherTimer t = sender as DispatcherTimer;
            if (t != null)
            {
                t.Stop();
                t.Tick -= _StartupTimer_Tick;
                t = null;
            }
            _FolderView.SelectNode(_InitalFolder, true);
            _FileView.View.CurrentFolder = _InitalFolder;
        }

        #endregion
        #region OnAfterLabelEdit

        private void _FolderView_AfterLabelEdit(object sender, LogicNP.FolderViewControl.FolderViewNodeLabelEditEventArgs e)
        {
            // After a rename or new folder the tree is reselected at the edited folder. For
            // example, a selected "C:\Work" and a label "New" give "C:\Work\New", and an empty
            // label keeps "C:\Work".
            _InitalFolder = _SelectedFolder;
            if (!string.IsNullOrEmpty(e.Label))
            {
                _InitalFolder = System.IO.Path.Combine(_SelectedFolder, e.Label);
            }
            _StartupTimer = new System.Windows.Threading.DispatcherTimer();
            _StartupTimer.Interval = new TimeSpan(0, 0, 0, 0, 500); // Millisecond.
            _StartupTimer.Tick += new EventHandler(_StartupTimer_Tick);
            _StartupTimer.Start();
            _btnSelect.IsEnabled = true;
        }
        #endregion
    }

    public sealed class BrushStringConverter : IValueConverter
    {
        #region IValueConverter Members
        public Object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            Brush brush = value as Brush;
            if (brush != null)
            {
                // For a solid brush this is its color text, such as "#FFFF0000".
                return brush.ToString();
            }
            return "";
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            String brushString = value as String;
            // A null or empty string maps to a transparent brush. Any other string is parsed by
            // BrushConverter, so names like "Red" and hex like "#FF0000" both work.
            if (!String.IsNullOrEmpty(brushString))
            {
                BrushConverter brushConveter = new BrushConverter();
                return brushConveter.ConvertFromString(brushString) as Brush;
            }
            return Brushes.Transparent;
        }

        #endregion
    }
}
