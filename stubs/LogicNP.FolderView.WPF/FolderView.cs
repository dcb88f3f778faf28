// Stand-in for the LogicNP folder tree (LogicNP.FolderViewControl.FolderView, FolderViewWPF and their
// nodes and events) as parts 059 and 077 call it: a tree of the file system's folders, which lists the
// selected folder in an attached file list, selects a folder by path, and creates new folders. The WPF
// control hosts the Windows Forms one. Written from those callers.
using System;
using System.IO;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using LogicNP.FileViewControl;
using LogicNP.ShellObjects;

namespace LogicNP.FolderViewControl
{
    public class FolderViewNode : TreeNode
    {
        internal FolderViewNode(string path)
            : base(ShellItem.DisplayName(path))
        {
            Path = path;
        }

        public string Path { get; private set; }

        public bool IsFolder()
        {
            return ShellItem.IsFolder(Path);
        }
    }

    public class FolderViewEventArgs : EventArgs
    {
        public FolderViewEventArgs(FolderViewNode node)
        {
            Node = node;
        }

        public FolderViewNode Node { get; private set; }
    }

    public class FolderViewNodeLabelEditEventArgs : FolderViewEventArgs
    {
        public FolderViewNodeLabelEditEventArgs(FolderViewNode node, string label)
            : base(node)
        {
            Label = label;
        }

        /// <summary>The new name; null when the edit was cancelled.</summary>
        public string Label { get; private set; }
    }

    public class FolderView : UserControl
    {
        private readonly TreeView _tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false, LabelEdit = true };

        public FolderView()
        {
            Controls.Add(_tree);
            foreach (string root in Directory.GetLogicalDrives())
                _tree.Nodes.Add(NewNode(root));
            _tree.BeforeExpand += (s, e) => Fill((FolderViewNode)e.Node);
            _tree.AfterSelect += (s, e) =>
            {
                FolderViewNode node = (FolderViewNode)e.Node;
                if (FileView != null && node.IsFolder())
                    FileView.CurrentFolder = node.Path;
                if (AfterSelect != null)
                    AfterSelect(this, new FolderViewEventArgs(node));
            };
            _tree.AfterLabelEdit += (s, e) => OnAfterLabelEdit((FolderViewNode)e.Node, e);
        }

        public event EventHandler<FolderViewEventArgs> AfterSelect;

        public event EventHandler<FolderViewNodeLabelEditEventArgs> AfterLabelEdit;

        /// <summary>The file list that shows the selected folder.</summary>
        public FileView FileView { get; set; }

        public FolderViewNode SelectedNode
        {
            get { return (FolderViewNode)_tree.SelectedNode; }
        }

        /// <summary>Selects the folder at <paramref name="path"/>, opening the folders above it; false if it is not in the tree.</summary>
        public bool SelectNode(string path, bool expand)
        {
            if (string.IsNullOrEmpty(path))
                return false;
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar);
            TreeNodeCollection nodes = _tree.Nodes;
            FolderViewNode found = null;
            for (bool descended = true; descended; )
            {
                descended = false;
                foreach (FolderViewNode node in nodes)
                {
                    string nodePath = node.Path.TrimEnd(Path.DirectorySeparatorChar);
                    if (string.Equals(nodePath, full, StringComparison.OrdinalIgnoreCase) ||
                        full.StartsWith(nodePath + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) || nodePath.Length == 0)
                    {
                        found = node;
                        Fill(node);
                        nodes = node.Nodes;
                        descended = !string.Equals(nodePath, full, StringComparison.OrdinalIgnoreCase);
                        break;
                    }
                }
            }
            if (found == null || !string.Equals(found.Path.TrimEnd(Path.DirectorySeparatorChar), full, StringComparison.OrdinalIgnoreCase))
                return false;
            _tree.SelectedNode = found;
            if (expand)
                found.Expand();
            return true;
        }

        /// <summary>Creates a new folder in the selected one and selects it, for renaming when <paramref name="editLabel"/>.</summary>
        public void CreateNewFolder(bool editLabel)
        {
            FolderViewNode parent = SelectedNode;
            if (parent == null || !parent.IsFolder())
                return;
            string path = Path.Combine(parent.Path, "New Folder");
            for (int i = 2; Directory.Exists(path); i++)
                path = Path.Combine(parent.Path, "New Folder (" + i + ")");
            Directory.CreateDirectory(path);
            Fill(parent);
            SelectNode(path, false);
            if (editLabel && SelectedNode != null)
                SelectedNode.BeginEdit();
        }

        private void OnAfterLabelEdit(FolderViewNode node, NodeLabelEditEventArgs e)
        {
            if (e.Label != null && !string.Equals(e.Label, node.Text))
                Directory.Move(node.Path, Path.Combine(Path.GetDirectoryName(node.Path.TrimEnd(Path.DirectorySeparatorChar)) ?? string.Empty, e.Label));
            if (AfterLabelEdit != null)
                AfterLabelEdit(this, new FolderViewNodeLabelEditEventArgs(node, e.Label));
        }

        private static FolderViewNode NewNode(string path)
        {
            FolderViewNode node = new FolderViewNode(path);
            node.Nodes.Add(new TreeNode());
            return node;
        }

        private static void Fill(FolderViewNode node)
        {
            if (node.Nodes.Count == 1 && !(node.Nodes[0] is FolderViewNode))
            {
                node.Nodes.Clear();
                try
                {
                    foreach (string folder in Directory.GetDirectories(node.Path))
                        node.Nodes.Add(NewNode(folder));
                }
                catch (UnauthorizedAccessException)
                {
                }
            }
        }
    }

    /// <summary>The folder tree as a WPF element.</summary>
    public class FolderViewWPF : WindowsFormsHost
    {
        private readonly FolderView _view = new FolderView();

        public FolderViewWPF()
        {
            Child = _view;
            _view.AfterSelect += (s, e) => { if (AfterSelect != null) AfterSelect(this, e); };
            _view.AfterLabelEdit += (s, e) => { if (AfterLabelEdit != null) AfterLabelEdit(this, e); };
        }

        public event EventHandler<FolderViewEventArgs> AfterSelect;

        public event EventHandler<FolderViewNodeLabelEditEventArgs> AfterLabelEdit;

        public FileView FileView
        {
            get { return _view.FileView; }
            set { _view.FileView = value; }
        }

        public bool SelectNode(string path, bool expand)
        {
            return _view.SelectNode(path, expand);
        }

        public void CreateNewFolder(bool editLabel)
        {
            _view.CreateNewFolder(editLabel);
        }
    }
}
