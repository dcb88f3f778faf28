/*
 * Hosts the script editor as a module: it supplies the ribbon, the options page, the icons and a
 * main editing control built on first use, and keeps that control in step with the server and
 * connection the base class reports. Init subscribes the handlers. When the folder decorator
 * arrives, its last-script-path and settings items flow into MainContentControl.LastScriptPath and
 * ScriptEditorSettingsProcessor, and later path changes flow back into the item. The options page
 * edits a clone of ScriptEditorSettings.Instance, which Apply copies back and saves. Shutdown
 * walks the open documents, asks about unsaved changes and can be refused.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Xml.Serialization;
using DevComponents.WpfDock;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Presentation;
using Daltemex.Script.Common;
using Daltemex.Script.Decorators;
using Daltemex.Script.Dialogs;
using Daltemex.Script.Module.Core;
using Daltemex.Script.Util;
using Daltemex.Moxie.ImageResources;
using Daltemex.Script.Editor.Module.Properties;
using Container = System.ComponentModel.Container;
using MessageBox = System.Windows.MessageBox;
using Daltemex.Controls.Dialogs;

namespace Daltemex.Script.Editor.Module {
#region Class
    /// <summary>
    /// The generic argument fixes the type of ApplicationFolderDecorator, whose data items and
    /// change events the handlers below use.
    /// </summary>
    public class ScriptEditorModule : ScriptModuleAddInBase<ScriptEditorFolderDecorator> {
        public const string ScriptEditorSettingsDataItemName = "ScriptEditorSettings";

        #region Event Handler
        public event EventHandler ScriptEditorSettingsDataItemChanged;
        protected void OnScriptEditorSettingsDataItemChanged() {
            if (ScriptEditorSettingsDataItemChanged != null)
                ScriptEditorSettingsDataItemChanged(this, new EventArgs());
        }
        #endregion//Event Handler

        /// <summary>
        /// Set once the local server's IsDataServerConnectedChanged handler is attached, so later
        /// connection changes do not attach it a second time.
        /// </summary>
        private bool _wireConnectivityEvents;
        #region Members
        private BitmapImage _largeIcon;
        private BitmapImage _smallIcon;
        private RibbonUserControl _ribbonControl;
        private FrameworkElement _ribbonContent;
        private ModuleOptions _optionsContentControl;
        private MainContentControl _mainContentControl;
        private DataPipeSheetEnsurer _dataPipeSheetEnsurer;
        #endregion//Members
        #region Properties
        public override string ApplicationName { get { return "Script Editor"; }
        }
        public override Guid ApplicationGuid { get { return new Guid("B703F490-0535-4ca8-A1CA-BBCF58A4AB29"); } }
        public override string ModuleName { get { return Resources.ModuleName; } }
        public override string ModuleDescription { get { return Resources.Description; } }
        public override System.Reflection.Assembly ModuleAssembly { get { return System.Reflection.Assembly.GetExecutingAssembly(); } }
        /// <summary>
        /// Both icons are loaded on first read and cached in their fields, so later reads return
        /// the same BitmapImage.
        /// </summary>
        public override BitmapImage LargeIcon { get { return this._largeIcon == null ? this._largeIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptEditor_Large") : this._largeIcon; } }
        public override BitmapImage SmallIcon { get { return this._smallIcon == null ? this._smallIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/ScriptEditor_Small") : this._smallIcon; } }
        /// <summary>
        /// Builds the ribbon control on first read and keeps it in _ribbonControl; only its
        /// extracted content is returned and cached.
        /// </summary>
        protected override FrameworkElement RibbonContent { get { return this._ribbonContent == null ? this._ribbonContent = Daltemex.Module.Helper.GetUserControlContent(this._ribbonControl = new RibbonUserControl()) : this._ribbonContent; } }
        /// <summary>
        /// Created on first use and then reused, so the clone set in Properties_ShowOptions and the
        /// one read back in Properties_ApplyOptions are on the same instance.
        /// </summary>
        protected ModuleOptions OptionsContentControl { get { return this._optionsContentControl == null ? this._optionsContentControl = new ModuleOptions() : this._optionsContentControl; } }
        protected override FrameworkElement OptionsContent {
            get {
                return this.OptionsContentControl;
            }
        }
        protected override FrameworkElement MainContent {
            get {
                // Built on first read only, with the server and connection known at that moment.
                // Later changes reach it through the ServerChanged and ConnectionChanged handlers.
                if (this._mainContentControl == null) {
                    _mainContentControl = new MainContentControl(this);

                    if (HasServer) {
                        _mainContentControl.Server = Server;
                    }
                    if (HasConnection) {
                        _mainContentControl.Connection = Connection;
                    }
                    // The new control's TabControl is handed to TabItems once, together with its
                    // creation.
                    TabItems.SetTabControl(_mainContentControl.TabControl);
                }
                return _mainContentControl;
            }

         
        }
        #endregion//Properties

        #region Internal Methods

        /// <summary>
        /// Subscribes the module's handlers: the base's server, connection and decorator changes, the
        /// host's focus and options events, the editor's last script path and the saved settings.
        /// </summary>
        public override void Init() {
            base.Init();
            ServerChanged += ScriptEditorModule_ServerChanged;
            ConnectionChanged += ScriptEditorModule_ConnectionChanged;
            ApplicationFolderDecoratorChanged += ScriptEditorModule_ApplicationFolderDecoratorChanged;
            Properties.GotFocus += GotFocus;
            Properties.ShowOptions += Properties_ShowOptions;
            Properties.ApplyOptions += Properties_ApplyOptions;
            Properties.CancelOptions += Properties_CancelOptions;
            MainContentControl.LastScriptPathChanged += MainContentControl_LastScriptPathChanged;
            ScriptEditorSettingsProcessor.SettingsSaved += ScriptEditorSettingsProcessor_SettingsSaved;
        }

        /// <summary>The decorator finds or creates its items later and tells of each through its events.</summary>
        private void ScriptEditorModule_ApplicationFolderDecoratorChanged(object sender, EventArgs e) {
            if (HasApplicationFolderDecorator) {
                ApplicationFolderDecorator.LastScriptPathDataItemChanged += ApplicationFolderDecorator_LastScriptPathDataItemChanged;
                ApplicationFolderDecorator.ScriptEditorSettingsDataItemChanged += ApplicationFolderDecorator_ScriptEditorSettingsDataItemChanged;
            }
        }

        protected override void OnUnload() {
            // Stops the local server of the current connection before the base unload runs. With
            // no connection or no local server, nothing is shut down.
            if (this.HasConnection && this.Connection.LocalServer != null) {
                this.Connection.LocalServer.ShutdownServer();
            }
            base.OnUnload();
        }
        private void GotFocus(object sender, ModuleEventArgs e) {
            PreviewDialogManager.SetModule(this); //this module will now receive anything that the preview dialog sends.
        }

        private void MainContentControl_LastScriptPathChanged(object sender, EventArgs e) {
            // Writes the editor's new path into the stored data item. If the decorator or its item
            // is not there yet, the change is not stored.
            if (HasApplicationFolderDecorator && this.ApplicationFolderDecorator.LastScriptPathDataItem != null) {
                this.ApplicationFolderDecorator.LastScriptPathDataItem.Value = MainContentControl.LastScriptPath;
            }

        }

        private void ScriptEditorSettingsProcessor_SettingsSaved(object sender, System.EventArgs e) {
        }



        void ApplicationFolderDecorator_LastScriptPathDataItemChanged(object sender, EventArgs e) {
            if (ApplicationFolderDecorator.LastScriptPathDataItem != null) {
                // Detaches itself once the item exists, so the stored path is read into the editor
                // only the first time. Later changes to the item do not reach the editor.
                ApplicationFolderDecorator.LastScriptPathDataItemChanged -= ApplicationFolderDecorator_LastScriptPathDataItemChanged;

                string path = ApplicationFolderDecorator.LastScriptPathDataItem.Value.ToString();
                // A blank or whitespace-only path leaves the editor's current LastScriptPath
                // unchanged.
                if (!string.IsNullOrWhiteSpace(path)) {
                    MainContentControl.LastScriptPath = ApplicationFolderDecorator.LastScriptPathDataItem.Value.ToString();
                }
            }

        }

        private void ApplicationFolderDecorator_ScriptEditorSettingsDataItemChanged(object sender, EventArgs e) {
            if (ApplicationFolderDecorator.ScriptEditorSettingsDataItem != null) {
                // Unlike the path handler, this one stays subscribed, so each new item is handed
                // to the processor and loaded again.
                ScriptEditorSettingsProcessor.ScriptEditorSettingsDataItem = ApplicationFolderDecorator.ScriptEditorSettingsDataItem;
                ScriptEditorSettingsProcessor.LoadSettings();

            }
        }

        private void ScriptEditorModule_ConnectionChanged(object sender, EventArgs e) {
            if (HasConnection) {
                // If the main control has not been built yet, it picks up Connection in
                // MainContent instead. In that case the connectivity wiring waits for a later
                // connection change.
                if (this._mainContentControl != null) {
                    this._mainContentControl.Connection = this.Connection;
                    if (!this._wireConnectivityEvents && this.Connection.LocalServer != null) {
                        // Pushes the server's connected state to ConnectivityStatus whenever it
                        // changes; the direct call that follows sets the initial state.
                        this.Connection.LocalServer.IsDataServerConnectedChanged += (s, e1) => UpdateConnectivityStateForScriptingAPI();
                        UpdateConnectivityStateForScriptingAPI();
                        this._wireConnectivityEvents = true;
                    }

                }
                // Only the first connection gets an ensurer; later connections keep the one
                // created here.
                if (this._dataPipeSheetEnsurer == null) {
                    this._dataPipeSheetEnsurer = new DataPipeSheetEnsurer(this.Connection);
                }
            }

        }

        private void ScriptEditorModule_ServerChanged(object sender, EventArgs e) {
            if (HasServer && _mainContentControl != null) {
                _mainContentControl.Server = Server;
            }
            // ColorSelector is given Server on every change, whether or not HasServer is true.
            ColorSelector.SetStorage(Server);
            // Reading MainContent builds the main control if it is missing, so the second test
            // passes afterwards. Another Zoom binding is added on each server change.
            if (MainContent != null && _mainContentControl != null) {
                MainContent.CommandBindings.Add(new CommandBinding(NavigationCommands.Zoom, _mainContentControl.OnExecuteZoom, _mainContentControl.OnCanExecuteZoom));
            }

        }
        #endregion//Internal Methods

        #region Override Methods
        protected override bool TryShutdown() {
            // Brings the editor forward once, before the per-document prompts, when any script is
            // unsaved.
            if (this._mainContentControl.HasUnsavedScripts) {
                HostExtras.Select(this.ApplicationName, string.Empty);//just to bring the Script Editor to focus.
            }
            // The loop works on a copy made by ToArray, so closing windows inside it does not
            // alter the sequence being enumerated. Reverse visits the last document first.
            foreach (var child in _mainContentControl.Documents.ToArray().Reverse()) {

                if (child.IsChangedSinceLastSave) {
                    HostExtras.Select(this.ApplicationName, child.DockWindow.Header.ToString());
                    var result = MoxieTabControl.SaveTabPrompt(_mainContentControl.GetTabHeader(child.DockWindow));
                    // Cancel, or a Yes whose save fails, returns false at once, and documents
                    // closed earlier in the loop stay closed. No discards the changes; Yes goes on
                    // only when SaveItem reports success.
                    switch (result) {
                        case System.Windows.Forms.DialogResult.Cancel:
                            return false;
                        case System.Windows.Forms.DialogResult.No:
                            child.IsChangedSinceLastSave = false;
                            //Close the tab
                            child.DockWindow.Close();
                            break;
                        case System.Windows.Forms.DialogResult.Yes:
                            if (!_mainContentControl.SaveItem(child)) {
                                return false;
                            }
                            break;
                    }
                } //end if

                // This is need to prevent save query the scond time called
                child.IsChangedSinceLastSave = false;

                //Close the tab
                child.DockWindow.Close();

            }
            // Reached only when every document was closed without a cancel or a failed save.
            return true;
        } //end TryShutdown



        #endregion//Override Methods

        #region private methods
        /// <summary>
        /// Reports the local data pipe as not connected and copies the server's
        /// IsDataServerConnected into ConnectivityStatus.Now. Without a connection or local server,
        /// it changes nothing.
        /// </summary>
        private void UpdateConnectivityStateForScriptingAPI() {
            if (!this.HasConnection || this.Connection.LocalServer == null)
                return;
            var dataServer = this.Connection.LocalServer;
            var localPipeConnected = false;
            ConnectivityStatus.Now.UpdateIsLocalDataPipeConnected(localPipeConnected);
            ConnectivityStatus.Now.UpdateIsDataSeverConnected(dataServer.IsDataServerConnected);
        }

        #region Properties and Options Window Stuff
        private void Properties_CancelOptions(object sender, ModuleEventArgs e) {
        }
        private void Properties_ApplyOptions(object sender, ModuleEventArgs e) {
            // Copies the edited clone into the shared instance, which raises each property's
            // change events there, then saves. Any exception from saving or from
            // ColorSelector.Save is caught and dropped, and the copied values stay in Instance.
            this._optionsContentControl.ScriptEditorSettings.CopyTo(ScriptEditorSettings.Instance);
            try {
                ScriptEditorSettingsProcessor.SaveSettings();
                ColorSelector.Save();
            } catch (Exception) { }
      

        }
        private void Properties_ShowOptions(object sender, ModuleEventArgs e) {
            // Each time the page opens it gets a fresh copy, so edits left by a cancelled session
            // are replaced.
            this.OptionsContentControl.ScriptEditorSettings = (ScriptEditorSettings)ScriptEditorSettings.Instance.Clone(); //deep copy and assign
        }
        #endregion//Properties and Options Window Stuff

        #endregion//private methods
    }
#endregion//Class
}
