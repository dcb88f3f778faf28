// Stand-in for the presentation engine's preview window (the engine, a renderer, is not in the suite): one window
// per program, opened by the modules' Preview command on the item selected; it shows the item's name and renders
// nothing.
using System;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Data;
using Daltemex.Module;

namespace Daltemex.Presentation
{
    /// <summary>The preview window: PlayItem shows the item in it.</summary>
    public class PreviewDialog : Window
    {
        private readonly TextBlock _Text = new TextBlock { Margin = new Thickness(12), TextWrapping = TextWrapping.Wrap };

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

        /// <summary>Plays the item in the window.</summary>
        public void PlayItem(BackboneDataItem item)
        {
            Item = item;
            Title = item == null ? string.Empty : item.Name;
            _Text.Text = item == null ? string.Empty : item.Pointer.FullPath;
        }
    }

    /// <summary>Keeps the one preview window of the program and the module that opens it.</summary>
    public static class PreviewDialogManager
    {
        private static PreviewDialog _Dialog;
        private static AddInBase _Module;

        /// <summary>The module that is active now: a preview opened later belongs to it.</summary>
        public static void SetModule(AddInBase module)
        {
            _Module = module;
        }

        /// <summary>Creates the preview window on the connection, unless one is open already.</summary>
        public static void InitializePreviewDialog(BackboneConnection connection, LocalBackboneServer localServer, AddInBase module)
        {
            if (_Dialog != null && _Dialog.Connection == connection)
            {
                return;
            }
            if (_Dialog != null)
            {
                _Dialog.Close();
            }
            _Module = module ?? _Module;
            var dialog = new PreviewDialog(connection, localServer, _Module);
            dialog.Closed += (sender, e) => { if (_Dialog == sender) _Dialog = null; };
            _Dialog = dialog;
        }

        /// <summary>Whether the preview window is open and shown.</summary>
        public static bool PreviewWidowIsShowing()
        {
            return _Dialog != null && _Dialog.IsVisible;
        }

        /// <summary>The preview window; null before InitializePreviewDialog.</summary>
        public static PreviewDialog GetPreviewDialog()
        {
            return _Dialog;
        }
    }
}
