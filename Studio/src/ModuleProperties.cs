/*
 * Holds the runtime state of one studio module and turns changes of its active, focused and loaded
 * flags into ordered events, while linking its tab control's tab events to the application's
 * child-item list. Each flag setter acts only on a real change: it stores the value, raises a
 * property-change notification, then fires a pair of events. A Pre event runs before the matching
 * base event on the way in, and a Post event runs after it on the way out. Tab add, insert,
 * rename, close and focus requests go to App.ServiceManager and ModuleSelector unless Skip says
 * otherwise. Form must hold a MainForm before ShowFind or ShowReplace is called.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using DevComponents.WpfDock;
using Daltemex.Controls;
using Daltemex.Export;
using Daltemex.Import;
using Daltemex.Module;
using Daltemex.Service;
using Daltemex.Studio.ChildItems;
using Daltemex.Studio.Modules;
using Daltemex.Undo;
using Daltemex.UI;
using Daltemex.Dialog;

namespace Daltemex.Studio
{
    public class ModuleProperties : PropertiesBase, INotifyPropertyChanged
    {
        #region Fields
        /// <summary>
        /// Backing delegates for the six extra events; Pre handlers run before the matching
        /// base-class event fires, Post handlers run after it.
        /// </summary>
        protected EventHandler<ModuleEventArgs> postDeactivatedHandler;
        protected EventHandler<ModuleEventArgs> postLostFocusHandler;
        protected EventHandler<ModuleEventArgs> postUnloadedHandler;
        protected EventHandler<ModuleEventArgs> preActivatedHandler;
        protected EventHandler<ModuleEventArgs> preGotFocusHandler;
        protected EventHandler<ModuleEventArgs> preLoadedHandler;
        
        /// <summary>
        /// Form cast to MainForm, or null when Form holds some other window; ShowFind and
        /// ShowReplace call through it without a check.
        /// </summary>
        private MainForm mainForm;
        private Window form;
        /// <summary>
        /// Path of the tab last opened or last asked to take focus, taken from the tab's
        /// Description in the focus handler.
        /// </summary>
        public string CurrentPath = string.Empty;
        #endregion
        
        #region Events
        public event EventHandler<ModuleEventArgs> PostDeactivated
        {
            // Subscribes the handler itself, so removal succeeds with any delegate built from the
            // same method and target.
            add { postDeactivatedHandler += value; }
            remove { postDeactivatedHandler -= value; }
        }
        
        public event EventHandler<ModuleEventArgs> PostLostFocus
        {
            add { postLostFocusHandler += value; }
            remove { postLostFocusHandler -= value; }
        }
        
        public event EventHandler<ModuleEventArgs> PostUnloaded
        {
            add { postUnloadedHandler += value; }
            remove { postUnloadedHandler -= value; }
        }
        
        public event EventHandler<ModuleEventArgs> PreActivated
        {
            add { preActivatedHandler += value; }
            remove { preActivatedHandler -= value; }
        }
        
        public event EventHandler<ModuleEventArgs> PreGotFocus
        {
            add { preGotFocusHandler += value; }
            remove { preGotFocusHandler -= value; }
        }
        
        public event EventHandler<ModuleEventArgs> PreLoaded
        {
            add { preLoadedHandler += value; }
            remove { preLoadedHandler -= value; }
        }
        #endregion
        
        #region Properties
        public override bool CanUnload
        {
            // An inactive module can always unload; an active one raises the cancellable unloading
            // event as a side effect of reading this property, and may unload only if no
            // subscriber cancelled.
            get { return !this.IsActive || !this.DoUnloading(); }
        }
        
        public ObservableCollection<ChildItem> Children { get; private set; }
        
        public Window Form
        {
            get
            {
                return this.form;
            }
            
            set
            {
                this.form = value;
                // Kept in step with form so that assigning any non-MainForm window also clears the
                // cached MainForm.
                this.mainForm = this.form as MainForm;
            }
        }
        
        public override bool IsActive
        {
            get
            {
                return base.IsActive;
            }
            
            set
            {
                if (base.IsActive != value)
                {
                    // The base value is stored before the notification and the events, so handlers
                    // already see the new state.
                    base.IsActive = value;
                    base.DoPropertyChange("IsActive");
                    if (value)
                    {
                        this.DoActivate();
                    }
                    else
                    {
                        this.DoDeactivate();
                    }
                }
            }
        }
        
        public override bool IsFavorite
        {
            get
            {
                return base.IsFavorite;
            }

            set
            {
                if (base.IsFavorite != value)
                {
                    base.IsFavorite = value;
                    base.DoPropertyChange("IsFavorite");
                }
            }
        }
        
        public override bool IsFocused
        {
            get
            {
                return base.IsFocused;
            }

            set
            {
                if (base.IsFocused != value)
                {
                    base.IsFocused = value;
                    base.DoPropertyChange("IsFocused");
                    if (value)
                    {
                        this.DoGotFocus();
                    }
                    else
                    {
                        this.DoLostFocus();
                    }
                }
            }
        }

        public override bool IsLoaded
        {
            get
            {
                return base.IsLoaded;
            }

            set
            {
                if (base.IsLoaded != value)
                {
                    // Loading fires PreLoaded then Loaded; unloading fires Unloaded then
                    // PostUnloaded, mirroring the activate and focus pairs.
                    base.IsLoaded = value;
                    base.DoPropertyChange("IsLoaded");
                    if (value)
                    {
                        this.DoLoad();
                    }
                    else
                    {
                        this.DoUnload();
                    }
                }
            }
        }

        public override string Key
        {
            get
            {
                // Appends the module name to the inherited key, e.g. base key "K" with module
                // "Editor" gives "K,Module:Editor".
                return base.Key + ",Module:" + base.ModuleName;
            }
        }

        public override string LastUsed
        {
            get
            {
                return base.LastUsed;
            }

            // Unlike the flag setters, this notifies on every assignment, even when the value is
            // unchanged.
            set
            {
                base.LastUsed = value;
                base.DoPropertyChange("LastUsed");
            }
        }

        public MoxieTabControl TabControl { get; private set; }

        public IUndoManager UndoManager { get; private set; }
        
        public double ZoomValue { get; set; }

        public ulong TimerValue
        {
            get
            {
                return base.SyncCount;
            }

            set
            {
                // Every set fires the timer event, even when the same count is written again.
                base.SyncCount = value;
                this.DoTimer();
            }
        }
        #endregion
        
        #region Constructor
        public ModuleProperties(string moduleName, string text, string path)
        {
            this.Children = new ObservableCollection<ChildItem>();
            base.ModuleName = moduleName;
            // The localized name starts out equal to the raw module name until something
            // overwrites it.
            base.ModuleNameLocalized = moduleName;
            base.Text = text;
            base.Path = path;
            // Zoom starts at 1, the unscaled level.
            this.ZoomValue = 1;
        }
        #endregion
        
        #region Static Methods
        /// <summary>
        /// Falls back step by step: defName for a null module, Name when ModuleName is empty,
        /// ModuleName when the localized name is empty, otherwise the localized name.
        /// </summary>
        public static string GetLocalizedModuleName(ModuleProperties m, string defName)
        {
            if (m == null)
            {
                return defName;
            }

            if (string.IsNullOrEmpty(m.ModuleName))
            {
                return m.Name;
            }

            if (string.IsNullOrEmpty(m.ModuleNameLocalized))
            {
                return m.ModuleName;
            }

            return m.ModuleNameLocalized;
        }
        
        public static string TabName(object sender)
        {
            DockWindow dockWindow = sender as DockWindow;
            if ((dockWindow == null) || (dockWindow.Header == null))
            {
                return string.Empty;
            }

            return dockWindow.Header.ToString();
        }

        public static string TabPath(object sender)
        {
            DockWindow dockWindow = sender as DockWindow;
            // TabPath also returns an empty string for a tab without a header, even though it
            // reads Description rather than Header.
            if ((dockWindow == null) || (dockWindow.Header == null))
            {
                return string.Empty;
            }

            return dockWindow.Description;
        }
        #endregion
        
        #region Methods
        public void DoApplyOptions()
        {
            this.FireModulePropertiesHandler(this.applyOptionsHandler);
        }
        
        public void DoCancelOptions()
        {
            this.FireModulePropertiesHandler(this.cancelOptionsHandler);
        }
        
        public void DoShowOptions()
        {
            this.FireModulePropertiesHandler(this.showOptionsHandler);
        }
        
        /// <summary>
        /// The hide flag travels in the Cancel property of the event args, so subscribers must read
        /// Cancel as the hide request.
        /// </summary>
        public void DoApplicationMenuRequest(bool hide)
        {
            EventHandler<ModuleEventArgs> handler = this.applicationMenuHandler;
            ModuleEventArgs moduleEventArgs = new ModuleEventArgs(this);
            moduleEventArgs.Cancel = hide;
            if (handler != null)
            {
                handler(this, moduleEventArgs);
            }
        }
        
        /// <summary>
        /// Returns true when a subscriber cancelled the unload, false when unloading may go ahead,
        /// including when nobody is subscribed.
        /// </summary>
        public bool DoUnloading()
        {
            bool result = false;
            try
            {
                if (this.TabControl != null)
                {
                    // Raised for the duration of the unloading event and lowered again in finally,
                    // so an exception from a subscriber cannot leave it set.
                    this.TabControl.IgnoreShutdownSelects = true;
                }

                result = this.FireCancellableModulePropertiesHandler(this.unloadingHandler);
            }
            finally
            {
                if (this.TabControl != null)
                {
                    // Only after a cancelled unload is focus handed to the last tab in the
                    // control.
                    if (result && this.TabControl.HasItems)
                    {
                        DockWindow dt = this.TabControl.Items[this.TabControl.Items.Count - 1] as DockWindow;
                        if (dt != null)
                        {
                            this.TabControl.DockWindowRequestFocus(dt);
                        }
                    }

                    this.TabControl.IgnoreShutdownSelects = false;
                }
            }

            return result;
        }
        
        public void DoTimer()
        {
            this.FireModulePropertiesHandler(this.timerHandler);
        }

        public void Open(string path)
        {
            // Opening is ignored unless the module is both active and focused.
            if (!this.IsActive || !this.IsFocused)
            {
                return;
            }

            this.CurrentPath = path;
            App.MainForm.ModuleContentSetFocus();
            // An existing tab for this module and path is selected if there is one; otherwise the
            // WPF Open command is executed on MainContent with the path as its parameter.
            if (!App.ServiceManager.TabItemsSelectTab(base.Name, path))
            {
                ApplicationCommands.Open.Execute(path, base.MainContent);
            }
        }
        
        public void SetTabControl(FrameworkElement tabControl)
        {
            // A control that is not a MoxieTabControl is ignored without error.
            MoxieTabControl mtc = tabControl as MoxieTabControl;
            if (mtc != null)
            {
                this.SetTabControl(mtc);
            }
        }
        
        public void SetTabControl(MoxieTabControl tabControl)
        {
            if (tabControl == null)
            {
                return;
            }

            this.TabControl = tabControl;
            // Tabs already in the control are registered as child items only while Skip is false,
            // so a control attached during shutdown or while inactive starts with none recorded.
            if (!this.Skip())
            {
                foreach (DockWindow dt in this.TabControl.Items)
                {
                    App.ServiceManager.ChildItemsAdd(base.Name, dt);
                }
            }

            this.TabControl.UseExternalEventCalls = true;
            // Each call adds these subscriptions again; nothing here removes them.
            this.TabControl.RequestFocus += new EventHandler(this.tabControl_RequestFocus);
            this.TabControl.RequestRename += new EventHandler<MoxieTabRenameEventArgs>(this.TabControl_RequestRename);
            this.TabControl.TabClosing += new EventHandler(this.tabControl_TabClosing);
            this.TabControl.TabAdded += new EventHandler(this.TabControl_TabAdded);
            this.TabControl.TabInserted += new EventHandler(this.TabControl_TabInserted);
        }
        
        public void SetUndoManager(object manager)
        {
            if (manager == null)
            {
                return;
            }

            // A manager that is not an IUndoManager leaves UndoManager null rather than keeping
            // the previous one.
            this.UndoManager = manager as IUndoManager;
        }

        public void ShowFind()
        {
            this.mainForm.ShowFindReplace(FindReplaceDialog.FindReplaceDialogMode.Find);
        }

        public void ShowReplace()
        {
            this.mainForm.ShowFindReplace(FindReplaceDialog.FindReplaceDialogMode.Replace);
        }
        #endregion
        
        #region Private Methods
        private void DoActivate()
        {
            this.FireModulePropertiesHandler(this.preActivatedHandler);
            this.FireModulePropertiesHandler(this.activatedHandler);
        }
        
        private void DoDeactivate()
        {
            this.FireModulePropertiesHandler(this.deactivatedHandler);
            this.FireModulePropertiesHandler(this.postDeactivatedHandler);
        }
        
        private void DoGotFocus()
        {
            this.FireModulePropertiesHandler(this.preGotFocusHandler);
            this.FireModulePropertiesHandler(this.gotFocusHandler);
        }
        
        private void DoLoad()
        {
            this.FireModulePropertiesHandler(this.preLoadedHandler);
            this.FireModulePropertiesHandler(this.loadedHandler);
        }
        
        private void DoLostFocus()
        {
            this.FireModulePropertiesHandler(this.lostFocusHandler);
            this.FireModulePropertiesHandler(this.postLostFocusHandler);
        }
        
        private void DoUnload()
        {
            this.FireModulePropertiesHandler(this.unloadedHandler);
            this.FireModulePropertiesHandler(this.postUnloadedHandler);
        }
        
        /// <summary>
        /// One args object is shared by every subscriber of the multicast delegate, so the returned
        /// Cancel is the value left by the last subscriber that set it.
        /// </summary>
        private bool FireCancellableModulePropertiesHandler(EventHandler<ModuleEventArgs> handler)
        {
            if (handler != null)
            {
                ModuleEventArgs moduleEventArgs = new ModuleEventArgs(this);
                handler(this, moduleEventArgs);
                return moduleEventArgs.Cancel;
            }

            return false;
        }
        
        private void FireModulePropertiesHandler(EventHandler<ModuleEventArgs> handler)
        {
            if (handler != null)
            {
                // Each firing gets fresh args, so nothing a subscriber sets carries over to the
                // next event.
                handler(this, new ModuleEventArgs(this));
            }
        }
        
        private bool Skip()
        {
            // True during application shutdown or while this module is inactive; every tab-event
            // handler below then does nothing.
            return App.IsShuttingDown || !this.IsActive;
        }
        
        private void TabControl_RequestRename(object sender, MoxieTabRenameEventArgs e)
        {
            if (this.Skip())
            {
                return;
            }

            App.ServiceManager.ChildItemsRename(base.Name, sender);
        }
        
        private void TabControl_TabAdded(object sender, EventArgs e)
        {
            if (this.Skip())
            {
                return;
            }

            App.ServiceManager.ChildItemsAdd(base.Name, sender);
            // A newly added tab is also given focus, unless the application is closing.
            if (!App.IsClosing)
            {
                this.tabControl_RequestFocus(sender, e);
            }
        }
        
        private void TabControl_TabInserted(object sender, EventArgs e)
        {
            if (this.Skip())
            {
                return;
            }

            App.ServiceManager.ChildItemsInserted(base.Name, sender);
            if (!App.IsClosing)
            {
                this.tabControl_RequestFocus(sender, e);
            }
        }
        
        private void tabControl_RequestFocus(object sender, EventArgs e)
        {
            DockWindow dockWindow = sender as DockWindow;
            if (dockWindow == null)
            {
                return;
            }

            // CurrentPath is updated before the Skip check, so it tracks the requested tab even
            // while the module is inactive or shutting down.
            this.CurrentPath = dockWindow.Description;
            if (this.Skip())
            {
                return;
            }

            ModuleSelector.Select(base.Name, this.CurrentPath, true, false, null, false);
            // Host extras get focus only when this module already has focus.
            if (!this.IsFocused)
            {
                return;
            }

            App.ServiceManager.HostExtrasSetFocus();
        }
        
        private void tabControl_TabClosing(object sender, EventArgs e)
        {
            if (this.Skip())
            {
                return;
            }

            // The closing tab is removed from the module's child-item list, keyed by the module's
            // Name.
            App.ServiceManager.ChildItemsRemove(base.Name, sender);
        }
        #endregion
    } // class ModuleProperties
} // namespace Daltemex.Studio
