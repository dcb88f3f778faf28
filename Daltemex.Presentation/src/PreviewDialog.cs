using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Data;
using Daltemex.Module;

namespace Daltemex.Presentation
{
    /// <summary>
    /// The Studio's preview window: it plays a layout the way a player shows it (the layout's content at its size, on a
    /// black background), in a window of its own over the Studio.
    /// </summary>
    public class PreviewDialog : Window
    {
        readonly Viewbox _Stage = new Viewbox { Stretch = Stretch.Uniform };

        public PreviewDialog(BackboneConnection connection, LocalBackboneServer localServer)
        {
            Connection = connection;
            LocalServer = localServer;
            Width = 800;
            Height = 600;
            Background = Brushes.Black;
            ShowInTaskbar = false;
            Content = _Stage;
        }

        public BackboneConnection Connection { get; private set; }

        public LocalBackboneServer LocalServer { get; private set; }

        /// <summary>The layout playing (null while none is).</summary>
        public PresentationFile CurrentLayout { get; private set; }

        /// <summary>Plays the layout (a copy loaded for the preview), titled with its name.</summary>
        public void PlaybackLayout(PresentationFile file, string xml, string name)
        {
            if (file == null)
                throw new ArgumentNullException("file");
            StopPlayback();
            CurrentLayout = file;
            Title = string.IsNullOrEmpty(name) ? Title : name;
            _Stage.Child = file.Content;
        }

        /// <summary>Stops the layout playing and closes it.</summary>
        public void StopPlayback()
        {
            if (CurrentLayout == null)
                return;
            _Stage.Child = null;
            CurrentLayout.Close();
            CurrentLayout = null;
        }

        protected override void OnClosed(EventArgs e)
        {
            StopPlayback();
            base.OnClosed(e);
        }
    }

    public static partial class PreviewDialogManager
    {
        private static PreviewDialog _PreviewDialog;
        private static BackboneConnection _Connection;
        private static LocalBackboneServer _LocalServer;

        /// <summary>Sets the data server the next preview window plays from (the module asking for it).</summary>
        public static void InitializePreviewDialog(BackboneConnection connection, LocalBackboneServer localServer, AddInBase module)
        {
            lock (Gate)
            {
                _Connection = connection;
                _LocalServer = localServer;
                _module = module;
            }
        }

        /// <summary>True while the preview window is open and shown.</summary>
        public static bool PreviewWidowIsShowing()
        {
            lock (Gate)
            {
                return _PreviewDialog != null && _PreviewDialog.IsVisible;
            }
        }

        /// <summary>The preview window: the open one, or a new one over the data server InitializePreviewDialog set.</summary>
        public static PreviewDialog GetPreviewDialog()
        {
            lock (Gate)
            {
                if (_PreviewDialog == null)
                {
                    var dialog = new PreviewDialog(_Connection, _LocalServer);
                    if (Application.Current != null && Application.Current.MainWindow != null && !ReferenceEquals(Application.Current.MainWindow, dialog))
                        dialog.Owner = Application.Current.MainWindow;
                    dialog.Closed += (sender, e) =>
                    {
                        lock (Gate)
                        {
                            if (ReferenceEquals(_PreviewDialog, sender))
                                _PreviewDialog = null;
                        }
                    };
                    _PreviewDialog = dialog;
                }
                return _PreviewDialog;
            }
        }
    }
}
