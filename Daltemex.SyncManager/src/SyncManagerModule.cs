/*
 * Plugs the sync manager into a host shell as an add-in: it lazily builds the main form, ribbon
 * and status bar, and hands them to the host on activation. Init subscribes the public lifecycle
 * handlers to events on Properties, sets icons and names, and re-applies localized text whenever
 * the UI culture changes. Reading MainContent for the first time creates the form and attaches
 * every command binding to it. Each CanExecute handler first requires a live data server
 * connection and a ready current service instance, then asks that instance about the current
 * selection. Deactivated shuts the form down and drops it, so the next activation builds a new
 * form and binds the commands again.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Daltemex.Module;
using Daltemex.Module.SettingsInterface;
using Daltemex.Presentation;
using Daltemex.Presentation.SettingsInterface;
using Daltemex.Data;
using Daltemex.Log;
using Daltemex.Utilities;
using Daltemex.UI;
using Daltemex.Common;

using Infralution.Localization.Wpf;
using Daltemex.Sync.Manager.Shared;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Init subscribes the public handlers below to events on Properties; the rest of the class is
    /// either those handlers or command routing onto the main form's current service instance.
    /// </summary>
    public class SyncManagerModule : AddInBase
    {
        #region Public Consts
        public const string ApplicationName = "Sync Manager";
        public const string ApplicationTypeMetadataName = "ApplicationType"; // Not localized
        public const string ApplicationMajorVersion = "6";

        #endregion

        #region Public Static Readonly Vars
        public static readonly Guid SyncManagerModuleApplicationGuid = new Guid("6E507545-6A5A-4ec9-8FAB-0A93A888ED7F");
        public static readonly Guid SyncServiceApplicationGuid = new Guid("F0C39229-4DD5-4364-B0F7-A6AB6609C538");

        public static readonly int DefaultDataServerIndex = 0;
        #endregion

        // Main content pane
        private MainForm _MainForm;

        // Options Content
        private FrameworkElement _OptionsContent;

        // Ribbon Framework Element.
        private FrameworkElement _RibbonContent;

        // Status bar content
        private StatusBar _StatusBar;

        private OptionsForm _moduleOptions;

        /// <summary>
        /// Creates the form on first read and binds the commands to it right away, so no command
        /// handler here can fire before this getter has run once. After Deactivated clears the
        /// field, the next read builds a new form.
        /// </summary>
        public FrameworkElement MainContent
        {
            get
            {
                if (_MainForm == null)
                {
                    _MainForm = new MainForm(this);
                    InitializeCommands(_MainForm);
                }

                return _MainForm;
            }
        }

        public FrameworkElement OptionsContent
        {
            get
            {
                // Activated passes this null as the options content; _OptionsContent is never
                // read.
                return null;
            }
        }

        public FrameworkElement RibbonContent
        {
            get
            {
                if (_RibbonContent == null)
                {
                    // Built once and kept for the module's lifetime; Deactivated does not clear
                    // it, unlike the main form.
                    _RibbonContent = Module.Helper.GetUserControlContent(new RibbonUserControl());
                }

                return _RibbonContent;
            }
        }

        public StatusBar StatusBarContent
        {
            get
            {
                if (_StatusBar == null)
                {
                    // Also kept across deactivation, so the same status bar is handed back on
                    // every activation.
                    _StatusBar = new StatusBar();
                }

                return _StatusBar;
            }
        }

        public void Activated(object sender, ModuleEventArgs e)
        {
            // Reading MainContent here is what creates the form and its command bindings on first
            // activation and again after each deactivation.
            e.Properties.MainContent = MainContent;
            e.Properties.OptionsContent = OptionsContent;
            e.Properties.RibbonContent = RibbonContent;
            e.Properties.StatusBarContent = StatusBarContent;
        }

        public void ApplyOptions(object sender, ModuleEventArgs e)
        {
            // Nothing to do here
        }

        public void CancelOptions(object sender, ModuleEventArgs e)
        {
            // Nothing to do here
        }

        public void Deactivated(object sender, ModuleEventArgs e)
        {
            // Requires a form to exist, so MainContent must have been read, normally through
            // Activated. Clearing the field afterwards makes the next activation start from a
            // fresh form.
            _MainForm.ShutDown();
            _MainForm = null;
            _OptionsContent = null;
        }

        public void GotFocus(object sender, ModuleEventArgs e)
        {
            // Make sure the focused view application receives key input
            this.HostExtras.SetFocus();
            PreviewDialogManager.SetModule(this);
        }

        public override void Init()
        {
            // The base class runs first; the Properties check that follows covers the case where
            // that leaves no property object, and then no handler or culture subscription is made.
            base.Init();

            if (Properties == null) return;

            Properties.SmallIcon = SyncManagerImages.SyncManager16;
            Properties.LargeIcon = SyncManagerImages.SyncManager64;
            // Holds the non-localized name; localized display text goes into ModuleNameLocalized
            // instead, and the culture handler passes this name to the host.
            Properties.Name = SyncManagerModule.ApplicationName;
            Properties.Activated += Activated;
            Properties.Deactivated += Deactivated;
            Properties.ShowOptions += ShowOptions;
            Properties.ApplyOptions += ApplyOptions;
            Properties.CancelOptions += CancelOptions;
            Properties.Loaded += Loaded;
            Properties.Unloaded += Unloaded;
            Properties.Unloading += Unloading;
            Properties.GotFocus += GotFocus;
            Properties.LostFocus += LostFocus;

            // Subscribed once per Init and never removed here. The call right after sets the
            // localized strings for the culture already active.
            CultureManager.UICultureChanged += CultureManager_UICultureChanged;
            DoLocaltization();
        }

        public void Loaded(object sender, ModuleEventArgs e)
        {
            // Nothing to do here
        }

        public void LostFocus(object sender, ModuleEventArgs e)
        {
            // Nothing to do here
        }

        public void ShowOptions(object sender, ModuleEventArgs e)
        {
        }

        public void Unloaded(object sender, ModuleEventArgs e)
        {
            // Nothing to do here
        }

        public void Unloading(object sender, ModuleEventArgs e)
        {
            // Nothing to do here
        }


        /// <summary>
        /// Runs the copy test again in the tunneling preview phase, so the copy state is also
        /// decided before the bubbling CanExecute.
        /// </summary>
        void cb_PreviewCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            OnCanExecuteCopy(sender, e);
        }

        void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            DoLocaltization();
            // Strings are refreshed first, so the host sees the new localized values when it is
            // told which module changed language.
            HostExtras.LanguageChanged(Properties.Name);
        }

        private void DoLocaltization()
        {
            Properties.ModuleNameLocalized = Daltemex.SyncManager.Properties.Resources.SyncManagerName;
            Properties.Description = Daltemex.SyncManager.Properties.Resources.SyncManagerModuleDescription;
        }
        
        /// <summary>
        /// Bindings go on the given element, but the key gestures are added to the shared command
        /// objects themselves. Shortcuts: Alt+N add, Alt+R activate, Alt+S deactivate, Alt+Enter
        /// properties, Alt+A network access info.
        /// </summary>
        private void InitializeCommands(UIElement element)
        {
            var commandBindings = element.CommandBindings;
            
            commandBindings.Add(new CommandBinding(SyncManagerCommands.Add, OnExecuteAdd, OnCanExecuteAdd));
			KeyGesture AddGesture = new KeyGesture(Key.N, ModifierKeys.Alt);
			SyncManagerCommands.Add.InputGestures.Add(AddGesture);

            var db1= new CommandBinding(ApplicationCommands.Delete, OnExecuteDelete, OnCanExecuteDelete);
            // Delete is also handled in the preview phase. Its check and action then run while the
            // routed event tunnels toward the target, not only as it bubbles back up.
            db1.PreviewCanExecute += OnCanExecuteDelete;
            db1.PreviewExecuted += OnExecuteDelete;
            commandBindings.Add(db1);
            commandBindings.Add(new CommandBinding(ApplicationCommands.Cut, OnExecuteCut, OnCanExecuteCut));
            var db = new CommandBinding(ApplicationCommands.Copy, OnExecuteCopy, OnCanExecuteCopy);
            db.PreviewCanExecute += cb_PreviewCanExecute;
            commandBindings.Add(db);
            commandBindings.Add(new CommandBinding(ApplicationCommands.Paste, OnExecutePaste, OnCanExecutePaste));
            // OnCanExecuteAlways depends only on the data server connection, so both browse
            // commands are enabled whenever that connection is up, even with no current service
            // instance.
            commandBindings.Add(new CommandBinding(SyncManagerCommands.BrowseDataFolder, OnExecuteBrowseDataFolder, OnCanExecuteAlways));
            commandBindings.Add(new CommandBinding(SyncManagerCommands.BrowseFileFolder, OnExecuteBrowseFileFolder, OnCanExecuteAlways));
            commandBindings.Add(new CommandBinding(SyncManagerCommands.Activate, OnExecuteActivate, OnCanExecuteActivate));
			KeyGesture RefreshGesture = new KeyGesture(Key.R, ModifierKeys.Alt);
			SyncManagerCommands.Activate.InputGestures.Add(RefreshGesture);

            commandBindings.Add(new CommandBinding(SyncManagerCommands.Deactivate, OnExecuteDeactivate, OnCanExecuteDeactivate));
			KeyGesture ShowGesure = new KeyGesture(Key.S, ModifierKeys.Alt);
			SyncManagerCommands.Deactivate.InputGestures.Add(ShowGesure);
            
            commandBindings.Add(new CommandBinding(SyncManagerCommands.Properties, OnExecuteProprieties, OnCanExecuteProprieties));
			KeyGesture ShowPropsGesture = new KeyGesture(Key.Enter, ModifierKeys.Alt);
			SyncManagerCommands.Properties.InputGestures.Add(ShowPropsGesture);

            commandBindings.Add(new CommandBinding(SyncManagerCommands.StartLastActionHistory, OnExecuteStartLastActionHistory, OnCanExecuteStartLastActionHistory));
            commandBindings.Add(new CommandBinding(SyncManagerCommands.StopLastActionHistory, OnExecuteStopLastActionHistory, OnCanExecuteStopLastActionHistory));
            commandBindings.Add(new CommandBinding(SyncManagerCommands.ClearLocalHistoryList, OnExecuteClearLocalHistoryList, OnCanExecuteClearLocalHistoryList));

            commandBindings.Add(new CommandBinding(SyncManagerCommands.NetworkAccessInfo, OnExecuteNetworkAccessInfo, OnCanExecuteNetworkAccessInfo));
            KeyGesture AccessInfoGesture = new KeyGesture(Key.A, ModifierKeys.Alt);
            SyncManagerCommands.NetworkAccessInfo.InputGestures.Add(AccessInfoGesture);


            // Copy log uses the same connection-only check, which is why its execute handler
            // guards against a null current instance itself.
            commandBindings.Add(new CommandBinding(SyncManagerCommands.CopyLog, OnExecuteCopyLog, OnCanExecuteAlways));
        }

        /// <summary>
        /// The shared gate for almost every command. Short-circuit order matters:
        /// WeAreConnectedToDataServer returns false when _MainForm is null, so the later
        /// dereferences of _MainForm are safe.
        /// </summary>
        private bool IsCurrentServerExplorerValid()
        {
            if (!WeAreConnectedToDataServer() ||
                _MainForm.CurrentServiceInstance == null ||
                _MainForm.CurrentServiceInstance.Connection == null ||
                !_MainForm.CurrentServiceInstance.IsReadyForTransactions
                )
            {
                return false;
            }
            return true;
        }



        #region command functions

        private void OnCanExecuteActivate(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            // Past the gate, enabling is delegated to the instance's view of the current
            // selection. The same pattern applies to deactivate, delete, paste and the history
            // commands.
            e.CanExecute = _MainForm.CurrentServiceInstance.CanActivateSelection();
        }

        private void OnCanExecuteAdd(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

			if (!WeAreConnectedToDataServer())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true; // always
        }

        /// <summary>
        /// Despite the name, this returns false whenever the data server connection is down.
        /// </summary>
        private void OnCanExecuteAlways(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = WeAreConnectedToDataServer();
        }

        private void OnCanExecuteClearLocalHistoryList(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = true;
        }

        private void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            // Copy needs at least one selected item. Properties below needs exactly one.
            e.CanExecute = _MainForm.CurrentServiceInstance.HasItemsSelected();
        }

        private void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

			//if have childs then can't cut
            e.CanExecute = false;
        }

        private void OnCanExecuteDeactivate(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = _MainForm.CurrentServiceInstance.CanDectivateSelection();
        }

        private void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = _MainForm.CurrentServiceInstance.CanDeleteSelection();
        }

        private void OnCanExecuteNetworkAccessInfo(object sender, CanExecuteRoutedEventArgs e)
        {
			// Needs only a ready current instance, regardless of selection.
			e.CanExecute =  IsCurrentServerExplorerValid();
        }

        private void OnCanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = _MainForm.CurrentServiceInstance.CanDoPaste();
        }

        private void OnCanExecuteProprieties(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = _MainForm.CurrentServiceInstance.HasSingleItemSelected();
        }

        private void OnCanExecuteStartLastActionHistory(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = _MainForm.CurrentServiceInstance.CanStartLastActionHistory();
        }

        private void OnCanExecuteStopLastActionHistory(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!IsCurrentServerExplorerValid())
            {
                e.CanExecute = false;
                return;
            }

            e.CanExecute = _MainForm.CurrentServiceInstance.CanStopLastActionHistory();
        }

        /// <summary>
        /// The execute handlers dereference CurrentServiceInstance without checks. They rely on the
        /// matching CanExecute gate having confirmed that the form and instance exist.
        /// </summary>
        private void OnExecuteActivate(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.Activate();
        }
        
        private void OnExecuteAdd(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoCreateNewTask();
        }

        private void OnExecuteBrowseDataFolder(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void OnExecuteBrowseFileFolder(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void OnExecuteClearLocalHistoryList(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoClearLastActionHistory();
        }

        private void OnExecuteCopy(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoCopy();
        }

        private void OnExecuteCopyLog(object sender, ExecutedRoutedEventArgs e)
        {
            // Needed because this command's CanExecute checks only the connection, not whether an
            // instance is current.
            if (_MainForm.CurrentServiceInstance == null)
            {
                return;
            }
            _MainForm.CurrentServiceInstance.DoCopyLog();
        }

        private void OnExecuteCut(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoCut();
        }

        private void OnExecuteDeactivate(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.Deactivate();
        }



        private void OnExecuteDelete(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.Delete();
        }

        private void OnExecuteNetworkAccessInfo(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoGetNetworkAccountInfo();
        }

        private void OnExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoPaste();
        }
        
        private void OnExecuteProprieties(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoShowProperties();
        }
        
        private void OnExecuteStartLastActionHistory(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoStartLastActionHistory();
        }

        private void OnExecuteStopLastActionHistory(object sender, ExecutedRoutedEventArgs e)
        {
            _MainForm.CurrentServiceInstance.DoStopLastActionHistory();
        }


        #endregion

        /// <summary>
        /// Connected only when both the general flag and the nullable SQL flag are true. For
        /// example, IsDataServerConnected true with IsDataServerSqlConnected null leaves
        /// isConnected false and returns false. Both true returns true. A null form or LocalServer
        /// returns false.
        /// </summary>
        private bool WeAreConnectedToDataServer()
        {
			bool isConnected = false;
			
			if(_MainForm != null &&
			   _MainForm.LocalServer != null &&
			   _MainForm.LocalServer.IsDataServerSqlConnected != null)
			{
				isConnected = _MainForm.LocalServer.IsDataServerSqlConnected.Value;
			}
			
			if(_MainForm != null &&
			   _MainForm.LocalServer != null &&
			   _MainForm.LocalServer.IsDataServerConnected)
			{
				return isConnected;
			}
			
			return false;
        }
    }
}
