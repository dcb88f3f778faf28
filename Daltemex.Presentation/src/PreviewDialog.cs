using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Daltemex.Data;
using Daltemex.Module;

namespace Daltemex.Presentation
{
    /// <summary>
    /// The preview window the modules' Preview command opens: PlayItem shows the item selected (045's data manager);
    /// PlaybackLayout plays a layout the way a player shows it (the layout's content at its size, on a black
    /// background). The layout renderer that plays media is not in the suite: for an item the window names the item and
    /// its path.
    /// </summary>
    public class PreviewDialog : Window
    {
        private readonly TextBlock _Text = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };
        private readonly Viewbox _Stage = new Viewbox { Stretch = Stretch.Uniform };

        public PreviewDialog(BackboneConnection connection, LocalBackboneServer localServer, AddInBase module)
        {
            Connection = connection;
            LocalServer = localServer;
            Module = module;
            Width = 480;
            Height = 320;
            Content = _Text;
            if (module != null && module.Host != null && module.Host.ApplicationMainForm != null && module.Host.ApplicationMainForm.IsVisible)
            {
                Owner = module.Host.ApplicationMainForm;
            }
        }

        public BackboneConnection Connection { get; private set; }

        public LocalBackboneServer LocalServer { get; private set; }

        public AddInBase Module { get; private set; }

        /// <summary>The item played last; null before the first.</summary>
        public BackboneDataItem Item { get; private set; }

        /// <summary>The layout playing (null while none is).</summary>
        public PresentationFile CurrentLayout { get; private set; }

        /// <summary>Plays the item in the window.</summary>
        public void PlayItem(BackboneDataItem item)
        {
            StopPlayback();
            Item = item;
            Title = item == null ? string.Empty : item.Name;
            _Text.Text = item == null ? string.Empty : item.Pointer.FullPath;
        }

        /// <summary>Plays the layout (a copy loaded for the preview), titled with its name.</summary>
        public void PlaybackLayout(PresentationFile file, string xml, string name)
        {
            if (file == null)
                throw new ArgumentNullException("file");
            StopPlayback();
            CurrentLayout = file;
            Title = string.IsNullOrEmpty(name) ? Title : name;
            Width = 800;
            Height = 600;
            Background = Brushes.Black;
            _Stage.Child = file.Content;
            Content = _Stage;
        }

        /// <summary>Stops the layout playing and closes it.</summary>
        public void StopPlayback()
        {
            if (CurrentLayout == null)
                return;
            _Stage.Child = null;
            Content = _Text;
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
        private static PreviewDialog _Dialog;
        private static BackboneConnection _Connection;
        private static LocalBackboneServer _LocalServer;

        /// <summary>Creates the preview window on the connection for the module, unless one is open on it already.</summary>
        public static void InitializePreviewDialog(BackboneConnection connection, LocalBackboneServer localServer, AddInBase module)
        {
            _Connection = connection;
            _LocalServer = localServer;
            if (_Dialog != null && _Dialog.Connection == connection)
            {
                return;
            }
            if (_Dialog != null)
            {
                _Dialog.Close();
            }
            _module = module ?? _module;
            var dialog = new PreviewDialog(connection, localServer, _module);
            dialog.Closed += (sender, e) => { if (_Dialog == sender) _Dialog = null; };
            _Dialog = dialog;
        }

        /// <summary>Whether the preview window is open and shown.</summary>
        public static bool PreviewWidowIsShowing()
        {
            return _Dialog != null && _Dialog.IsVisible;
        }

        /// <summary>
        /// The preview window; after one was closed, a new one on the connection InitializePreviewDialog set last (null
        /// before InitializePreviewDialog).
        /// </summary>
        public static PreviewDialog GetPreviewDialog()
        {
            if (_Dialog == null && _Connection != null)
            {
                InitializePreviewDialog(_Connection, _LocalServer, _module);
            }
            return _Dialog;
        }
    }
}
