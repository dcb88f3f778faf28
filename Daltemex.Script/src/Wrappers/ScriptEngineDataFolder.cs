using System;
using Daltemex.Data;
using Daltemex.Script.Helpers;

namespace Daltemex.Script.Wrappers
{
    /// <summary>
    /// Helper FolderWrapper class to return a ScriptEngineDataFolder object.
    /// </summary>
    public class ScriptEngineDataFolder : FolderWrapper
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScriptEngineDataFolder"/> class.
        /// </summary>
        /// <param name="connection">The connection.</param>
        /// <param name="folder">The folder.</param>
        /// <param name="mode">The mode.</param>
        public ScriptEngineDataFolder(BackboneConnection connection, BackboneDataFolder folder, Mode mode)
            : base(connection, folder, mode)
        {
        }

        /// <summary>
        /// Occurs when child Tasks folder has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler TasksFolderChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:TasksFolderChanged" /> event.
        /// </summary>
        protected void OnTasksFolderChanged()
        {
            // Events start with an empty handler, so raising them needs no null check.
            TasksFolderChanged(this, new EventArgs());
        }

        /// <summary>
        /// Occurs when child ManualRunRequests folder has changed.
        /// </summary>
        [field: NonSerialized]
        public event EventHandler ManualRunRequestsFolderChanged = delegate { };

        /// <summary>
        /// Raises the <see cref="E:ManualRunRequestsFolderChanged" /> event.
        /// </summary>
        protected void OnManualRunRequestsFolderChanged()
        {
            ManualRunRequestsFolderChanged(this, new EventArgs());
        }

        /// <summary>
        /// Null until assigned through the private setter; the attribute's "Tasks" string is
        /// separate from the property name.
        /// </summary>
        private ScriptEngineTasksFolder _TasksFolder = null;

        /// <summary>
        /// Gets or sets the tasks folder.
        /// </summary>
        /// <value>The tasks folder.</value>
        [ChildFolderAttribute("Tasks")]
        public ScriptEngineTasksFolder TasksFolder
        {
            get { return _TasksFolder; }
            private set
            {
                // Each assignment raises PropertyChanged and then TasksFolderChanged, whether or
                // not the folder differs.
                _TasksFolder = value;
                OnPropertyChanged("TasksFolder");
                OnTasksFolderChanged();
            }
        }

        /// <summary>
        /// The attribute name "Manual Run Requests" contains spaces and differs from the property
        /// name, and renaming the property leaves it unchanged. The field is null until assigned.
        /// </summary>
        private ScriptEngineManualRunRequestsFolder _ManualRunRequestsFolder = null;

        /// <summary>
        /// Gets or sets the manual run requests folder.
        /// </summary>
        /// <value>The manual run requests folder.</value>
        [ChildFolderAttribute("Manual Run Requests")]
        public ScriptEngineManualRunRequestsFolder ManualRunRequestsFolder
        {
            get { return _ManualRunRequestsFolder; }
            private set
            {
                // The field is set before both notifications fire, and they fire on every
                // assignment.
                _ManualRunRequestsFolder = value;
                OnPropertyChanged("ManualRunRequestsFolder");
                OnManualRunRequestsFolderChanged();
            }
        }
    }
}
