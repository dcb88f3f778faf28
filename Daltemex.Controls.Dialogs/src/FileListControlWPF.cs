using Daltemex.Controls.FileOpenSaveDialog.FileSystemControl;
using LogicNP.FileViewControl;
using LogicNP.FolderViewControl;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>The local disk's file list (LogicNP FileView) as a WPF element.</summary>
    public class FileListControlWPF : CustomWindowsFormsHost
    {
        private FileView _view;

        public FileListControlWPF()
        {
            View = new FileView();
        }

        /// <summary>The hosted list; set to null when the tab that owns it closes.</summary>
        public FileView View
        {
            get { return _view; }
            set
            {
                _view = value;
                Child = value;
            }
        }

        /// <summary>The folder the list shows.</summary>
        public string InitialDirectory
        {
            get { return _view.CurrentFolder; }
            set { _view.CurrentFolder = value; }
        }
    }

    /// <summary>The local disk's folder tree (LogicNP FolderView) as a WPF element.</summary>
    public class FileTreeControlWPF : CustomWindowsFormsHost
    {
        private readonly FolderView _view = new FolderView();

        public FileTreeControlWPF()
        {
            Child = _view;
        }

        public FolderView View
        {
            get { return _view; }
        }
    }
}
