/*
 * Wraps a backbone data folder that belongs to one script engine. It exposes the folder's Tasks
 * and RunRequests subfolders and its settings, name and heartbeat items as properties. Each
 * property raises both PropertyChanged and its own event when reassigned. The constructor first
 * subscribes to its own item-changed events and then asks the base class to find or create each
 * subfolder and item, so assignments to those properties relink the Events or RunRequests
 * collection, reload ScriptEngineSettings, or hook the heartbeat item's ValueChanged. The
 * heartbeat time is kept in its data item as invariant-culture text and is turned back into a
 * nullable DateTime on every read.
 */
using System;
using System.Globalization;
using Daltemex.Script.Service.Settings;
using Daltemex.Data;

namespace Daltemex.Script.Decorators
{
    public class ScriptEngineFolderDecorator : ApplicationBackboneDataFolderDecorator
    {
        private BackboneDataFolder _TasksFolder;
        /// <summary>
        /// Assigning this raises TasksFolderChanged, whose handler in this class relinks Events to
        /// the new folder; the setter does not compare with the old value, so assigning the same
        /// folder relinks again.
        /// </summary>
        public BackboneDataFolder TasksFolder
        {
            get { return _TasksFolder; }
            private set
            {
                _TasksFolder = value;
                OnPropertyChanged("TasksFolder");
                OnTasksFolderChanged();
            }
        }
        public event EventHandler TasksFolderChanged;
        protected void OnTasksFolderChanged()
        {
            if (TasksFolderChanged != null)
                TasksFolderChanged(this, new EventArgs());
        }

        /// <summary>
        /// Created once and never replaced; only its link to a folder changes, so references held
        /// to this collection stay valid when TasksFolder is reassigned.
        /// </summary>
        private readonly ScriptTaskDecoratorCollection _Events =
            new ScriptTaskDecoratorCollection();
        public ScriptTaskDecoratorCollection Events
        {
            get { return _Events; }
        }

        private BackboneDataFolder _RunRequestsFolder;
        public BackboneDataFolder RunRequestsFolder
        {
            get { return _RunRequestsFolder; }
            private set
            {
                _RunRequestsFolder = value;
                OnPropertyChanged("RunRequestsFolder");
                OnRunRequestsFolderChanged();
            }
        }
        public event EventHandler RunRequestsFolderChanged;
        protected void OnRunRequestsFolderChanged()
        {
            if (RunRequestsFolderChanged != null)
                RunRequestsFolderChanged(this, new EventArgs());
        }

        /// <summary>
        /// Like Events, this instance is fixed and is relinked to RunRequestsFolder whenever that
        /// property is assigned.
        /// </summary>
        private readonly ManualRunRequestDecoratorCollection _RunRequests =
            new ManualRunRequestDecoratorCollection();
        public ManualRunRequestDecoratorCollection RunRequests
        {
            get { return _RunRequests; }
        }

        private BackboneDataItem _ScriptEngineSettingsDataItem;
        public BackboneDataItem ScriptEngineSettingsDataItem
        {
            get { return _ScriptEngineSettingsDataItem; }
            private set
            {
                _ScriptEngineSettingsDataItem = value;
                OnPropertyChanged("ScriptEngineSettingsDataItem");
                OnScriptEngineSettingsDataItemChanged();
            }
        }
        public event EventHandler ScriptEngineSettingsDataItemChanged;
        protected void OnScriptEngineSettingsDataItemChanged()
        {
            if (ScriptEngineSettingsDataItemChanged != null)
                ScriptEngineSettingsDataItemChanged(this, new EventArgs());
        }

        private BackboneDataItem _ScriptEngineNameDataItem;
        public BackboneDataItem ScriptEngineNameDataItem
        {
            get { return _ScriptEngineNameDataItem; }
            private set
            {
                _ScriptEngineNameDataItem = value;
                OnPropertyChanged("ScriptEngineNameDataItem");
                OnScriptEngineNameDataItemChanged();
            }
        }
        public event EventHandler ScriptEngineNameDataItemChanged;
        protected void OnScriptEngineNameDataItemChanged()
        {
            if (ScriptEngineNameDataItemChanged != null)
                ScriptEngineNameDataItemChanged(this, new EventArgs());
        }

        /// <summary>
        /// Starts as an empty settings object before any settings item is found; the settings-item
        /// handler replaces it with a fresh instance on each reassignment and with null when the
        /// item is null, so readers must allow for null.
        /// </summary>
        private ScriptEngineSettings _ScriptEngineSettings =
            new ScriptEngineSettings();
        public ScriptEngineSettings ScriptEngineSettings
        {
            get { return _ScriptEngineSettings; }
            private set
            {
                _ScriptEngineSettings = value;
                OnPropertyChanged("ScriptEngineSettings");
                OnScriptEngineSettingsChanged();
            }
        }
        public event EventHandler ScriptEngineSettingsChanged;
        protected void OnScriptEngineSettingsChanged()
        {
            if (ScriptEngineSettingsChanged != null)
                ScriptEngineSettingsChanged(this, new EventArgs());
        }

        private BackboneDataItem _HeartbeatTimeDataItem;
        public BackboneDataItem HeartbeatTimeDataItem
        {
            get { return _HeartbeatTimeDataItem; }
            private set
            {
                _HeartbeatTimeDataItem = value;
                OnPropertyChanged("HeartbeatTimeDataItem");
                OnHeartbeatTimeDataItemChanged();
            }
        }

        /// <summary>
        /// Has no backing field: each read parses the current text of HeartbeatTimeDataItem, so
        /// edits made to the item elsewhere are seen immediately.
        /// </summary>
        public DateTime? HeartbeatTime
        {
            get
            {
                if (HeartbeatTimeDataItem != null)
                {
                    DateTime heartbeatTime;
                    string heartbeatText = HeartbeatTimeDataItem.Value.ToString();
                    // Tries the invariant culture first, which matches what the setter writes,
                    // then the current culture for text written some other way; an empty value,
                    // text that neither parse accepts, or a missing item all yield null.
                    if (DateTime.TryParse(heartbeatText, CultureInfo.InvariantCulture, DateTimeStyles.None, out heartbeatTime)
                        || DateTime.TryParse(heartbeatText, out heartbeatTime))
                    {
                        return heartbeatTime;
                    }
                }
                
                return null;
            }

            set
            {
                if (HeartbeatTimeDataItem != null)
                {
                    // Null is stored as an empty string, which both parses in the getter reject,
                    // so it reads back as null.
                    if (!value.HasValue)
                    {
                        HeartbeatTimeDataItem.Value = string.Empty;
                    }
                    else
                    {
                        // Twelve-hour clock with an AM/PM marker; for example 14:05:09 on 3 March
                        // 2021 is written as "2021-03-03 02:05:09 PM", which the getter reads back
                        // as 14:05:09 whatever the current culture's AM/PM designators are.
                        HeartbeatTimeDataItem.Value = value.Value.ToString("yyyy-MM-dd hh:mm:ss tt", CultureInfo.InvariantCulture);
                    }
                }

                // These notifications fire even when there is no item and nothing was stored, so
                // listeners may see HeartbeatTime change while it still reads null.
                OnPropertyChanged("HeartbeatTime");
                OnHeartbeatTimeChanged();
            }
        }

        public event EventHandler HeartbeatTimeDataItemChanged;
        protected void OnHeartbeatTimeDataItemChanged()
        {
            if (HeartbeatTimeDataItemChanged != null)
                HeartbeatTimeDataItemChanged(this, new EventArgs());
        }

        /// <summary>
        /// Raised by the HeartbeatTime setter and also when the heartbeat item is reassigned or its
        /// value changes, so it covers edits made to the stored text from elsewhere.
        /// </summary>
        public event EventHandler HeartbeatTimeChanged;
        protected void OnHeartbeatTimeChanged()
        {
            if (HeartbeatTimeChanged != null)
                HeartbeatTimeChanged(this, new EventArgs());
        }

        private BackboneDataItem _HeartbeatStatusDataItem;
        public BackboneDataItem HeartbeatStatusDataItem
        {
            get { return _HeartbeatStatusDataItem; }
            private set
            {
                _HeartbeatStatusDataItem = value;
                OnPropertyChanged("HeartbeatStatusDataItem");
                OnHeartbeatStatusDataItemChanged();
            }
        }
        public event EventHandler HeartbeatStatusDataItemChanged;
        protected void OnHeartbeatStatusDataItemChanged()
        {
            if (HeartbeatStatusDataItemChanged != null)
                HeartbeatStatusDataItemChanged(this, new EventArgs());
        }

        public ScriptEngineFolderDecorator(BackboneConnection connection, BackboneDataFolder backboneDataFolder, bool createFoldersAndItems) : base(connection, backboneDataFolder, createFoldersAndItems)
        {
            ConstructorCommon();
        }

        /// <summary>
        /// Order matters: the handlers are attached before the find-or-create calls, so any
        /// property assignment those calls cause is already observed and the collections and
        /// settings get set up.
        /// </summary>
        private void ConstructorCommon()
        {
            TasksFolderChanged += ScriptEngineFolderDecorator_TasksFolderChanged;
            RunRequestsFolderChanged += ScriptEngineFolderDecorator_RunRequestsFolderChanged;
            ScriptEngineNameDataItemChanged += ScriptEngineFolderDecorator_ScriptEngineNameDataItemChanged;
            ScriptEngineSettingsDataItemChanged += ScriptEngineFolderDecorator_ScriptEngineSettingsDataItemChanged;
            HeartbeatTimeDataItemChanged += ScriptEngineFolderDecorator_HeartbeatTimeDataItemChanged;

            // The third argument of each call matches the name of a property declared above; the
            // first names the parent folder, DataFolder for the subfolders and SettingsFolder for
            // the items.
            FindCreateSubFolder("DataFolder", "Tasks", "TasksFolder", 5000);
            FindCreateSubFolder("DataFolder", "RunRequests", "RunRequestsFolder", 5000);
            FindCreateItem("SettingsFolder", "ScriptEngineSettings", "ScriptEngineSettingsDataItem", string.Empty, 5000);
            // The default name embeds HostName; for a host called build01, a newly created item
            // would hold "Script Engine (build01)".
            FindCreateItem("SettingsFolder", "Name", "ScriptEngineNameDataItem", "Script Engine (" + HostName + ")", 5000);
            // Heartbeat items start empty, so HeartbeatTime reads null until a time is written.
            FindCreateItem("SettingsFolder", "HeartbeatTime", "HeartbeatTimeDataItem", "", 5000);
            FindCreateItem("SettingsFolder", "HeartbeatStatus", "HeartbeatStatusDataItem", "", 5000);
        }

        /// <summary>
        /// A new item changes what HeartbeatTime returns, so both notifications are raised; the new
        /// item's ValueChanged is then hooked so that later edits to its text notify as well.
        /// </summary>
        private void ScriptEngineFolderDecorator_HeartbeatTimeDataItemChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("HeartbeatTime");
            OnHeartbeatTimeChanged();

            if (HeartbeatTimeDataItem != null)
            {
                HeartbeatTimeDataItem.ValueChanged += HeartbeatTimeDataItem_ValueChanged;
            }
        }

        private void HeartbeatTimeDataItem_ValueChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("HeartbeatTime");
            OnHeartbeatTimeChanged();
        }

        void ScriptEngineFolderDecorator_TasksFolderChanged(object sender, EventArgs e)
        {
            Events.LinkToFolder(TasksFolder);
        }

        void ScriptEngineFolderDecorator_RunRequestsFolderChanged(object sender, EventArgs e)
        {
            RunRequests.LinkToFolder(RunRequestsFolder);
        }

        void ScriptEngineFolderDecorator_ScriptEngineNameDataItemChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A null item clears ScriptEngineSettings; otherwise a new settings object is filled from
        /// the item before ValueChanged is hooked, so later value edits load into that same object.
        /// </summary>
        void ScriptEngineFolderDecorator_ScriptEngineSettingsDataItemChanged(object sender, EventArgs e)
        {
            if (ScriptEngineSettingsDataItem == null)
            {
                ScriptEngineSettings = null;
                return;
            }

            ScriptEngineSettings = new ScriptEngineSettings();
            ScriptEngineSettingsProcessor.LoadSettings(ScriptEngineSettingsDataItem, ScriptEngineSettings);
            ScriptEngineSettingsDataItem.ValueChanged += ScriptEngineSettingsDataItem_ValueChanged;
        }

        /// <summary>
        /// The property is not reassigned here, so value edits raise no
        /// ScriptEngineSettingsChanged; LoadSettings is given the current instance, and holders of
        /// that object must read it again.
        /// </summary>
        void ScriptEngineSettingsDataItem_ValueChanged(object sender, EventArgs e)
        {
            ScriptEngineSettingsProcessor.LoadSettings(ScriptEngineSettingsDataItem, ScriptEngineSettings);
        }
    }
}
