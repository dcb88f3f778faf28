/*
 * Tabbed-document entry for a script. It holds the script item, its editor control, a file path
 * and a test-run string. Each setter stores the value, raises the base class's PropertyChanged,
 * and then raises a matching event for that property. ScriptDocumentCollection finds documents by
 * the item, the control or the path.
 */
using System;
using Daltemex.Script.Module.Core.TabbedDocumentUI;

namespace Daltemex.Script.Editor.Module
{
    public class ScriptDocument : Document
    {
        /// <summary>
        /// Starts as empty rather than null, so a path lookup compares against "" until a path is
        /// assigned.
        /// </summary>
        private string _FilePath = string.Empty;
        private string _TestRunChangedItem = string.Empty;
        #region Events
        public event EventHandler ScriptItemChanged;
        /// <summary>
        /// Raised after PropertyChanged in the setter, so handlers of both see the new value.
        /// </summary>
        protected void OnScriptItemChanged()
        {
            if (ScriptItemChanged != null)
            {
                ScriptItemChanged(this, new EventArgs());
            }
        }
        public event EventHandler ScriptEditorControlChanged;
        protected void OnScriptEditorControlChanged()
        {
            if (ScriptEditorControlChanged != null)
            {
                ScriptEditorControlChanged(this, new EventArgs());
            }
        }
        public event EventHandler FilePathChanged;
        protected void OnFilePathChanged()
        {
            if (FilePathChanged != null)
            {
                FilePathChanged(this, new EventArgs());
            }
        }
        public event EventHandler TestRunChangedItemChanged;
        protected void OnTestRunChangedItemChanged()
        {
            if (TestRunChangedItemChanged != null)
            {
                TestRunChangedItemChanged(this, new EventArgs());
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// No equality check, so assigning the same item again still raises both notifications.
        /// </summary>
        public ScriptItem ScriptItem
        {
            get { return _ScriptItem; }
            set
            {
                _ScriptItem = value;
                OnPropertyChanged("ScriptItem");
                OnScriptItemChanged();
            }
        }
        public ScriptEditorControl ScriptEditorControl
        {
            get { return _ScriptEditorControl; }
            set
            {
                _ScriptEditorControl = value;
                OnPropertyChanged("ScriptEditorControl");
                OnScriptEditorControlChanged();
            }
        }
        /// <summary>
        /// Whatever string is stored here is what ScriptDocumentCollection compares against, with
        /// no normalization.
        /// </summary>
        public string FilePath
        {
            get { return _FilePath; }
            set
            {
                _FilePath = value;
                OnPropertyChanged("FilePath");
                OnFilePathChanged();
            }
        }
        public string TestRunChangedItem
        {
            get { return _TestRunChangedItem; }
            set
            {
                _TestRunChangedItem = value;
                OnPropertyChanged("TestRunChangedItem");
                OnTestRunChangedItemChanged();
            }
        }
        /// <summary>
        /// Null until set, so a collection lookup with a null item or control matches the first
        /// document that has none assigned.
        /// </summary>
        private ScriptItem _ScriptItem;
        private ScriptEditorControl _ScriptEditorControl;
        #endregion

    }
}
