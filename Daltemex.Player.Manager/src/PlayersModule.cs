/*
 * Manages a host add-in that lists media players found on a data server and runs commands on the
 * players selected in the main form. Activate builds the dialogs, the local server, the ribbon,
 * the main form and the command bindings. When the local server reports it is initialized, the
 * module connects to its first data server. Once that connection is logged in,
 * DataServer_Initialized fills Players from a dynamic list and queues the saved default views for
 * batch resolution. Restart and purge work through the shared _multiplePlayers list in batches,
 * paced by a DispatcherTimer. Player views are loaded and saved either as data server items, when
 * the path is a locator, or as files on disk.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using DevComponents.WpfRibbon;
using Infralution.Localization.Wpf;
using Daltemex.Common;
using Daltemex.Configuration;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.IdType.IdTypeConstants;
using Daltemex.Module;
using Daltemex.Moxie.ImageResources;
using Daltemex.PlayerView.Common;
using Daltemex.Presentation;
using Daltemex.Script.RunRequests;
using Daltemex.Tasks.Common;

namespace Daltemex.Player.Manager
{
  /// <summary>
  /// Host add-in for the player manager. The host drives it through the Properties events that Init
  /// subscribes. Most public members exist so the host and MainForm can reach the module's server
  /// connection, players and status bar.
  /// </summary>
  public sealed class PlayersModule:AddInBase
  {
    public static readonly string ApplicationName = "Player Manager";
    public const string ApplicationMajorVersion = "6";
    public static readonly Guid BackboneApplicationGuid = new Guid("5e6b2a2a-eb21-4fd7-a581-030fd4700c95");
    public static readonly Guid PlayersModuleApplicationGuid = new Guid("61E8E260-63E4-42ef-84B7-EAA46F9CE710");

    /// <summary>
    /// Batch size for restart and purge. For example, 75 selected players are handled as 30 at
    /// once, 30 on the first 5-second tick and 15 on the second tick, which ends the batch.
    /// </summary>
    private const int MultiplePlayerTaskItemCount = 30;

    private BitmapImage _appImage;
    private BitmapImage _appSmallImage;
    /// <summary>
    /// Locator of the view to bring to the front once the default views have resolved.
    /// SetupDefaultViewsToBeLoaded sets it, and UpdateResolvedList moves it when that view fails to
    /// resolve.
    /// </summary>
    private string _defaultViewToBeSelected;
    /// <summary>
    /// Re-entry guard shared by ExecuteProperties and ExecuteSpotAssignment, so a second command
    /// cannot open the player properties dialog while one is already showing.
    /// </summary>
    private bool _dialogIsActive;
    private DialogManager _dialogs;
    private ModuleDefaultViewsModel _modelDefaultViews;
    private OptionsForm _moduleOptions;
    /// <summary>
    /// Snapshot of the players in the current restart or purge batch. It is null when no batch is
    /// running, and CanExecutePurge relies on that null to keep purge, script-log purge and screen
    /// commands disabled during a batch.
    /// </summary>
    private List<PlayerFolder> _multiplePlayers;
    /// <summary>
    /// Position of the next player in _multiplePlayers to handle. Each Do* batch method starts here
    /// and returns the position after the last player it visited.
    /// </summary>
    private int _multiplePlayersIndex;
    private DispatcherTimer _multiplePlayersTaskTimer;
    /// <summary>
    /// Selects which batch method MultiplePlayersTaskTimer_Tick calls. Only Restart and Purge have
    /// a case there; for any other value a tick changes nothing.
    /// </summary>
    private MultiplePlayerTask _multiplePlayerTaskMode;
    private PlayerStatusBarCtrl _statusBarOut;
    private BackboneDynamicList _allApplications;
    private ObservableCollection<PlayerFolder> _players;
    private BackboneConnection _remoteConnection;
    private TransmissionScheduleMonitor _transmissionScheduleMonitor;
    /// <summary>
    /// Set to true once a non-empty set of application folders has been processed, either at
    /// initialization or on an Add notification from the dynamic list.
    /// </summary>
    private bool initialDynamicListProcessed;

    /// <summary>
    /// Kinds of batched work over _multiplePlayers.
    /// </summary>
    private enum MultiplePlayerTask
    {
      Restart = 0,
      Purge = 1,
      RunTasks = 2,
      PurgeScriptLogs = 3,
    }

    public static string Description
    {
      get { return PlayerViewResources.PlayersManagerDescription; }
    }

    /// <summary>
    /// Loaded on first read and cached, so Init and the host share one image instance.
    /// </summary>
    public BitmapImage LargeIcon
    {
      get
      {
        if (_appImage == null)
          _appImage = ImageDpiHelper.GetImageResourse("Common/ModuleImages/Player_Large");
        return _appImage;
      }
    }

    public MainForm ModuleMainForm { get; private set; }

    public static string Name
    {
      get { return ApplicationName; }
    }

    /// <summary>
    /// Created on first read. The form needs ModuleMainForm and LocalServer, and Activate reads
    /// this property only after both are assigned. The preview frequency shown in the form is
    /// loaded from the local server at creation.
    /// </summary>
    public FrameworkElement OptionsContent
    {
      get
      {
        if (_moduleOptions == null)
        {
          _moduleOptions = new OptionsForm(ModuleMainForm,LocalServer);
          _moduleOptions.PreviewFrequency = PlayerCommon.LoadPreviewFrequency(LocalServer);
        }
        return _moduleOptions;
      }
    }



    /// <summary>
    /// The three status setters write into the lazily created status bar control, so they work even
    /// before the host has placed that control.
    /// </summary>
    public string PlayersStatus1
    {
      set
      {
        GetStatusControl().Status1Text = value;
      }
    }

    public string PlayersStatus2
    {
      set
      {
        GetStatusControl().Status2Text = value;
      }
    }

    public string PlayersStatus3
    {
      set
      {
        GetStatusControl().Status3Text = value;
      }
    }

    public ModuleRibbonLayout RibbonLayout { get; private set; }

    /// <summary>
    /// Loaded on first read and cached.
    /// </summary>
    public BitmapImage SmallIcon
    {
      get
      {
        if (_appSmallImage == null)
          _appSmallImage = ImageDpiHelper.GetImageResourse("Common/ModuleImages/Player_Small");
        return _appSmallImage;
      }
    }

    /// <summary>
    /// True from the start of Activate until a background task clears it about one second later.
    /// The view loaders treat any view loaded in that window as the startup item.
    /// </summary>
    public bool Startup { get; private set; }

    /// <summary>
    /// Path of the item the host asked the module to open at start, either a locator or a file
    /// path. It is cleared once a view matching it has loaded.
    /// </summary>
    public string StartupItemPath { get; set; }


    /// <summary>
    /// Reading returns the shared status control. Setting passes the element on to the host's
    /// Properties.
    /// </summary>
    public FrameworkElement StatusBarContent
    {
      get { return GetStatusControl();}
      set { this.Properties.StatusBarContent = value; }
    }

    /// <summary>
    /// Runs when the host activates the module. The steps are ordered: the dialogs exist before the
    /// backbone starts, the ribbon exists before the main form, and the form exists before its
    /// command bindings are added.
    /// </summary>
    public void Activate(object sender, ModuleEventArgs e)
    {
      Startup = true;

      // Must come before InitializeBackbone, which assigns LocalServer into _dialogs.
      _dialogs = new DialogManager(this.Host.ApplicationMainForm, this);
      // Starts the local server only. The data server connection and the player list follow
      // asynchronously from LocalServer_Initialized.
      InitializeBackbone();

      RibbonLayout = new ModuleRibbonLayout();

      ModuleMainForm = new MainForm(this);
      ModuleMainForm.VerticalAlignment = VerticalAlignment.Stretch;
      ModuleMainForm.HorizontalAlignment = HorizontalAlignment.Stretch;
      ModuleMainForm.Focusable = true;

      e.Properties.MainContent = ModuleMainForm;
      e.Properties.RibbonContent = RibbonLayout._Ribbon;
      this.StatusBarContent = GetStatusControl();

      // All module commands are bound on the main form, so they route from anywhere inside it.
      InitializeCommands(ModuleMainForm);

      // Adds F4, F5, Escape and Ctrl+C gestures to the shared static commands.
      PlayerCommands.Properties.InputGestures.Add(new KeyGesture(Key.F4));
      PlayerCommands.PlayerPreview.InputGestures.Add(new KeyGesture(Key.F5));
      PlayerCommands.Stop.InputGestures.Add(new KeyGesture(Key.Escape));
      PlayerCommands.Copy.InputGestures.Add(new KeyGesture(Key.C, ModifierKeys.Control));
      // Reading OptionsContent here creates the options form, now that ModuleMainForm and
      // LocalServer are set.
      e.Properties.OptionsContent = OptionsContent;
      // The options panel is handed to the host separately from the main form, so its browse
      // button needs its own binding to reach OnExecuteBrowseToSelectDefaultViews.
      this.OptionsContent.CommandBindings.Add(new CommandBinding(PlayerCommands.BrowseToSelectDefaultViews, OnExecuteBrowseToSelectDefaultViews));

      if (ModuleMainForm != null && ModuleMainForm.ActiveDockWindow != null)
        ModuleMainForm.SetSelectedDocumentWindow(ModuleMainForm.ActiveDockWindow);

      // Clears Startup on a worker thread after one second. View loads finishing in that window
      // close the startup tab and clear StartupItemPath.
      System.Threading.Tasks.Task.Factory.StartNew(() =>
                                                   {
                                                     Thread.Sleep(1000);
                                                     Startup = false;
                                                   });
   
    }

    /// <summary>
    /// Discards edits made in the options panel by reloading the preview frequency from the server
    /// and cancelling the default-views model.
    /// </summary>
    public void CancelOptions(object sender, ModuleEventArgs e)
    {
      _moduleOptions.PreviewFrequency = PlayerCommon.LoadPreviewFrequency(LocalServer);
      RefreshDefaultViewsModel();
    }

    public bool CanUnload(bool forced)
    {
      return true;
    }

    /// <summary>
    /// Detaches the connection-change handler before shutting the server down, so no player
    /// notification runs against a server that is stopping.
    /// </summary>
    public void Deactivate(object sender, ModuleEventArgs e)
    {
      if (LocalServer != null)
      {
        LocalServer.IsDataServerConnectedChanged -= _LocalServer_IsDataServerConnectedChanged;
        LocalServer.ShutdownServer();
      }
    }

    /// <summary>
    /// since i18n, the Properties.Name is translated, hardcoding doesnt work
    /// this returns the english key
    /// </summary>
    public static string GetModuleName()
    {
      // An assembly FullName has the form "Name, Version=..., Culture=..., PublicKeyToken=...".
      // Splitting on commas and taking the first part leaves the simple assembly name, which does
      // not change with the UI language.
      var name = Assembly.GetExecutingAssembly().FullName;
      var nameParts = name.Split(new char[] { ',' });
      return nameParts[0];
    }

    public void GotFocus(object sender, ModuleEventArgs e)
    {
      // Points the shared preview dialog manager at this module whenever it gains focus.
      PreviewDialogManager.SetModule(this);
    }

    /// <summary>
    /// Wires the host lifecycle events. If the base class leaves Properties null, nothing is
    /// subscribed and the module stays inert.
    /// </summary>
    public override void Init()
    {
      base.Init();

      if (Properties == null)
        return;

      Properties.SmallIcon = SmallIcon;
      Properties.LargeIcon = LargeIcon;
      Properties.Name = ApplicationName;
      Properties.Activated += Activate;
      Properties.Deactivated += Deactivate;
      Properties.GotFocus += GotFocus;
      Properties.LostFocus += LostFocus;
      Properties.ApplyOptions += ApplyOptions;
      Properties.CancelOptions += CancelOptions;
      Properties.Unloading += Unloading;
      Properties.Unloaded += Unloaded;
      // The sync timer handler does nothing. Unloaded removes it again.
      Properties.Timer += SyncTimerEvent;

      // Localized name and description are applied now and again on every UI culture change.
      CultureManager.UICultureChanged += CultureManager_UICultureChanged;
      DoLocalization();
    }

    /// <summary>
    /// Binds every module command to its handlers. Several commands share a CanExecute handler.
    /// Screen on/off and script-log purge use CanExecutePurge, so they are disabled while a batch
    /// runs. Find and Relationships use OnCanExecuteCopyPath, so they need a selected log path.
    /// Spot assignment uses CanExecuteAssignContent.
    /// </summary>
    public void InitializeCommands(UIElement element)
    {
      CommandBindingCollection commandBindings = element.CommandBindings;
      commandBindings.Add(new CommandBinding(PlayerCommands.AssignSchedule, ExecuteAssignSchedule, CanExecuteAssignContent));
      commandBindings.Add(new CommandBinding(PlayerCommands.AssignLayout, ExecuteAssignLayout, CanExecuteAssignContent));
      commandBindings.Add(new CommandBinding(PlayerCommands.AssignPlaylist, ExecuteAssignPlaylist, CanExecuteAssignContent));
      commandBindings.Add(new CommandBinding(PlayerCommands.AssignMediaFile, ExecuteAssignMediaFile, CanExecuteAssignContent));
      commandBindings.Add(new CommandBinding(PlayerCommands.AssignMediaFolder, ExecuteAssignMediaFolder, CanExecuteAssignContent));
      commandBindings.Add(new CommandBinding(PlayerCommands.AddRemoveColumns, OnExecuteSelectColumns));
      commandBindings.Add(new CommandBinding(PlayerCommands.Filter, ExecutePlayerFilter, OnCanExecutePlayerFilter));
      commandBindings.Add(new CommandBinding(PlayerCommands.EditFilter, ExecutePlayerFilter, OnCanExecutePlayerFilter));
      commandBindings.Add(new CommandBinding(PlayerCommands.DeleteFilter, ExecuteDeletePlayerFilter, OnCanExecuteDeletePlayerFilter));
      commandBindings.Add(new CommandBinding(PlayerCommands.AddCurrentViewToDefaults, OnExecuteMakeCurrentViewDefault, OnCanMakeCurrentViewDefault));
      commandBindings.Add(new CommandBinding(PlayerCommands.OpenInModule, ExecuteOpenInModule, OnCanExecuteOpenInModule));
      commandBindings.Add(new CommandBinding(PlayerCommands.OpenInModuleDraft, ExecuteOpenInModuleDraft, OnCanExecuteOpenInModuleDraft));
      commandBindings.Add(new CommandBinding(PlayerCommands.OpenInModuleRelease, ExecuteOpenInModuleRelease, OnCanExecuteOpenInModuleRelease));
      commandBindings.Add(new CommandBinding(PlayerCommands.PurgeCache, ExecutePurgeCache, CanExecutePurge));
      commandBindings.Add(new CommandBinding(PlayerCommands.PurgeScriptLogs, ExecutePurgeScriptLogs, CanExecutePurge));
      commandBindings.Add(new CommandBinding(PlayerCommands.ScreenOn, ExecuteScreenOn, CanExecutePurge));
      commandBindings.Add(new CommandBinding(PlayerCommands.ScreenOff, ExecuteScreenOff, CanExecutePurge));
      commandBindings.Add(new CommandBinding(PlayerCommands.Properties, ExecuteProperties, OnCanExecuteProperties));
      // Alt+Enter is a second gesture for Properties, besides the F4 added in Activate.
      var kg = new KeyGesture(Key.Return, ModifierKeys.Alt);
      PlayerCommands.Properties.InputGestures.Add(kg);
      commandBindings.Add(new CommandBinding(PlayerCommands.Copy, ExecuteCopy, OnCanExecuteCopy));
      commandBindings.Add(new CommandBinding(PlayerCommands.CopyPath, ExecuteCopyPath, OnCanExecuteCopyPath));
      commandBindings.Add(new CommandBinding(PlayerCommands.Find, ExecuteFind, OnCanExecuteCopyPath));
      commandBindings.Add(new CommandBinding(PlayerCommands.Relationships, ExecuteRelationships, OnCanExecuteCopyPath));
      commandBindings.Add(new CommandBinding(PlayerCommands.Restart, ExecuteRestart, CanExecuteRestart));
      commandBindings.Add(new CommandBinding(PlayerCommands.PlayerPreview, OnExecutePlay, OnCanExecutePlayerPreview));
      commandBindings.Add(new CommandBinding(PlayerCommands.TransmissionLog, OnExecuteTransmissionLog, OnCanExecutePlayerLog));
      commandBindings.Add(new CommandBinding(PlayerCommands.DisplayPlayerMissingContent, OnExecuteDisplayPlayerMissingContent, OnCanExecuteDisplayPlayerMissingContent));
      commandBindings.Add(new CommandBinding(PlayerCommands.ViewLocalData, OnExecuteViewLocalData, OnCanExecuteViewLocalData));
      commandBindings.Add(new CommandBinding(PlayerCommands.Stop, OnExecuteStop, OnCanExecuteStop));
      commandBindings.Add(new CommandBinding(ApplicationCommands.New, OnExecuteNew, OnCanDoCommand));
      commandBindings.Add(new CommandBinding(ApplicationCommands.Save, ExecuteSave, OnCanDoCommand));
      commandBindings.Add(new CommandBinding(ApplicationCommands.SaveAs, ExecuteSaveAs, OnCanDoCommand));
      commandBindings.Add(new CommandBinding(ApplicationCommands.Open, OnExecuteOpen, OnCanDoOpenCommand));
      commandBindings.Add(new CommandBinding(PlayerCommands.ProofOfPlayStats, OnExecuteProofOfPlay, OnCanExecuteProofOfPlay));
      commandBindings.Add(new CommandBinding(PlayerCommands.RunTaskOnce, OnExecuteRunPlayerTasks, OnCanExecuteRunTasks));
      commandBindings.Add(new CommandBinding(PlayerCommands.DisplayScriptLog, OnExecuteDisplayPlayerScriptLog, OnCanExecuteDisplayPlayerScriptLog));
      commandBindings.Add(new CommandBinding(PlayerCommands.CancelPendingTransmissionSchedule, ExecuteCancelPendingTransmissionSchedule, OnCanExecuteCancelPendingTransmissionSchedule));
      commandBindings.Add(new CommandBinding(PlayerCommands.SpotAssignment, ExecuteSpotAssignment, CanExecuteAssignContent));
      commandBindings.Add(new CommandBinding(PlayerCommands.SpotRemoval, ExecuteClearSpotAssignment, CanExecuteClearSpot));
    }

    /// <summary>
    /// Keeps the ribbon toggle in step with the grid state. The command is enabled only for exactly
    /// one selected player whose Connected text is "true" in any case. If the outer checks fail,
    /// CanExecute keeps its default of false.
    /// </summary>
    private void OnCanExecuteViewLocalData(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest && LocalServerConnected() && ModuleMainForm.ActiveGridView != null &&
          ModuleMainForm != null && ModuleMainForm.ActiveGridView.SelectedPlayers.Count > 0)
      {
        var parameter = e.Parameter as IButtonCommandParameter;
        if (parameter != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null &&
            e.Command == PlayerCommands.ViewLocalData)
        {
          parameter.IsChecked = ModuleMainForm.ActiveGridView.State == PreviewState.ViewLocalData;
          parameter.ValueChanged = true;
        }
        // Count and Any run over SelectedPlayers. A Connected value other than "true", including
        // "false" or any other text, disables the command.
        e.CanExecute = ModuleMainForm.ActiveGridView.SelectedPlayers.Count() == 1 &&
                       ModuleMainForm.ActiveGridView.SelectedPlayers.Any(p => p.Connected.Equals("true", StringComparison.OrdinalIgnoreCase));
        e.Handled = true;
      }
    }


    /// <summary>
    /// Works as a toggle. From Play the preview is stopped and local data is shown. From
    /// ViewLocalData the state goes to Stop. From any other state it goes straight to
    /// ViewLocalData.
    /// </summary>
    private void OnExecuteViewLocalData(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        PreviewState previousState = ModuleMainForm.ActiveGridView.State;
        // A running preview is stopped before the state changes, so the view does not switch
        // directly from Play to another mode.
        if (ModuleMainForm.ActiveGridView.State == PreviewState.Play && ModuleMainForm.ActiveGridView.State != PreviewState.Stop)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        if (previousState != PreviewState.ViewLocalData)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.ViewLocalData;
        }
        else
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        e.Handled = true;
      }
    }

    public void LostFocus(object sender, ModuleEventArgs e)
    {
    }


    /// <summary>
    /// Asks for confirmation and then restarts the selected players in batches of
    /// MultiplePlayerTaskItemCount. The first batch runs at once on the UI thread. A timer handles
    /// the rest. For example, with 30 players the first call returns 30, which equals the count, so
    /// the batch ends without a timer.
    /// </summary>
    public void RestartSelectedPlayers()
    {
      string title, message;
      if (ModuleMainForm.SelectedPlayers.Count == 1)
      {
        message = String.Format("{0}  {1} [{2}]?", PlayerViewResources.Warning,
            PlayerViewResources.RestartPlayer, ModuleMainForm.SelectedPlayers[0].Name);
        title = PlayerViewResources.RestartPlayerTitle;
      }
      else
      {
        title = PlayerViewResources.RestartPlayers;
        message = String.Format("{0}  {1}?", PlayerViewResources.Warning,
            PlayerViewResources.RestartTheSelectedPlayers);
      }
      // Button2 (Cancel) is the default, so pressing Enter does not restart players. Any answer
      // other than Cancel proceeds.
      var result = System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.OKCancel, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);

      if (result != System.Windows.Forms.DialogResult.Cancel)
      {
        _multiplePlayersIndex = 0;
        _multiplePlayers = ModuleMainForm.SelectedPlayers.ToList();
        _multiplePlayerTaskMode = MultiplePlayerTask.Restart;
        _multiplePlayersIndex = DoPlayerRestart();
        if (_multiplePlayersIndex >= _multiplePlayers.Count)
        {
          MultiplePlayersTaskIsComplete();
        }
        else
        {
          MultiplePlayersTaskSetupTimer();
        }
      }
    }

    /// <summary>
    /// Drops the references to the form and ribbon after the host has unloaded the module.
    /// </summary>
    public void Unloaded(object sender, ModuleEventArgs e)
    {
      Properties.Timer -= SyncTimerEvent;
      ModuleMainForm = null;
      RibbonLayout = null;
    }

    public void Unloading(object sender, ModuleEventArgs e)
    {
      if (ModuleMainForm != null)
      {
        // Set before asking, so the CanExecute handlers that test ShutDownRequest stop updating
        // command state while the form decides.
        ModuleMainForm.ShutDownRequest = true;
        // The unload is cancelled when the main form refuses to shut down. The schedule monitor
        // is stopped only once the main form has agreed.
        if (ModuleMainForm.RequestShutDown() == false)
          e.Cancel = true;
        else if (_transmissionScheduleMonitor != null)
        {
          _transmissionScheduleMonitor.Shutdown();
        }
      }
    }

    /// <summary>
    /// Lets the user browse for player view items and adds each selected path to the default-views
    /// model. The data server is passed to the dialog only while connected. Without a local server
    /// the method does nothing.
    /// </summary>
    private void AddNewDefaultViews()
    {
      if (LocalServer == null)
        return;

      var addDefaultsDialog = new FileOpenSaveDialog("PlayerManagerViews",
          PlayerViewResources.SelectDefaultViewsDialogTitle,
          PlayerViewResources.SelectDefaultViewsDialogButtonLabel,
          false, true, LocalServer.IsDataServerConnected ? LocalServer : null, FileOpenSaveDialog.FileViews.Files);
      addDefaultsDialog.DefaultDirectory = DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.PlayerView);
      addDefaultsDialog.AllowMultiSelect = true;
      addDefaultsDialog.ModuleReference = this;
      addDefaultsDialog.AddFileFilter(String.Format("{0}|*.Playerview", PlayerViewResources.MoxiePlayerView));
      addDefaultsDialog.AddFileFilter(String.Format("{0} (*.*)|*.*", PlayerViewResources.AllFiles));
      bool? dr = addDefaultsDialog.ShowDialog();

      // && binds tighter than ||. Items are added either when the user located an item, or when
      // the dialog returned true and the selection came from the data server.
      if ((addDefaultsDialog.UserFoundItem) || (dr.HasValue) && dr.Value && (addDefaultsDialog.SelectedIsFromBackbone))
      {
        if (addDefaultsDialog.SelectedItems.Count > 0)
        {
          foreach (string path in addDefaultsDialog.SelectedItems)
          {
            _modelDefaultViews.AddNewItem(path);
          }
        }
      }
    }

    /// <summary>
    /// Persists the preview frequency and the default-views list. It depends on _moduleOptions,
    /// which Activate has already created.
    /// </summary>
    private void ApplyOptions(object sender, ModuleEventArgs e)
    {
      PlayerCommon.SavePreviewFrequency(_moduleOptions.PreviewFrequency, LocalServer);
      SaveDefaultViewsChanges();
    }

    /// <summary>
    /// Wraps each script path in a path element. For example, "a" and "b" produce a script element
    /// holding path "a" and path "b", formatted by XElement.ToString. An empty sequence yields an
    /// empty script element.
    /// </summary>
    private string BuildRunScriptXml(IEnumerable<string> scripts)
    {
      var xElement = new XElement("script");
      foreach (string path in scripts)
      {
        xElement.Add(new XElement("path", path));
      }
      return xElement.ToString();
    }

    /// <summary>
    /// Enabled only while connected, while no restart or purge batch holds _multiplePlayers, and
    /// when every selected player's Connected text is not "false". A null Connected counts as not
    /// "false". With no selection, All returns true.
    /// </summary>
    private void CanExecutePurge(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        e.CanExecute = LocalServerConnected() && ModuleMainForm != null && _multiplePlayers == null &&
                       ModuleMainForm.SelectedPlayers.All(
                         p => (string.Compare(p.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0));
      }
    }

    /// <summary>
    /// Same connection test as CanExecutePurge, but it does not check whether a batch is running.
    /// </summary>
    private void CanExecuteRestart(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        e.CanExecute = LocalServerConnected() && ModuleMainForm != null &&
                       ModuleMainForm.SelectedPlayers.All(
                         p => (string.Compare(p.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0));
      }
    }

    private void CultureManager_UICultureChanged(object sender, EventArgs e)
    {
      DoLocalization();
    }

    /// <summary>
    /// Asks the data server to resolve every path in _defaultViewsWaitList in one batch. Each
    /// returned pointer is handed to DefaultView_PointerResolved when it resolves. Null entries in
    /// the result are skipped.
    /// </summary>
    private void DefaultViewsBatchResolve()
    {
      if (_remoteConnection != null)
      {
        List<BackboneDataPointer> fileResolves = _remoteConnection.ResolvePointersViaBatch(_defaultViewsWaitList, true);
        if (fileResolves != null)
        {
          foreach (BackboneDataPointer p in fileResolves)
          {
            if (p != null)
              p.PointerResolved += DefaultView_PointerResolved;
          }
        }
      }
    }

    /// <summary>
    /// Called once per default view pointer. The handler is detached first so it runs once per
    /// pointer. It then loads the view, re-selects the target view and updates the pending lists. A
    /// path that failed to resolve is offered for removal from the defaults.
    /// </summary>
    private void DefaultView_PointerResolved(object sender, PointerResolvedEventArgs e)
    {
      var p = sender as BackboneDataPointer;

      if (p != null)
      {
        p.PointerResolved -= DefaultView_PointerResolved;
        // For a pointer that failed to resolve, the lookup may not yield a data item.
        // LoadPlayerViewFromItem then returns false without a message.
        var bdi = _remoteConnection[p] as BackboneDataItem;
        // Marks the load as a default-view load so LoadPlayerViewFromItem clears the startup state
        // afterwards.
        ModuleMainForm.DefaultViewStartup = true;
        LoadPlayerViewFromItem(bdi);
        SwitchViewIfNeeded(p.FullPath, p.IsValid);
        UpdateResolvedList(p.FullPath, p.IsValid);
      }

      if (p != null && !p.IsValid)
      {
        EnsurePathIsRemovedFromDefaultViews(p.FullPath);
      }
    }

    /// <summary>
    /// Pushes the localized name and description to the host and tells it the language changed for
    /// this module.
    /// </summary>
    private void DoLocalization()
    {
      Properties.ModuleNameLocalized = PlayerViewResources.PlayerManager;
      Properties.Description = PlayerViewResources.PlayersManagerDescription;
      HostExtras.LanguageChanged(Properties.Name);
    }

    /// <summary>
    /// Purges up to MultiplePlayerTaskItemCount players starting at _multiplePlayersIndex and
    /// returns the next index. For example, starting at 60 with 75 players, it visits 60 through 74
    /// and returns 75. Players whose Connected text is "false" are skipped but still counted toward
    /// the batch.
    /// </summary>
    private int DoPlayerPurge()
    {
      int index = _multiplePlayersIndex;
      for (int stop = _multiplePlayersIndex + MultiplePlayerTaskItemCount; index < _multiplePlayers.Count && index != stop; index++)
      {
        if ((string.Compare(_multiplePlayers[index].Connected, "false", StringComparison.OrdinalIgnoreCase) != 0) && _multiplePlayerTaskMode == MultiplePlayerTask.Purge)
        {
          // Each purge is followed by a 100 ms pause on the calling thread. After the pause the
          // player's assignment is cleared.
          _multiplePlayers[index].PurgeCache();
          Thread.Sleep(100);
          _multiplePlayers[index].CurrentAssignment = string.Empty;
        }
      }
      return index;
    }

    /// <summary>
    /// Restarts up to MultiplePlayerTaskItemCount players from _multiplePlayersIndex, pausing 25 ms
    /// after each one. It returns the next index, and the loop stops either at the list end or
    /// after 30 visits.
    /// </summary>
    private int DoPlayerRestart()
    {
      int index = _multiplePlayersIndex;
      for (int stop = _multiplePlayersIndex + MultiplePlayerTaskItemCount; index < _multiplePlayers.Count && index != stop; index++)
      {
        if (string.Compare(_multiplePlayers[index].Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
        {
          _multiplePlayers[index].Restart();
          Thread.Sleep(25);
        }
      }
      return index;
    }

    /// <summary>
    /// Looks up the path case-insensitively among the default views. If found, it asks whether to
    /// remove it and saves the list when the user agrees. It then re-selects the target view
    /// whether or not anything was removed.
    /// </summary>
    private void EnsurePathIsRemovedFromDefaultViews(string path)
    {
      if (_modelDefaultViews != null && _modelDefaultViews.IsADefaultPath(path))
      {
        ModuleDefaultViewItem found = null;
        foreach (ModuleDefaultViewItem item in _modelDefaultViews.ItemList)
        {
          if (string.Compare(item.ViewFullPath, path, StringComparison.OrdinalIgnoreCase) == 0)
          {
            found = item;
            break;
          }
        }
        if (found != null)
        {
          // The resource format takes the view name, its folder path and a newline, in that order.
          string s = String.Format(PlayerViewResources.RemovePathFromDefaultListConfirmation, found.ViewName, found.ViewPath, Environment.NewLine);
          MessageBoxResult msg = System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, s,
              PlayerViewResources.RemovePathFromDefaultListConfirmationTitle, MessageBoxButton.YesNo,
              MessageBoxImage.Question);
          if (msg == MessageBoxResult.Yes)
          {
            _modelDefaultViews.RemoveItem(path);
            _modelDefaultViews.Save();
          }
        }
      }
      // An empty path never equals a non-empty target, so the target view is selected.
      SwitchViewIfNeeded(string.Empty, false);
    }

    /// <summary>
    /// Turns off scheduled transmission on selected players that have both a schedule path and a
    /// pending assigned path. It clears the assigned path and signals the config change. The
    /// schedule path itself is kept. Players without a config are skipped.
    /// </summary>
    private void ExecuteCancelPendingTransmissionSchedule(object sender, ExecutedRoutedEventArgs e)
    {
      var schedulePlayers = ModuleMainForm.SelectedPlayers.Cast<PlayerFolder>().Where(p => p.Config != null && p.Config.UseScheduledTransmission).ToList();
      foreach (var p in schedulePlayers)
      {
        if (!String.IsNullOrEmpty(p.Config.TransmissionSchedulePath) &&
            !String.IsNullOrEmpty(p.Config.TransmissionAssignedPath))
        {
          p.Config.UseScheduledTransmission = false;
          p.Config.TransmissionAssignedPath = String.Empty;
          p.SignalClientConfigWasModified();
        }
      }
    }

    /// <summary>
    /// In the log and report views the selected log rows are copied. In every other state the
    /// selected players are copied.
    /// </summary>
    private void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
      {
        if (ModuleMainForm.ActiveGridView.State == PreviewState.TransmissionLog ||
             ModuleMainForm.ActiveGridView.State == PreviewState.ProofOfPlayDetail ||
             ModuleMainForm.ActiveGridView.State == PreviewState.ScriptLogView ||
             ModuleMainForm.ActiveGridView.State == PreviewState.MediaReport)
        {
          ModuleMainForm.ActiveGridView.CopySelectedLogView();
        }
        else
        {
          ModuleMainForm.ActiveGridView.CopySelectedPlayersToClipboard();
        }
      }
    }

    private void ExecuteCopyPath(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
      {
        ModuleMainForm.ActiveGridView.CopySelectedPath();
      }
    }

    private void ExecuteDeletePlayerFilter(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        ModuleMainForm.DeleteFilter();
      }
    }

    /// <summary>
    /// Searches for the last segment of the selected path. For example, "||Data|Folder|Item"
    /// searches for "Item". A path without '|' starts no search.
    /// </summary>
    private void ExecuteFind(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
      {
        string path = ModuleMainForm.ActiveGridView.GetSelectedPath();
        if (!string.IsNullOrEmpty(path))
        {
          if (path.LastIndexOf("|") >= 0)
            FindItemsForLocator(path.Substring(path.LastIndexOf("|") + 1));
        }
      }
    }

    /// <summary>
    /// Opens the current assignment in its editing module. It requires exactly one selected player
    /// with a non-empty assignment.
    /// </summary>
    private void ExecuteOpenInModule(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && ModuleMainForm.SelectedPlayers.Count == 1 && !String.IsNullOrEmpty(ModuleMainForm.SelectedPlayers[0].CurrentAssignment))
      {
        OpenInModule(ModuleMainForm.SelectedPlayers[0].CurrentAssignment);
      }
    }

    private void ExecuteOpenInModuleDraft(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && ModuleMainForm.SelectedPlayers.Count == 1 && !String.IsNullOrEmpty(ModuleMainForm.SelectedPlayers[0].CurrentAssignment))
      {
        // Rewrites a release locator to its draft form, for example "||A|Release|B" becomes
        // "||A|Draft|B". Paths without "|Release|" are opened unchanged.
        string path = ModuleMainForm.SelectedPlayers[0].CurrentAssignment.Replace("|Release|","|Draft|");
        OpenInModule(path);
      }
    }

    private void ExecuteOpenInModuleRelease(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && ModuleMainForm.SelectedPlayers.Count == 1 && !String.IsNullOrEmpty(ModuleMainForm.SelectedPlayers[0].CurrentAssignment))
      {
        // Reverse rewrite of the draft variant: "|Draft|" becomes "|Release|".
        string path = ModuleMainForm.SelectedPlayers[0].CurrentAssignment.Replace("|Draft|", "|Release|");
        OpenInModule(path);
      }
    }

    private void ExecutePlayerFilter(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        ModuleMainForm.ActiveGridView.Filter();
      }
    }

    /// <summary>
    /// The flag is reset in finally, so an exception from the dialog cannot leave the properties
    /// command locked out. The filter view is refreshed afterwards because edited properties can
    /// change which players match the filter.
    /// </summary>
    private void ExecuteProperties(object sender, ExecutedRoutedEventArgs e)
    {
      if (_dialogIsActive)
        return;

      _dialogIsActive = true;
      try
      {
        _dialogs.ShowPlayerPropertiesDialog(ModuleMainForm.AllPlayers, ModuleMainForm.SelectedPlayers, false);
        ModuleMainForm.ActiveGridView.RefreshFilterView();
      }
      finally
      {
        _dialogIsActive = false;
      }
      
    }

    private void ExecutePurgeCache(object sender, ExecutedRoutedEventArgs e)
    {
      PurgeCacheOnSelectedPlayers();
    }

    private void ExecutePurgeScriptLogs(object sender, ExecutedRoutedEventArgs e)
    {
      PurgeScriptLogs();
    }

    private void ExecuteRelationships(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
      {
        string path = ModuleMainForm.ActiveGridView.GetSelectedPath();
        if (!string.IsNullOrEmpty(path))
        {
          LookupReferencesForLocator(this, path);
        }
      }
    }

    private void ExecuteRestart(object sender, ExecutedRoutedEventArgs e)
    {
      RestartSelectedPlayers();
    }

    private void ExecuteScreenOff(object sender, ExecutedRoutedEventArgs e)
    {
      ScreenCommandOnSelectedPlayers(false);
    }

    private void ExecuteScreenOn(object sender, ExecutedRoutedEventArgs e)
    {
      ScreenCommandOnSelectedPlayers(true);
    }

    /// <summary>
    /// Searches from the root "||Data" folder when it resolves right away. Otherwise the dialog
    /// gets a null folder. The main window is the owner only while the modal dialog is open.
    /// </summary>
    private void FindItemsForLocator(string value)
    {
      BackboneDataFolder dataFolder = null;
      var dataPointer = DataServer.ResolvePointer("||Data");
      if (dataPointer.IsValid)
      {
        dataFolder = DataServer.GetFolder(dataPointer);
      }
      var dialog = new ItemFindDialog(DataServer, this, dataFolder, null, value,false);
      dialog.Owner = System.Windows.Application.Current.MainWindow;
      dialog.ShowDialog();
      dialog.Owner = null;
    }

    /// <summary>
    /// Created once and reused by the status setters and StatusBarContent.
    /// </summary>
    private PlayerStatusBarCtrl GetStatusControl()
    {
      if (_statusBarOut == null)
      {
        _statusBarOut = new PlayerStatusBarCtrl
        {
          Margin = new Thickness(6, 0, 6, 0),
          VerticalAlignment = VerticalAlignment.Center,
          HorizontalAlignment = HorizontalAlignment.Left
        };
      }
      return _statusBarOut;
    }

    /// <summary>
    /// The local server must exist and be connected to its data server, and the main form must
    /// exist and not be shutting down.
    /// </summary>
    private bool LocalServerConnected()
    {
      return LocalServer != null && LocalServer.IsDataServerConnected &&
             ModuleMainForm != null && !ModuleMainForm.ShutDownRequest;
    }

    /// <summary>
    /// Shows the relationships dialog without blocking, then starts the lookup. Results fill into
    /// the already visible dialog.
    /// </summary>
    private void LookupReferencesForLocator(AddInBase moduleRef, string path)
    {
      var referenceModel = new ItemReferenceModel(DataServer);
      var referenceVm = new ItemReferenceViewModel(moduleRef, referenceModel);
      var dialog = new RelatedItemsDialog(referenceVm, true, false);
      dialog.Owner = System.Windows.Application.Current.MainWindow;
      dialog.Show();
      dialog.Owner = null;
      referenceVm.LookupItem(path, true);
    }

    /// <summary>
    /// Ends a batch. The timer is stopped and detached so no further ticks arrive. The list is
    /// cleared and set to null, which re-enables the purge-related commands.
    /// </summary>
    private void MultiplePlayersTaskIsComplete()
    {
      if (_multiplePlayersTaskTimer != null)
      {
        _multiplePlayersTaskTimer.Stop();
        _multiplePlayersTaskTimer.Tick -= MultiplePlayersTaskTimer_Tick;
        _multiplePlayersTaskTimer = null;
      }
      _multiplePlayers.Clear();
      _multiplePlayers = null;
    }

    /// <summary>
    /// Replaces any existing timer with a new one that ticks every 5 seconds. A DispatcherTimer
    /// ticks on the UI thread, so the batch methods run there too.
    /// </summary>
    private void MultiplePlayersTaskSetupTimer()
    {
      if (_multiplePlayersTaskTimer != null)
      {
        _multiplePlayersTaskTimer.Stop();
       _multiplePlayersTaskTimer.Tick -= MultiplePlayersTaskTimer_Tick;
        _multiplePlayersTaskTimer = null;
      }
      _multiplePlayersTaskTimer = new DispatcherTimer();
      _multiplePlayersTaskTimer.Interval = new TimeSpan(0, 0, 5);
      _multiplePlayersTaskTimer.Tick += MultiplePlayersTaskTimer_Tick;
      _multiplePlayersTaskTimer.Start();
    }

    /// <summary>
    /// Runs the next batch for the current mode. Once the index reaches the list end, the timer is
    /// torn down.
    /// </summary>
    private void MultiplePlayersTaskTimer_Tick(object sender, EventArgs e)
    {
      switch (_multiplePlayerTaskMode)
      {
        case MultiplePlayerTask.Restart:
          _multiplePlayersIndex = DoPlayerRestart();
          break;
        case MultiplePlayerTask.Purge:
          _multiplePlayersIndex = DoPlayerPurge();
          break;
      }

      if (_multiplePlayersIndex >= _multiplePlayers.Count)
      {
        MultiplePlayersTaskIsComplete();
      }
    }

    /// <summary>
    /// Maps null to an empty string and returns any other value unchanged.
    /// </summary>
    private string NotNullString(string value)
    {
      if (value == null)
        return string.Empty;
      return value;
    }

    private void OnCanDoCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = !ModuleMainForm.ShutDownRequest;
    }

    private void OnCanDoOpenCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = LocalServerConnected();
    }

    /// <summary>
    /// Enabled only if every selected player has scheduled transmission on and a non-empty assigned
    /// path that differs, case-insensitively, from its current assignment, meaning an assignment is
    /// still pending. With nothing selected, it returns leaving the default false.
    /// </summary>
    private void OnCanExecuteCancelPendingTransmissionSchedule(object sender, CanExecuteRoutedEventArgs e)
    {
      if (ModuleMainForm != null && !ModuleMainForm.ShutDownRequest)
      {
        if (ModuleMainForm.ActiveGridView == null ||
            ModuleMainForm.SelectedPlayers == null ||
            ModuleMainForm.SelectedPlayers.Count == 0)
        {
          return;
        }
        e.CanExecute = LocalServerConnected() &&
                       ModuleMainForm.SelectedPlayers.Cast<PlayerFolder>().All(
                         p => p.Config != null && p.Config.UseScheduledTransmission &&
                              !String.IsNullOrEmpty(p.Config.TransmissionAssignedPath) &&
                              String.Compare(p.Config.TransmissionAssignedPath, p.CurrentAssignment, StringComparison.OrdinalIgnoreCase) != 0);
      }
    }

    /// <summary>
    /// Enables column selection only when the favourite-fields metadata is loaded, and only for a
    /// button parameter on AddRemoveColumns. Otherwise CanExecute stays at its default.
    /// </summary>
    private void OnCanExecuteColumns(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        var parameter = e.Parameter as IButtonCommandParameter;
        if (parameter != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && e.Command == PlayerCommands.AddRemoveColumns)
        {
          e.CanExecute = LocalServer.MetaDataStorage != null && LocalServer.MetaDataStorage.FavoriteFieldsMetaData != null;

        }
      }
    }

    /// <summary>
    /// In the script log view copying is always allowed. Elsewhere at least one player must be
    /// selected.
    /// </summary>
    private void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
    {
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
      {
        if (ModuleMainForm.ActiveGridView.State == PreviewState.ScriptLogView)
        {
          e.CanExecute = true;
        }
        else
        {
          e.CanExecute = ModuleMainForm.ActiveGridView.SelectedPlayers.Count > 0;
        }
      }
      else
      {
        e.CanExecute = false;
      }
    }

    /// <summary>
    /// Path-based commands apply only in the script log, media report and transmission log views,
    /// and only when the grid reports a selected log path.
    /// </summary>
    private void OnCanExecuteCopyPath(object sender, CanExecuteRoutedEventArgs e)
    { 
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null)
      {
        if (ModuleMainForm.ActiveGridView.State == PreviewState.ScriptLogView ||
            ModuleMainForm.ActiveGridView.State == PreviewState.MediaReport ||
            ModuleMainForm.ActiveGridView.State == PreviewState.TransmissionLog)
          e.CanExecute = ModuleMainForm.ActiveGridView.LogPathSelected();
        else
          e.CanExecute = false;
      }
      else
      {
        e.CanExecute = false;
      }
    }

    /// <summary>
    /// Starts from false and is enabled only when the active view currently has a filter.
    /// </summary>
    private void OnCanExecuteDeletePlayerFilter(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        e.CanExecute = false;
        if (ModuleMainForm.ActiveGridView != null)
        {
          e.CanExecute = ModuleMainForm.ActiveGridView.Filtered();
        }
      }
    }

    /// <summary>
    /// Checks the ribbon toggle while the media report is shown. Enabling depends on the connection
    /// and on the main form's EvaluatePlay.
    /// </summary>
    private void OnCanExecuteDisplayPlayerMissingContent(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        var parameter = e.Parameter as IButtonCommandParameter;
        if (parameter != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null &&
            e.Command == PlayerCommands.DisplayPlayerMissingContent)
        {
          parameter.IsChecked = ModuleMainForm.ActiveGridView.State == PreviewState.MediaReport;
          parameter.ValueChanged = true;
        }
        e.CanExecute = LocalServerConnected() && ModuleMainForm.ActiveGridView != null && ModuleMainForm != null &&
                       ModuleMainForm.EvaluatePlay();
        e.Handled = true;
      }
    }

    private void OnCanExecuteDisplayPlayerScriptLog(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        var parameter = e.Parameter as IButtonCommandParameter;
        if (parameter != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null &&
            e.Command == PlayerCommands.DisplayScriptLog)
        {
          parameter.IsChecked = ModuleMainForm.ActiveGridView.State == PreviewState.ScriptLogView;
          parameter.ValueChanged = true;
        }
        e.CanExecute = LocalServerConnected() && ModuleMainForm.ActiveGridView != null && ModuleMainForm != null &&
                       ModuleMainForm.EvaluatePlay();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Enabled only when the ribbon's properties group is enabled, the data server and its SQL side
    /// are connected, and exactly one selected player has an assignment. The assignment must
    /// resolve immediately to a layout, schedule or playlist. A pointer that is still resolving
    /// gives false.
    /// </summary>
    private void OnCanExecuteOpenInModule(object sender, CanExecuteRoutedEventArgs e)
    {
      if (ModuleMainForm.ShutDownRequest || !RibbonLayout._Properties.IsEnabled || (!LocalServer.IsDataServerConnected) || (LocalServer.IsDataServerSqlConnected == null || !LocalServer.IsDataServerSqlConnected.Value))
      {
        e.CanExecute = false;
        return;
      }
      e.CanExecute = ModuleMainForm.ActiveGridView != null && ModuleMainForm != null &&
                     (ModuleMainForm.SelectedPlayers.Count() == 1 && !String.IsNullOrEmpty(ModuleMainForm.SelectedPlayers[0].CurrentAssignment));
      if (e.CanExecute)
      {
        string path = ModuleMainForm.SelectedPlayers[0].CurrentAssignment;
        BackboneDataPointer dataPointer = _remoteConnection.ResolvePointer(path);
        if (dataPointer.IsValid)
        {
          BackboneDataItem dataItem = _remoteConnection[dataPointer] as BackboneDataItem;
          if (dataItem != null)
          {
            e.CanExecute = dataItem.DataType == BackboneDataType.LayoutDataType ||
                           dataItem.DataType == BackboneDataType.ScheduleDataType
                           ||
                           dataItem.DataType == BackboneDataType.PlaylistDataType;
            return;
          }
        }
      }
      e.CanExecute = false;
    }

    /// <summary>
    /// On the early return CanExecute keeps its default of false. The draft locator comes from the
    /// connection's GetDraftLocator, not from a string rewrite.
    /// </summary>
    private void OnCanExecuteOpenInModuleDraft(object sender, CanExecuteRoutedEventArgs e)
    {
      if (ModuleMainForm.ShutDownRequest || !RibbonLayout._Properties.IsEnabled || (!LocalServer.IsDataServerConnected) || (LocalServer.IsDataServerSqlConnected == null || !LocalServer.IsDataServerSqlConnected.Value))
      {
        return;
      }
      e.CanExecute = ModuleMainForm.ActiveGridView != null && ModuleMainForm != null &&
                     (ModuleMainForm.SelectedPlayers.Count() == 1 && !String.IsNullOrEmpty(ModuleMainForm.SelectedPlayers[0].CurrentAssignment));
      if (e.CanExecute)
      {
        string path = ModuleMainForm.SelectedPlayers[0].CurrentAssignment;
        path = _remoteConnection.GetDraftLocator(path);
        BackboneDataPointer dataPointer = _remoteConnection.ResolvePointer(path);
        if (dataPointer.IsValid)
        {
          BackboneDataItem dataItem = _remoteConnection[dataPointer] as BackboneDataItem;
          if (dataItem != null)
          {
            e.CanExecute = dataItem.DataType == BackboneDataType.LayoutDataType ||
                           dataItem.DataType == BackboneDataType.ScheduleDataType
                           ||
                           dataItem.DataType == BackboneDataType.PlaylistDataType;
            return;
          }
        }
      }
      e.CanExecute = false;
    }

    /// <summary>
    /// Same test as the draft handler, but it resolves the release locator given by
    /// GetReleaseLocator.
    /// </summary>
    private void OnCanExecuteOpenInModuleRelease(object sender, CanExecuteRoutedEventArgs e)
    {
      if (ModuleMainForm.ShutDownRequest || !RibbonLayout._Properties.IsEnabled || (!LocalServer.IsDataServerConnected) || (LocalServer.IsDataServerSqlConnected == null || !LocalServer.IsDataServerSqlConnected.Value))
      {
        return;
      }
      e.CanExecute = ModuleMainForm.ActiveGridView != null && ModuleMainForm != null &&
                     (ModuleMainForm.SelectedPlayers.Count() == 1 && !String.IsNullOrEmpty(ModuleMainForm.SelectedPlayers[0].CurrentAssignment));
      if (e.CanExecute)
      {
        string path = ModuleMainForm.SelectedPlayers[0].CurrentAssignment;
        path = _remoteConnection.GetReleaseLocator(path);
        BackboneDataPointer dataPointer = _remoteConnection.ResolvePointer(path);
        if (dataPointer.IsValid)
        {
          BackboneDataItem dataItem = _remoteConnection[dataPointer] as BackboneDataItem;
          if (dataItem != null)
          {
            e.CanExecute = dataItem.DataType == BackboneDataType.LayoutDataType ||
                           dataItem.DataType == BackboneDataType.ScheduleDataType
                           ||
                           dataItem.DataType == BackboneDataType.PlaylistDataType;
            return;
          }
        }
      }
      e.CanExecute = false;
    }

    /// <summary>
    /// The Filter toggle shows as checked while the view is filtered. Filter and EditFilter both
    /// need the favourite-fields metadata.
    /// </summary>
    private void OnCanExecutePlayerFilter(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        var parameter = e.Parameter as IButtonCommandParameter;
        if (parameter != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null &&
            e.Command == PlayerCommands.Filter)
        {
          parameter.IsChecked = ModuleMainForm.ActiveGridView.Filtered();
          parameter.ValueChanged = true;
        }
        e.CanExecute = LocalServer.MetaDataStorage != null && LocalServer.MetaDataStorage.FavoriteFieldsMetaData != null;
      }
    }

    /// <summary>
    /// Checks the toggle while the transmission log is shown. Enabling follows the same connection
    /// and EvaluatePlay test as the other preview modes.
    /// </summary>
    private void OnCanExecutePlayerLog(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        var parameter = e.Parameter as IButtonCommandParameter;
        if (parameter != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null &&
            e.Command == PlayerCommands.TransmissionLog)
        {
          parameter.IsChecked = ModuleMainForm.ActiveGridView.State == PreviewState.TransmissionLog;
          parameter.ValueChanged = true;
        }
        e.CanExecute = LocalServerConnected() && ModuleMainForm.ActiveGridView != null && ModuleMainForm != null &&
                       ModuleMainForm.EvaluatePlay();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Checks the toggle while preview is playing, and sets e.Handled so the command does not route
    /// further.
    /// </summary>
    private void OnCanExecutePlayerPreview(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        var parameter = e.Parameter as IButtonCommandParameter;
        if (parameter != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null &&
            e.Command == PlayerCommands.PlayerPreview)
        {
          parameter.IsChecked = ModuleMainForm.ActiveGridView.State == PreviewState.Play;
          parameter.ValueChanged = true;
        }
        e.CanExecute = LocalServerConnected() && ModuleMainForm.ActiveGridView != null && ModuleMainForm != null &&
                       ModuleMainForm.EvaluatePlay();
        e.Handled = true;
      }
    }

    private void OnCanExecuteProofOfPlay(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        var parameter = e.Parameter as IButtonCommandParameter;
        if (parameter != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null &&
            e.Command == PlayerCommands.ProofOfPlayStats)
        {
          parameter.IsChecked = ModuleMainForm.ActiveGridView.State == PreviewState.ProofOfPlayDetail;
          parameter.ValueChanged = true;
        }
        e.CanExecute = LocalServerConnected() && ModuleMainForm.ActiveGridView != null && ModuleMainForm != null &&
                       ModuleMainForm.EvaluatePlay();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Needs a connected server and at least one player selected in the active grid.
    /// </summary>
    private void OnCanExecuteProperties(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        e.CanExecute = LocalServerConnected() && ModuleMainForm != null && ModuleMainForm.ActiveGridView != null &&
                       ModuleMainForm.ActiveGridView.SelectedPlayers.Count != 0;
      }
    }

    /// <summary>
    /// Like the preview handlers, this requires an active view, EvaluatePlay and a connected
    /// server.
    /// </summary>
    private void OnCanExecutePurgeCache(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        e.CanExecute = ModuleMainForm.ActiveGridView != null && ModuleMainForm != null && ModuleMainForm.EvaluatePlay() && LocalServerConnected();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Enabled when at least one selected player is connected and at least one selected player
    /// allows script task execution. These need not be the same player.
    /// </summary>
    private void OnCanExecuteRunTasks(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest && LocalServerConnected() && ModuleMainForm.ActiveGridView != null && ModuleMainForm != null && ModuleMainForm.ActiveGridView.SelectedPlayers.Count > 0)
      {
        e.CanExecute = ModuleMainForm.ActiveGridView.SelectedPlayers.Any(p => (String.Compare(p.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)) && SelectedPlayerCanRunTasks();
        e.Handled = true;
      }
    }

    private void OnCanExecuteSelectColumns(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        e.CanExecute = true;
      }
    }

    private void OnCanExecuteStop(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest)
      {
        e.CanExecute = ModuleMainForm.ActiveGridView != null && ModuleMainForm.EvaluateStop() && LocalServerConnected();
        e.Handled = true;
      }
    }

    /// <summary>
    /// Offered only for views saved on the data server, whose locator, held in the dock window
    /// Description, starts with "||". The toggle is checked when that locator is already a default
    /// view. The button is always told its value changed.
    /// </summary>
    private void OnCanMakeCurrentViewDefault(object sender, CanExecuteRoutedEventArgs e)
    {
      var button = e.Parameter as IButtonCommandParameter;
      PlayersView view = ModuleMainForm.ActiveGridView;
      if (view != null && view.ParentDockWindow != null && view.ParentDockWindow.Description != null)
      {
        string path = view.ParentDockWindow.Description;
        if (String.IsNullOrEmpty(path))
        {
          e.CanExecute = false;
          return;
        }
        if (!path.StartsWith("||"))
        {
          e.CanExecute = false;
          return;
        }
        if (_modelDefaultViews.IsADefaultPath(path))
        {
          if (button != null)
            button.IsChecked = true;
        }
        else
        {
          if (button != null)
            button.IsChecked = false;
        }
      }
      else
      {
        if (button != null)
          button.ValueChanged = true;
        e.CanExecute = false;
        return;
      }
      if (button != null)
        button.ValueChanged = true;
      e.CanExecute = true;
    }

    /// <summary>
    /// Bound on the options panel in Activate.
    /// </summary>
    private void OnExecuteBrowseToSelectDefaultViews(object sender, ExecutedRoutedEventArgs e)
    {
      AddNewDefaultViews();
    }

    private void OnExecuteDisplayPlayerMissingContent(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        PreviewState previousState = ModuleMainForm.ActiveGridView.State;
        if (ModuleMainForm.ActiveGridView.State == PreviewState.Play && ModuleMainForm.ActiveGridView.State != PreviewState.Stop)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        if (previousState != PreviewState.MediaReport)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.MediaReport;
        }
        else
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        e.Handled = true;
      }
    }

    /// <summary>
    /// Works as a toggle: from ScriptLogView the state goes to Stop, and from any other state it
    /// goes to ScriptLogView.
    /// </summary>
    private void OnExecuteDisplayPlayerScriptLog(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        PreviewState previousState = ModuleMainForm.ActiveGridView.State;
        if (ModuleMainForm.ActiveGridView.State == PreviewState.ScriptLogView && ModuleMainForm.ActiveGridView.State != PreviewState.Stop)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        if (previousState != PreviewState.ScriptLogView)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.ScriptLogView;
        }
        else
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        e.Handled = true;
      }
    }

    /// <summary>
    /// Toggles the active view's locator in the default views list and saves immediately.
    /// File-system views, whose paths lack the "||" prefix, are ignored.
    /// </summary>
    private void OnExecuteMakeCurrentViewDefault(object sender, ExecutedRoutedEventArgs e)
    {
      PlayersView view = ModuleMainForm.ActiveGridView;
      if (view != null && view.ParentDockWindow != null && view.ParentDockWindow.Description != null)
      {
        string path = view.ParentDockWindow.Description;
        if (String.IsNullOrEmpty(path))
          return;
        if (!path.StartsWith("||"))
          return;
        if (_modelDefaultViews != null)
        {
          if (!_modelDefaultViews.IsADefaultPath(path))
          {
            _modelDefaultViews.AddNewItem(path);
          }
          else
          {
            _modelDefaultViews.RemoveItem(path);
          }
          _modelDefaultViews.Save();
        }
      }
    }

    /// <summary>
    /// Opens a new unfiltered view, but only while a view is active.
    /// </summary>
    private void OnExecuteNew(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        ModuleMainForm.AddNewUnfilteredPlayerView();
      }
    }

    /// <summary>
    /// A string parameter is opened directly after every leading '*' is removed, for example
    /// "**||Views|A" becomes "||Views|A". With no parameter, the open dialog is shown.
    /// </summary>
    private void OnExecuteOpen(object sender, ExecutedRoutedEventArgs e)
    {
      string itemPath = e.Parameter as string;
      if (!string.IsNullOrEmpty(itemPath))
      {
        if (itemPath.IndexOf("*") == 0)
          itemPath = itemPath.TrimStart(new char[] { '*' });
        LoadPlayerViewFromUnknownPath(itemPath);
      }
      else
        LoadPlayerViews();
    }

    /// <summary>
    /// Stops only when already playing and the command carries a parameter, as the ribbon toggle
    /// does. Without a parameter, for example from the F5 gesture, it always sets Play.
    /// </summary>
    private void OnExecutePlay(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        var currentPreviewState = ModuleMainForm.ActiveGridView.State;

        if (currentPreviewState == PreviewState.Play && e.Parameter != null)
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        else
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Play;
          
        }
        e.Handled = true;
      }
    }

    /// <summary>
    /// Toggles proof-of-play detail the same way as the transmission log: a playing preview is
    /// stopped first, and a second invocation returns to Stop.
    /// </summary>
    private void OnExecuteProofOfPlay(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        PreviewState previousState = ModuleMainForm.ActiveGridView.State;
        if (ModuleMainForm.ActiveGridView.State == PreviewState.Play && ModuleMainForm.ActiveGridView.State != PreviewState.Stop)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        if (previousState != PreviewState.ProofOfPlayDetail)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.ProofOfPlayDetail;
        }
        else
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        e.Handled = true;
      }
    }

    /// <summary>
    /// Offers only tasks that run on the client. Each chosen task is then sent to each selected
    /// player as its own run command. No connection check is made here; OnCanExecuteRunTasks
    /// provides that gating.
    /// </summary>
    private void OnExecuteRunPlayerTasks(object sender, ExecutedRoutedEventArgs e)
    {
      var list = new List<ScriptTask>();
      if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && ModuleMainForm.ActiveGridView.SelectedPlayers != null)
      {
        var justPlayerTasks = new List<ScriptTask>();
        foreach (ScriptTask t in DataServerScriptTasks.AllScriptTasks())
        {
          if (t.RunMode == ScriptRunMode.Client)
          {
            justPlayerTasks.Add(t);
          }
        }
        if (_dialogs.SelectRunTask(justPlayerTasks, LocalServer, out list))
        {
          IList<PlayerFolder> players = ModuleMainForm.ActiveGridView.SelectedPlayers;
          foreach (PlayerFolder player in players)
          {
            foreach (ScriptTask scriptTask in list)
            {
              string runXml = scriptTask.AsXmlRunCommand(string.Empty);
              player.RunScript(runXml);
            }
          }
        }
      }
    }

    private void OnExecuteSelectColumns(object sender, ExecutedRoutedEventArgs e)
    {
      _dialogs.ShowColumnsSelector(ModuleMainForm.ActiveGridView);
    }

    /// <summary>
    /// Stops whatever preview or log mode the active view is in. e.Handled is set even without an
    /// active view.
    /// </summary>
    private void OnExecuteStop(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
      }
      e.Handled = true;
    }

    /// <summary>
    /// Toggles the transmission log the same way as ProofOfPlay: a playing preview is stopped
    /// first, and a second invocation returns to Stop.
    /// </summary>
    private void OnExecuteTransmissionLog(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm.ActiveGridView != null)
      {
        PreviewState previousState = ModuleMainForm.ActiveGridView.State;
        if (ModuleMainForm.ActiveGridView.State == PreviewState.Play && ModuleMainForm.ActiveGridView.State != PreviewState.Stop)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        if (previousState != PreviewState.TransmissionLog)
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.TransmissionLog;
        }
        else
        {
          ModuleMainForm.ActiveGridView.State = PreviewState.Stop;
        }
        e.Handled = true;
      }
    }

    /// <summary>
    /// Requires a data server connection and the IgnoreServerConnectionStatus setting to be true.
    /// The setting defaults to false.
    /// </summary>
    private void OnRemoteServerAvailable(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = _remoteConnection != null && LocalServerConnected() && ConfigurationManager.ApplicationConfig.GetValue("IgnoreServerConnectionStatus", false);
    }

    /// <summary>
    /// If the pointer resolves at once, the item is opened now. Otherwise the open waits for the
    /// pointer's PointerResolved event.
    /// </summary>
    private void OpenInModule(string path)
    {
      BackboneDataPointer dataPointer = _remoteConnection.ResolvePointer(path);

      if (dataPointer.IsValid)
      {
        OpenInModuleItemResolved(dataPointer);
      }
      else
      {
        dataPointer.PointerResolved += OpenInModulePointer_PointerResolved;
      }
    }

    /// <summary>
    /// Picks the host module by the item's data type: layout, schedule or playlist. Items of any
    /// other type are ignored.
    /// </summary>
    private void OpenInModuleItemResolved(BackboneDataPointer pointer)
    {
      BackboneDataItem dataItem = _remoteConnection[pointer] as BackboneDataItem;

      if (dataItem != null)
      {
        if (dataItem.DataType == BackboneDataType.LayoutDataType)
        {
          HostExtras.Select("Layout Designer", pointer.FullPath);
        }
        else if (dataItem.DataType == BackboneDataType.ScheduleDataType)
        {
          HostExtras.Select("Schedule Builder", pointer.FullPath);
        }
        else if (dataItem.DataType == BackboneDataType.PlaylistDataType)
        {
          HostExtras.Select("Playlist Builder", pointer.FullPath);
        }
      }
    }

    /// <summary>
    /// Detaches itself before opening, so each pending pointer opens its item at most once.
    /// </summary>
    private void OpenInModulePointer_PointerResolved(object sender, PointerResolvedEventArgs e)
    {
      BackboneDataPointer pointer = sender as BackboneDataPointer;
      if (pointer != null)
      {
        pointer.PointerResolved -= OpenInModulePointer_PointerResolved;
        OpenInModuleItemResolved(pointer);
      }
    }

    /// <summary>
    /// Confirms, then purges in batches like RestartSelectedPlayers. Only an explicit Yes proceeds,
    /// and the default button is No.
    /// </summary>
    private void PurgeCacheOnSelectedPlayers()
    {
      string title, message;
      if (ModuleMainForm.SelectedPlayers.Count == 1)
      {
        message = String.Format("{0}  {1} [{2}]?", PlayerViewResources.Warning, PlayerViewResources.PurgePlayerFiles, ModuleMainForm.SelectedPlayers[0].Name);
        title = PlayerViewResources.PurgeCache;
      }
      else
      {
        title = PlayerViewResources.PurgeCache;
        message = String.Format("{0}  {1}?", PlayerViewResources.Warning, PlayerViewResources.PurgeTheSelectedPlayers);
      }
      System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
      if (result == System.Windows.Forms.DialogResult.Yes)
      {
        _multiplePlayersIndex = 0;
        _multiplePlayers = ModuleMainForm.SelectedPlayers.ToList();
        _multiplePlayerTaskMode = MultiplePlayerTask.Purge;
        _multiplePlayersIndex = DoPlayerPurge();
        if (_multiplePlayersIndex >= _multiplePlayers.Count)
        {
          MultiplePlayersTaskIsComplete();
        }
        else
        {
          MultiplePlayersTaskSetupTimer();
        }
      }
    }

    /// <summary>
    /// Purges script logs on every selected player whose Connected text is not "false". This is
    /// done in one pass, without batching or a timer.
    /// </summary>
    private void PurgeScriptLogs()
    {
      string title = PlayerViewResources.PurgePlayerScriptLogs;
      string message = string.Format("{0} {1}", PlayerViewResources.Warning, PlayerViewResources.PurgeSelectedPlayersScriptLogs);
      System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2);
      if (result == System.Windows.Forms.DialogResult.Yes)
      {
        var selectedplayers = ModuleMainForm.SelectedPlayers.ToList();
        foreach (var p in selectedplayers)
        {
          if (String.Compare(p.Connected, "false",StringComparison.OrdinalIgnoreCase) != 0)
          {
            p.PurgeScriptLogs();
          }
        }
      }
    }

    /// <summary>
    /// Running the model's cancel command discards unsaved edits to the default views list.
    /// </summary>
    private void RefreshDefaultViewsModel()
    {
      if (_modelDefaultViews != null)
      {
        _modelDefaultViews.CancelCommand.Execute(null);
      }
    }

    /// <summary>
    /// Lists the selected task names, one per line, in a confirmation prompt. Duplicate names are
    /// then removed, for example tasks A, B, A become A and B. One run XML is built from the names
    /// and sent to each connected selected player. Without a data server connection, a warning is
    /// shown instead.
    /// </summary>
    private void RunTasksOnSelectedPlayers()
    {
      if (LocalServer.IsDataServerConnected)
     {
       PlayersView view = ModuleMainForm.ActiveGridView;
       if (view != null && view.HasSelectedTasks)
       {
         var formattedTaskToBeServiced = "";
         foreach (ScriptTask t in view.SelectedTasks)
         {
           if (!String.IsNullOrEmpty(formattedTaskToBeServiced))
             formattedTaskToBeServiced += Environment.NewLine;
           formattedTaskToBeServiced += t.ScriptName;
         }
         var message = String.Format(
               "Do you with to execute the following scripts [{0}]?",
               formattedTaskToBeServiced);
         System.Windows.Forms.DialogResult result = System.Windows.Forms.MessageBox.Show(message, "Execute Task Script",
                                           System.Windows.Forms.MessageBoxButtons.YesNo,
                                           System.Windows.Forms.MessageBoxIcon.Question,
                                           System.Windows.Forms.MessageBoxDefaultButton.Button2);
         if (result != System.Windows.Forms.DialogResult.Yes)
         {
           return;
         }
         var scriptsToBeProcessed = new List<String>();
         foreach (ScriptTask t in view.SelectedTasks)
         {
           if (!scriptsToBeProcessed.Contains(t.ScriptName))
             scriptsToBeProcessed.Add(t.ScriptName);
         }
         string runXml = BuildRunScriptXml(scriptsToBeProcessed);
         foreach (PlayerFolder player in view.SelectedPlayers)
         {
           if (String.Compare(player.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
          {
            player.RunScript(runXml);
          }
         }
       }
     }
      else
      {
        System.Windows.Forms.MessageBox.Show("DataServer is not connected", "Connection",
                                          System.Windows.Forms.MessageBoxButtons.OK,
                                          System.Windows.Forms.MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Running the model's save command persists the edited default views list.
    /// </summary>
    private void SaveDefaultViewsChanges()
    {
      if (_modelDefaultViews != null)
      {
        _modelDefaultViews.SaveCommand.Execute(null);
      }
    }

    /// <summary>
    /// Sends the screen command to each selected player whose Connected text is not "false". The
    /// list is copied first, so the loop works on a fixed snapshot.
    /// </summary>
    private void ScreenCommandOnSelectedPlayers(bool on)
    {
      System.Collections.Generic.List<PlayerFolder> playerList = ModuleMainForm.SelectedPlayers.ToList();
      foreach (PlayerFolder player in playerList)
      {
        if (String.Compare(player.Connected, "false", StringComparison.OrdinalIgnoreCase) != 0)
        {
          player.ScreenCommand(on);
        }
      }
    }

    /// <summary>
    /// The guard tests the active grid's selection, while the answer comes from the main form's
    /// SelectedPlayers.
    /// </summary>
    private bool SelectedPlayerCanRunTasks()
    {
        if (ModuleMainForm != null && ModuleMainForm.ActiveGridView != null && ModuleMainForm.ActiveGridView.SelectedPlayers.Count > 0)
        {
            return ModuleMainForm.SelectedPlayers.Any( p => p.ScriptTaskExecutionEnabled);
        }
        return false;
    }

    /// <summary>
    /// Locators still awaiting resolution at startup. Insert(0) puts them in reverse order of the
    /// saved list, and invalid ones are removed as they resolve.
    /// </summary>
    private readonly List<string> _defaultViewsWaitList = new List<string>();
    /// <summary>
    /// Starts as a copy of the wait list. Every resolved path is removed, whether it was valid or
    /// not.
    /// </summary>
    private readonly List<string> _viewsNotResolvedList = new List<string>();

    /// <summary>
    /// Creates the default-views model from settings stored under ApplicationName and gives it to
    /// the options form. Reading OptionsContent in the guard creates that form if it does not exist
    /// yet, which the last line depends on.
    /// </summary>
    private void SetupDefaultViewsDataContext()
    {
      if ((LocalServer != null) && (OptionsContent != null))
      {
        string optionsId = ApplicationName;
        var services = new ModuleDefaultViewsSettingsData(LocalServer, optionsId);
        _modelDefaultViews = new ModuleDefaultViewsModel(services);
        _modelDefaultViews.BrowseToSelectDefaultViewsCommand = PlayerCommands.BrowseToSelectDefaultViews;
        _modelDefaultViews.AddNewViewsCommand = PlayerCommands.AddCurrentViewToDefaults;
        _moduleOptions.SetModelForDefaultViews(_modelDefaultViews);
      }
    }

    /// <summary>
    /// Fills the wait list and picks the view to select. For example, saved items A, B, C give the
    /// wait list C, B, A. With no startup path, A, the last entry, is selected. A startup locator
    /// not already listed is appended and becomes the target. A startup file path is loaded from
    /// disk at once.
    /// </summary>
    private void SetupDefaultViewsToBeLoaded()
    {
      if ((_modelDefaultViews != null) && (_modelDefaultViews.ItemList != null))
      {
        foreach (var item in _modelDefaultViews.ItemList)
        {
          if ((item != null) && (!String.IsNullOrEmpty(item.ViewFullPath)))
          {
            _defaultViewsWaitList.Insert(0, item.ViewFullPath);
          }
        }
      }
      // Copied before the startup locator is appended, so that locator is not tracked in this
      // list.
      _viewsNotResolvedList.AddRange(_defaultViewsWaitList);
      if (!string.IsNullOrEmpty(StartupItemPath))
      {
        if (!_defaultViewsWaitList.Contains(StartupItemPath, StringComparer.OrdinalIgnoreCase))
        {
          if (LocatorTokenizer.IsLocator(StartupItemPath))
            _defaultViewsWaitList.Add(StartupItemPath);
        }
        _defaultViewToBeSelected = StartupItemPath;
      }
      if (!string.IsNullOrEmpty(StartupItemPath) && (!LocatorTokenizer.IsLocator(StartupItemPath)))
      {
        LoadPlayerViewFromUnknownPath(StartupItemPath);
      }
      // Nothing is resolved when there are no defaults and no startup locator.
      if (_defaultViewsWaitList.Count > 0)
      {
        if (string.IsNullOrEmpty(_defaultViewToBeSelected))
        {
          _defaultViewToBeSelected = _defaultViewsWaitList[_defaultViewsWaitList.Count - 1];
        }
        DefaultViewsBatchResolve();
      }
    }

    /// <summary>
    /// Encodes the string as UTF-8. GetBytes emits no byte-order mark.
    /// </summary>
    private static byte[] StrToByteArray(string str)
    {
      var encoding = new UTF8Encoding();
      return encoding.GetBytes(str);
    }

    /// <summary>
    /// Closes the startup tab, then brings the target view to the front unless the view just
    /// resolved is that target. The comparison is case-insensitive.
    /// </summary>
    private void SwitchViewIfNeeded(string lastViewThatHasFocus, bool isValid)
    {
      ModuleMainForm.CloseStartupTabWindowBasedDescription();
      if (string.Compare(lastViewThatHasFocus, _defaultViewToBeSelected, StringComparison.OrdinalIgnoreCase) != 0)
      {
        ModuleMainForm.SelectPlayerView(_defaultViewToBeSelected);
      }
    }

    private void SyncTimerEvent(object sender, ModuleEventArgs e)
    {
    }

    /// <summary>
    /// Removes a resolved path from the not-resolved list. An invalid path is also dropped from the
    /// wait list. If that path was the target, the target moves to the first remaining entry, and
    /// StartupItemPath follows when it was empty or was that path. For example, wait list C, B, A
    /// with target A invalid gives C, B with target C.
    /// </summary>
    private void UpdateResolvedList(string path, bool isValid)
    {
      if (_viewsNotResolvedList != null)
      {
        string viewslist = _viewsNotResolvedList.Find(s => string.Compare(s, path, StringComparison.OrdinalIgnoreCase) == 0);
        if (viewslist != null)
        {
          _viewsNotResolvedList.Remove(viewslist);
        }
      }
      if (_defaultViewsWaitList != null)
      {
        string resolvedlist = _defaultViewsWaitList.Find(s => string.Compare(s, path, StringComparison.OrdinalIgnoreCase) == 0);
        if (resolvedlist != null && !isValid)
        {
          _defaultViewsWaitList.Remove(resolvedlist);

          if (string.Compare(_defaultViewToBeSelected, path, StringComparison.OrdinalIgnoreCase) == 0)
          {
            if (_defaultViewsWaitList.Count > 0)
            {
              _defaultViewToBeSelected = _defaultViewsWaitList[0];
              if (string.IsNullOrEmpty(StartupItemPath) || (string.Compare(StartupItemPath, path, StringComparison.OrdinalIgnoreCase) == 0))
                StartupItemPath = _defaultViewToBeSelected;
            }
          }
        }
      }
    }

    #region AddInBase Members

    /// <summary>
    /// Provides a reliable way to get a singular instance of the data server (instead of multiple through the LocalServer instance).
    /// </summary>
    public BackboneConnection DataServer
    {
      // Null until LocalServer_Initialized has connected to a data server.
      get { return _remoteConnection; }
    }

    /// <summary>
    /// The local server that this module has a connection to.
    /// </summary>
    public LocalBackboneServer LocalServer { get; set; }

    /// <summary>
    /// Created on first read. TransmissionScheduleMonitor is handed this same instance, so it sees
    /// players added later.
    /// </summary>
    public ObservableCollection<PlayerFolder> Players
    {
      get
      {
        if (_players == null)
          _players = new ObservableCollection<PlayerFolder>();

        return _players;
      }
    }

    #endregion

    #region Player Identification

    /// <summary>
    /// A folder is a player when its ApplicationType system metadata holds a Guid equal to the
    /// player application Guid. A missing field or a non-Guid value gives false.
    /// </summary>
    public static bool IsFolderAPlayer(BackboneDataFolder dataFolder)
    {
      MetaDataField appType;
      return (dataFolder.SystemMetadata.TryGetValue("ApplicationType", out appType) &&
              ((appType.Value is Guid) && ((Guid)appType.Value == PlayerCommon.PlayerApplicationGuid)));
    }

    /// <summary>
    /// Keeps Players in step with the dynamic list. Removed player folders are matched by
    /// reference, then removed and disposed. Added folders go through
    /// ProcessDynamicListApplications. Other change actions are ignored.
    /// </summary>
    private void AllApplications_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (e.Action == NotifyCollectionChangedAction.Remove)
      {
        foreach (BackboneDataFolder oldFolder in e.OldItems)
        {
          if (IsFolderAPlayer(oldFolder))
          {
            foreach (PlayerFolder p in Players)
            {
              if (p.Folder == oldFolder)
              {
                Players.Remove(p);
                p.Dispose();
                // Leaves the loop right after Remove. Continuing to enumerate a collection changed
                // during foreach would throw.
                break;
              }
            }
          }
        }
      }
      else if (e.Action == NotifyCollectionChangedAction.Add)
      {
        ProcessDynamicListApplications(e.NewItems);
        initialDynamicListProcessed = true;
      }
    }

    /// <summary>
    /// Runs once after login. It loads script tasks, makes sure the standard data server paths
    /// exist and queues the default views. It then starts the schedule monitor and builds Players
    /// from the all-players dynamic list. The handler is attached only after the folders already
    /// present are processed, so only later changes arrive through it.
    /// </summary>
    private void DataServer_Initialized()
    {
      DataServerScriptTasks.InitializeDataServerScriptTaskCollection(_remoteConnection);

      _remoteConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ApplicationConfiguration));
      _remoteConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.PlayerView));
      _remoteConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.AllApplications));
      _remoteConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.ScriptTasks));
      _remoteConnection.EnsureFullPath(DataPathUtils.DefaultDataServerPath(DataPathUtils.DestinationType.InputConfigPath));
      SetupDefaultViewsToBeLoaded();

      _transmissionScheduleMonitor = new TransmissionScheduleMonitor(_remoteConnection, Players);

      _allApplications = _remoteConnection.GetDynamicList(IdTypeConstant.AllPlayers);
      if (_allApplications.DataFolders.Count > 0)
      {
        ProcessDynamicListApplications(_allApplications.DataFolders);
        initialDynamicListProcessed = true;
      }
      INotifyCollectionChanged notifier = _allApplications.DataFolders;
      notifier.CollectionChanged += AllApplications_CollectionChanged;
    }

    /// <summary>
    /// Detaches itself before initializing, so DataServer_Initialized runs only once even if later
    /// state changes keep the LoggedIn flag set.
    /// </summary>
    private void DataServer_StateChanged(object sender, StateEventArgs e)
    {
      if (_remoteConnection.State.HasFlag(ConnectionState.LoggedIn))
      {
        _remoteConnection.StateChanged -= DataServer_StateChanged;
        DataServer_Initialized();
      }
    }

    /// <summary>
    /// Subscribes to Initialized before StartServer, so the event is not raised before a handler is
    /// attached. It relies on _dialogs already existing.
    /// </summary>
    private void InitializeBackbone()
    {
      LocalServer = new LocalBackboneServer();
      LocalServer.Initialized += LocalServer_Initialized;
      Assembly thisAssemly = Assembly.GetExecutingAssembly();
      
      LocalServer.StartServer(PlayersModuleApplicationGuid,
                              thisAssemly,
                              ApplicationName,
                              thisAssemly.GetName().Version);
      _dialogs.LocalServer = LocalServer;
    }
  
    /// <summary>
    /// Connects only to the first data server the local server lists. With none listed,
    /// _remoteConnection stays null. Setup is finished at once if already logged in, or deferred to
    /// DataServer_StateChanged.
    /// </summary>
    private void LocalServer_Initialized(object sender, EventArgs e)
    {
      if (LocalServer.DataServers.Count > 0)
      {
        LocalServer.IsDataServerConnectedChanged += _LocalServer_IsDataServerConnectedChanged;
        _remoteConnection = LocalServer.Connect(LocalServer.DataServers[0]);
        _dialogs.Connection = _remoteConnection;

        /* handle Remote_RemoveApplicationCompleted event, data property is a guid */
        _remoteConnection.RemoveApplicationCompleted += _RemoteDataServer_RemoveApplicationCompleted;
        SetupDefaultViewsDataContext();

        if (_remoteConnection.State.HasFlag(ConnectionState.LoggedIn))
        {
          DataServer_Initialized();
        }
        else
        {
          _remoteConnection.StateChanged += DataServer_StateChanged;
        }
        // Asks WPF to re-query CanExecute, so commands gated on the connection update without
        // waiting for user input.
        CommandManager.InvalidateRequerySuggested();
      }
    }

    private delegate void ProcessDynamicListApplicationsDelegate(List<PlayerFolder> players);

    /// <summary>
    /// Adds a PlayerFolder for each player folder not already in Players. Non-player folders and
    /// duplicates are skipped. After every 101 additions the thread sleeps 100 ms; for example, 250
    /// new players cause two pauses.
    /// </summary>
    private void ProcessDynamicListApplications(IList applicationFolders)
    {
      int count = 0;
      if (applicationFolders != null && applicationFolders.Count > 0)
      {
        foreach (BackboneDataFolder applicationFolder in applicationFolders)
        {
          if (IsFolderAPlayer(applicationFolder))
          {
            if (!Players.Any(p => p.Folder == applicationFolder))
            {
              PlayerFolder player = new PlayerFolder(applicationFolder, this._remoteConnection,
                                                             base.Properties.SyncCount, true, 10);
              Players.Add(player);
            
              count++;
              if (count > 100)
              {
                Thread.Sleep(100);
                count = 0;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Each player re-evaluates its own connection state, then the status bar is refreshed.
    /// </summary>
    private void _LocalServer_IsDataServerConnectedChanged(object sender, EventArgs e)
    {
      if ((Players != null) && (Players.Count > 0))
      {
        foreach (PlayerFolder p in Players)
        {
          if (p != null)
            p.NotifyConnectionState();
        }
      }
      if (ModuleMainForm != null)
      {
        ModuleMainForm.UpdateStatusBar();
      }
    }

    /// <summary>
    /// Finds the player whose folder pointer Guid matches the removed application, then removes and
    /// disposes it. The loop breaks right after Remove because the collection has changed. A null
    /// UserState is ignored.
    /// </summary>
    private void _RemoteDataServer_RemoveApplicationCompleted(object sender, OperationCompletedEventArgs e)
    {
      if (e.UserState == null)
      {
        return;
      }
      Guid guid = (Guid)e.UserState;
      foreach (PlayerFolder p in Players)
      {
        if (p.Folder.Pointer.Guid == guid)
        {
          Players.Remove(p);
          p.Dispose();
          break;
        }
      }
    }
    #endregion

    #region Opening

    /// <summary>
    /// Opens each path chosen in the open-views dialog, each by its own path type.
    /// </summary>
    private void LoadPlayerViews()
    {
    string[] paths;
    if (_dialogs.OpenViews(out paths))
    {
        foreach (var path in paths)
        {
          LoadPlayerViewFromUnknownPath(path);
        }
    }
    }

    /// <summary>
    /// Locators go to the data server. Anything else is treated as a file path.
    /// </summary>
    private bool LoadPlayerViewFromUnknownPath(string path)
    {
      if (LocatorTokenizer.IsLocator(path))
      {
        return LoadPlayerViewFromBackbone(path);
      }
      else
      {
        return LoadPlayerViewFromFileSystem(path);
      }
    }

    /// <summary>
    /// Accepts only existing files whose extension is exactly "Playerview". The match is
    /// case-sensitive after the dot is trimmed, so ".playerview" is rejected. A failed read or an
    /// invalid file shows a message and returns false. On success the view is recorded in the
    /// recent items.
    /// </summary>
    private bool LoadPlayerViewFromFileSystem(string path)
    {
      if (File.Exists(path))
      {
        string extension = Path.GetExtension(path);
        if (extension != null && extension.TrimStart(new char[] { '.' }) == "Playerview")
        {
          string viewName = Path.GetFileNameWithoutExtension(path);
          string viewData = string.Empty;
          try
          {
            viewData = File.ReadAllText(path);
          }
          catch (IOException)
          {
            System.Windows.Forms.MessageBox.Show(String.Format(PlayerViewResources.CouldNotOpenThePlayerViewFile0, path), PlayerViewResources.FileLoadError, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Hand);
            return false;
          }

          // A view that is already open is only selected. Loading happens only when it is not
          // found.
          if (ModuleMainForm.SelectPlayerView(path) || ModuleMainForm.LoadPlayerView(viewName, path, viewData))
          {
            // During startup, or when this is the startup item, StartupItemPath is cleared and the
            // placeholder startup tab is closed.
            if (Startup || (!string.IsNullOrEmpty(StartupItemPath) && string.Compare(path, StartupItemPath,true) == 0))
            {
              StartupItemPath = string.Empty;
              ModuleMainForm.CloseStartupTabWindow();
            }
            base.RecentItems.Add(viewName, path);
            return true;
          }
          return false;
        }
        System.Windows.Forms.MessageBox.Show(String.Format("{0} [{1}] {2}",
                                                           PlayerViewResources.YourSelection,
                                                           path,
                                                           PlayerViewResources.DoesNotContainValidPlayerViewInformation),
                                             PlayerViewResources.InvalidPlayerView,
                                             System.Windows.Forms.MessageBoxButtons.OK,
                                             System.Windows.Forms.MessageBoxIcon.Hand);
      }
      else
      {
        System.Windows.Forms.MessageBox.Show(String.Format(PlayerViewResources.CouldNotLocateThePlayerViewFile0,path),
                                             PlayerViewResources.FileLocationError,
                                             System.Windows.Forms.MessageBoxButtons.OK,
                                             System.Windows.Forms.MessageBoxIcon.Hand);
      }
      return false;
    }

    /// <summary>
    /// Resolution may still be pending, in which case LoadPlayerViewFromPointer returns false and
    /// loads later.
    /// </summary>
    private bool LoadPlayerViewFromBackbone(string path)
    {
      BackboneDataPointer dataPointer = _remoteConnection.ResolvePointer(path);

      return LoadPlayerViewFromPointer(dataPointer);
    }

    /// <summary>
    /// A valid pointer loads at once. A pending one subscribes PlayerView_PointerResolved and
    /// returns false. A valid pointer that is not a data item shows a not-found message.
    /// </summary>
    private bool LoadPlayerViewFromPointer(BackboneDataPointer pointer)
    {
      if (pointer != null)
      {
        if (pointer.IsValid)
        {
          BackboneDataItem dataItem = _remoteConnection[pointer] as BackboneDataItem;
          if (dataItem != null)
          {
            return LoadPlayerViewFromItem(dataItem);
          }
          
          System.Windows.Forms.MessageBox.Show(String.Format(PlayerViewResources.CouldNotLocateThePlayerViewFile0,pointer.Name),
                                             PlayerViewResources.FileLocationError,
                                             System.Windows.Forms.MessageBoxButtons.OK,
                                             System.Windows.Forms.MessageBoxIcon.Hand);
        }
        else
        {
          pointer.PointerResolved += PlayerView_PointerResolved;
        }
      }
      return false;
    }

    /// <summary>
    /// Requires the item's Extension metadata to be "Playerview". If the local value is not the
    /// latest, it subscribes to the file, returns false and loads again from
    /// openDataItem_IsValueLatestChanged. A view already open is selected rather than reloaded.
    /// </summary>
    private bool LoadPlayerViewFromItem(BackboneDataItem item)
    {
      if (item != null)
      {
        MetaDataField extension;
        if (item.SystemMetadata.TryGetValue("Extension".ToString(), out extension) && (extension.Value as string) == "Playerview")
        {
          if (!item.IsValueLatest)
          {
            item.IsValueLatestChanged += openDataItem_IsValueLatestChanged;
            item.SubscribeToFile();
            return false;
          }
          if (ModuleMainForm.SelectPlayerView(item.Pointer.FullPath) ||
              ModuleMainForm.LoadPlayerView(item.Name, item.Pointer.FullPath, item.Value as string))
          {
            // Clears the startup markers after a load during startup, after a default-view load,
            // or after loading the startup item itself.
            if (Startup || ModuleMainForm.DefaultViewStartup || (!string.IsNullOrEmpty(StartupItemPath) && string.Compare(item.Pointer.FullPath, StartupItemPath, true) == 0))
            {
              StartupItemPath = string.Empty;
              ModuleMainForm.DefaultViewStartup = false;
            }
            base.RecentItems.Add(item.Name, item.Pointer.FullPath);
            return true;
          }
        }
        else
        {
          System.Windows.Forms.MessageBox.Show(String.Format("{0} [{1}] {2}",
                                           PlayerViewResources.YourSelection,
                                           item,
                                           PlayerViewResources.DoesNotContainValidPlayerViewInformation),
                             PlayerViewResources.InvalidPlayerView,
                             System.Windows.Forms.MessageBoxButtons.OK,
                             System.Windows.Forms.MessageBoxIcon.Hand);
        }
      }
      return false;
    }

    /// <summary>
    /// Retries the load once the item's value is current, detaching first so it runs once. The file
    /// subscription is released afterwards.
    /// </summary>
    private void openDataItem_IsValueLatestChanged(object sender, EventArgs e)
    {
      var item = sender as BackboneDataItem;
      if ((item != null) && (item.IsValueLatest))
      {
        item.IsValueLatestChanged -= openDataItem_IsValueLatestChanged;
        LoadPlayerViewFromItem(item);
        item.UnsubscribeToFile();
      }
    }

    /// <summary>
    /// Retries the load only when resolution succeeded. A failed resolution is dropped silently.
    /// </summary>
    private void PlayerView_PointerResolved(object sender, PointerResolvedEventArgs e)
    {
      BackboneDataPointer pointer = sender as BackboneDataPointer;
      if (pointer != null)
      {
        pointer.PointerResolved -= PlayerView_PointerResolved;
        if (e.Successful)
        {
          LoadPlayerViewFromPointer(pointer);
        }
      }
    }

    /// <summary>
    /// Publishing needs new-item permission, append-publish rights and the Publish flag in the
    /// folder's AccessAttributes. A folder with no AccessAttributes metadata, or with one of
    /// another data type, is treated as AllAccess.
    /// </summary>
    private bool CheckFolderAccess(BackboneConnection backboneConnection, BackboneDataFolder selectedFolder)
    {
      if (BackboneDataPermissions.IsNewItemPermitted(selectedFolder) &&
          backboneConnection.CanAppendPublish(selectedFolder))
      {
        AccessAttributes attrs;
        MetaDataField folderAccess;
        if (selectedFolder.SystemMetadata.TryGetValue("AccessAttributes", out folderAccess) &&
            (folderAccess.DataType == BackboneDataType.AccessAttributesDataType))
        {
          attrs = (AccessAttributes) folderAccess.Value;
        }
        else
        {
          attrs = AccessAttributes.AllAccess;
        }
        if ((attrs & AccessAttributes.Publish) == AccessAttributes.Publish)
        {
          return true;
        }
      }
      return false;
    }

    #endregion

    #region Save Playerview

    private void ExecuteSave(object sender, ExecutedRoutedEventArgs e)
    {
      PlayersView view = ModuleMainForm.ActiveGridView;
      if (view != null)
        SavePlayerView(view);
    }

    /// <summary>
    /// Save As always prompts for a location, even for a view already stored on the server.
    /// </summary>
    private void ExecuteSaveAs(object sender, ExecutedRoutedEventArgs e)
    {
      PlayersView view = ModuleMainForm.ActiveGridView;
      if (view != null)
        SaveAsPlayerView(view);
    }

    /// <summary>
    /// Every '*' is removed from the dock window Description before it is used as the suggested
    /// path. On success the view is renamed to the text after the last '|', for example
    /// "||Views|Lobby" becomes "Lobby". A file path without '|' keeps its whole text, because
    /// LastIndexOf returns -1.
    /// </summary>
    public bool SaveAsPlayerView(PlayersView view)
    {
      string oldpath = view.ParentDockWindow.Description.Replace("*", "");
      string path;
      if (_dialogs.SaveView(oldpath, out path))
      {
        if (SavePlayerView(path, view.ToXmlString()))
        {
          view.Modified = false;
          view.DataServerItem = path;
          ModuleMainForm.IdentifyDockWindow(ModuleMainForm.ActiveDockWindow, path.Substring(path.LastIndexOf("|", StringComparison.Ordinal) + 1), path);
          base.RecentItems.Add(path.Substring(path.LastIndexOf("|", StringComparison.Ordinal) + 1), path);
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Saves in place only when connected and the Description is a non-empty path that does not
    /// start with '*'. In every other case, including a failed save, it falls back to Save As.
    /// </summary>
    public bool SavePlayerView(PlayersView view)
    {
      string path = view.ParentDockWindow.Description;
      if (LocalServer.IsDataServerConnected && (!string.IsNullOrEmpty(path)) && (!path.StartsWith("*")))
      {
        if (SavePlayerView(path, view.ToXmlString()))
        {
          view.Modified = false;
          view.DataServerItem = path;
          return true;
        }
      }
      return SaveAsPlayerView(view);
    }

    /// <summary>
    /// A locator either updates an existing item or creates one in its parent folder. Both cases
    /// require a writable folder other than the root. A locator whose parent folder does not
    /// resolve returns false without a message. Any other path is written to disk, and access or IO
    /// errors show the access-denied message.
    /// </summary>
    private bool SavePlayerView(string filename, string data)
    {
      if (LocatorTokenizer.IsLocator(filename))
      {
        if ((_remoteConnection != null) && (LocalServer.IsDataServerConnected))
        {
          BackboneDataPointer pointer = _remoteConnection.ResolvePointer(filename);

          if ((pointer != null) && (pointer.IsValid))
          {
            var item = _remoteConnection[pointer] as BackboneDataItem;
            // The root, a missing parent or a parent without publish rights is refused before
            // anything is changed.
            if ((item == null) || (item.Parent == null) || (item.Parent == _remoteConnection.Root) ||
                !CheckFolderAccess(_remoteConnection, item.Parent))
            {
              ShowAccessDeniedMessage(PlayerViewResources.UnableToSaveFileChanges);
              return false;
            }
            MetaDataField extension;
            if (item.SystemMetadata.TryGetValue("Extension", out extension))
            {
              extension.Value = "Playerview";
            }
            else
            {
              item.SystemMetadata.Add("Extension", new MetaDataField("Extension", "Playerview"));
            }
            item.DataType = BackboneDataType.PlayerViewDataType;
            item.Value = data;
            return true;
          }
          else
          {
            LocatorTokenCollection tokens = LocatorTokenizer.Parse(filename);
            // The last token names the new item. The connection resolves the path up to that token
            // to find the folder it goes in.
            int leafToken = tokens.Count - 1;
            BackboneDataPointer folderPointer = _remoteConnection.ResolveTokens(tokens, leafToken);
            if ((folderPointer != null) && (folderPointer.IsValid))
            {
              BackboneDataFolder folder = _remoteConnection.GetFolder(folderPointer);
              if ((folder == null) || (folder == _remoteConnection.Root) ||
                  !CheckFolderAccess(_remoteConnection, folder))
              {
                ShowAccessDeniedMessage(PlayerViewResources.UnableToSaveFileChanges);
                return false;
              }
              BackboneDataItem item = new BackboneDataItem(tokens[leafToken].Name, data, BackboneDataType.PlayerViewDataType);
              item.SystemMetadata.Add("Extension", new MetaDataField("Extension", "Playerview"));
              // The item is appended and then the folder is published.
              _remoteConnection.AppendPublishItem(folder, item);
              _remoteConnection.PublishFolder(folder);
              return true;
            }
          }
        }
        else
        {
          System.Windows.Forms.MessageBox.Show(String.Format("{0}{1}{2}",PlayerViewResources.UnableToSaveToTheDataServer, Environment.NewLine,PlayerViewResources.MoxieStudioIsNotConnectedToTheDataServer),
                             PlayerViewResources.UnableToSave,
                             System.Windows.Forms.MessageBoxButtons.OK,
                             System.Windows.Forms.MessageBoxIcon.Warning);
        }
      }
      else
      {
        try
        {
          File.WriteAllText(filename, data);
          return true;
        }
        catch (UnauthorizedAccessException)
        {
          ShowAccessDeniedMessage(PlayerViewResources.UnableToSaveFileChanges);
        }
        catch (IOException)
        {
          ShowAccessDeniedMessage(PlayerViewResources.UnableToSaveFileChanges);
        }
      }
      return false;
    }

    private void ShowAccessDeniedMessage(string text)
    {
      System.Windows.Forms.MessageBox.Show(text,
                                           PlayerViewResources.AccessDenied,
                                           System.Windows.Forms.MessageBoxButtons.OK,
                                           System.Windows.Forms.MessageBoxIcon.Warning);
    }

    #endregion

    #region Assign Schedule, Playlist, MediaFile

    /// <summary>
    /// Players with a transmission schedule path do not get the assignment directly. It is stored
    /// as pending in their config, and a notice is shown after the loop. Other players get
    /// CurrentAssignment set. An empty path does nothing.
    /// </summary>
    private void AssignContentToSelectedPlayers(string path)
    {

      if (!String.IsNullOrEmpty(path))
      {
		  bool scheduledTransmission = false;
        foreach (PlayerFolder player in ModuleMainForm.SelectedPlayers)
        {
			if (player.Config != null && !string.IsNullOrEmpty(player.Config.TransmissionSchedulePath))
			{
				scheduledTransmission = true;
				player.Config.TransmissionAssignedPath = path;
				player.Config.UseScheduledTransmission = true;
				player.SignalClientConfigWasModified();
				continue;
			}
			
          // When the player already has this path and its progress reports missing items, the
          // assignment is cleared first. The next line then sets a new value rather than repeating
          // the current one.
          if (player.CurrentAssignment.Equals(path) && player.CurrentProgress.Contains(PlayerResources.TransferWasSuccessfulMissingItems))
          {
            player.CurrentAssignment = string.Empty;
          }
          player.CurrentAssignment = path;
        }
		
		if (scheduledTransmission)
		{
			string message = PlayerViewResources.PendingAssignmentPlayers;
			// With exactly one selected player the notice names that player. Otherwise a generic
			// plural notice is used.
			if (ModuleMainForm.SelectedPlayers.Count == 1)
			{
				message = String.Format(PlayerViewResources.PendingAssignmentPlayer, ModuleMainForm.SelectedPlayers[0].Name);
			}
			System.Windows.Forms.MessageBox.Show(message,
			PlayerViewResources.TransmissionSchedule,
			System.Windows.Forms.MessageBoxButtons.OK,
			System.Windows.Forms.MessageBoxIcon.Information);
		}
      }
    }


    /// <summary>
    /// Writes the spot schedule path into each selected player's config and signals the change.
    /// Players without a config are skipped, and an empty path does nothing.
    /// </summary>
    private void AssignSpotScheduleToSelectedPlayers(string path)
    {

      if (!String.IsNullOrEmpty(path))
      {
        foreach (PlayerFolder player in ModuleMainForm.SelectedPlayers)
        {
			if (player.Config != null)
			{
				player.Config.SpotSchedule = path;
				player.SignalClientConfigWasModified();
			}
         
        }
		
		
      }
    }

    /// <summary>
    /// Assignment needs the data server and its file cache connected, plus at least one selected
    /// player. Otherwise CanExecute stays false.
    /// </summary>
    private void CanExecuteAssignContent(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest && LocalServer.IsDataServerConnected && (LocalServer.IsDataServerFileCacheConnected != null && LocalServer.IsDataServerFileCacheConnected.Value))
      {
        e.CanExecute = ModuleMainForm != null && ModuleMainForm.SelectedPlayers.Count > 0;
      }
    }

    /// <summary>
    /// Assigns the chosen item only if it resolves at once to a layout. Any other result shows an
    /// invalid-format warning naming the path.
    /// </summary>
    private void ExecuteAssignLayout(object sender, ExecutedRoutedEventArgs e)
    {
      string path;
      if (_dialogs.SelectLayout(out path))
      {

        BackboneDataPointer bdp = _remoteConnection.ResolvePointer(path);
        if ((bdp != null) && (bdp.IsValid))
        {
          BackboneDataItem layout = _remoteConnection[bdp] as BackboneDataItem;
          if ((layout != null) && (layout.DataType == BackboneDataType.LayoutDataType))
          {
            AssignContentToSelectedPlayers(path);
            return;
          }
        }
        System.Windows.Forms.MessageBox.Show(String.Format("{0} [{1}] {2}",
                                                                                       PlayerViewResources.TheFile,
                                                                                       path,PlayerViewResources.IsNotAValidScheduleFile),
                                                                         PlayerViewResources.InvalidFileFormat,
                                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                                         System.Windows.Forms.MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Any resolved data item whose type is stored as a file qualifies as a media file.
    /// </summary>
    private void ExecuteAssignMediaFile(object sender, ExecutedRoutedEventArgs e)
    {
      string path;
      if (_dialogs.SelectMediaFiles(out path))
      {

        BackboneDataPointer bdp = _remoteConnection.ResolvePointer(path);
        if ((bdp != null) && (bdp.IsValid))
        {
          BackboneDataItem moxiecontent = _remoteConnection[bdp] as BackboneDataItem;
          if ((moxiecontent != null) && (moxiecontent.DataType.StorageType == StorageType.File))
          {
            AssignContentToSelectedPlayers(path);
            return;
          }
        }
        System.Windows.Forms.MessageBox.Show(String.Format("{0} [{1}] {2}",
                                                                                      PlayerViewResources.TheFile,
                                                                                      path, PlayerViewResources.IsNotAValidScheduleFile),
                                                                        PlayerViewResources.InvalidFileFormat,
                                                                        System.Windows.Forms.MessageBoxButtons.OK,
                                                                        System.Windows.Forms.MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Assigns a folder only when it resolves and yields a folder. No message is shown otherwise.
    /// </summary>
    private void ExecuteAssignMediaFolder(object sender, ExecutedRoutedEventArgs e)
    {
      string path;
      if (_dialogs.SelectMediaFolder(out path))
      {
        BackboneDataPointer bdp = _remoteConnection.ResolvePointer(path);
        if ((bdp != null) && (bdp.IsValid))
        {
          BackboneDataFolder folder = _remoteConnection.GetFolder(bdp);
          if (folder != null)
          {
            AssignContentToSelectedPlayers(path);
          }
        }
      }
    }

    private void ExecuteAssignPlaylist(object sender, ExecutedRoutedEventArgs e)
    {
      string path;
      if (_dialogs.SelectPlaylist(out path))
      {
        BackboneDataPointer bdp = _remoteConnection.ResolvePointer(path);
        if ((bdp != null) && (bdp.IsValid))
        {
          BackboneDataItem playlist = _remoteConnection[bdp] as BackboneDataItem;
          if ((playlist != null) && (playlist.DataType == BackboneDataType.PlaylistDataType))
          {
            AssignContentToSelectedPlayers(path);
            return;
          }
        }
        System.Windows.Forms.MessageBox.Show(String.Format("{0} [{1}] {2}",
                                                                                       PlayerViewResources.TheFile,
                                                                                       path,
                                                                                       PlayerViewResources.IsNotAValidScheduleFile),
                                                                         PlayerViewResources.InvalidFileFormat,
                                                                         System.Windows.Forms.MessageBoxButtons.OK,
                                                                         System.Windows.Forms.MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// The item must carry Extension metadata equal to "sched", compared case-insensitively.
    /// Anything else gets the invalid-format warning.
    /// </summary>
    private void ExecuteAssignSchedule(object sender, ExecutedRoutedEventArgs e)
    {
      string path;
      if (_dialogs.SelectSchedule(out path, false))
      {
        BackboneDataPointer bdp = _remoteConnection.ResolvePointer(path);
        if ((bdp != null) && (bdp.IsValid))
        {
          BackboneDataItem channelplan = _remoteConnection[bdp] as BackboneDataItem;
          if (channelplan != null)
          {
            MetaDataField extension;
            if (channelplan.SystemMetadata.TryGetValue("Extension", out extension))
            {
              var ext = extension.Value as string;
              if (string.Compare(ext, "sched", true) == 0)
              {
                AssignContentToSelectedPlayers(path);
                return;
              }
            }
          }
        }
        System.Windows.Forms.MessageBox.Show(String.Format("{0} [{1}] {2}",
                                                                                      PlayerViewResources.TheFile,
                                                                                      path, PlayerViewResources.IsNotAValidScheduleFile),
                                                                        PlayerViewResources.InvalidFileFormat,
                                                                        System.Windows.Forms.MessageBoxButtons.OK,
                                                                        System.Windows.Forms.MessageBoxIcon.Warning);
      }
    }

    /// <summary>
    /// Opens the same properties dialog as ExecuteProperties, with the flag that shows the spot
    /// assignment. It shares the _dialogIsActive guard with that command.
    /// </summary>
    private void ExecuteSpotAssignment(object sender, ExecutedRoutedEventArgs e)
    {
      if (_dialogIsActive)
        return;

      _dialogIsActive = true;
      try
      {
        _dialogs.ShowPlayerPropertiesDialog(ModuleMainForm.AllPlayers, ModuleMainForm.SelectedPlayers, true);
        ModuleMainForm.ActiveGridView.RefreshFilterView();
      }
      finally
      {
        _dialogIsActive = false;
      }

    }

    /// <summary>
    /// After a Yes/No confirmation, where Yes is the default button, clears the spot schedule on
    /// every selected player that has a config and signals the change.
    /// </summary>
    private void ExecuteClearSpotAssignment(object sender, ExecutedRoutedEventArgs e)
    {
      if (ModuleMainForm == null)
        return;
      string title = PlayerViewResources.RemoveSpotContent;
      string message = String.Empty;
      bool canClear = true;
      message = String.Format(PlayerViewResources.RemoveSpotWarning, System.Environment.NewLine + System.Environment.NewLine, PlayerViewResources.Continue);
      var result = System.Windows.Forms.MessageBox.Show(message, title, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Information, System.Windows.Forms.MessageBoxDefaultButton.Button1);
      canClear = (result == System.Windows.Forms.DialogResult.Yes);
            
      if (canClear)
      {
        foreach (PlayerFolder player in ModuleMainForm.SelectedPlayers)
        {
          if (player.Config != null)
          {
            player.Config.SpotSchedule = string.Empty;
            player.SignalClientConfigWasModified();
          }

        }
      }
    }

    /// <summary>
    /// Enabled when any selected player in the active view has a non-empty spot schedule.
    /// </summary>
    private void CanExecuteClearSpot(object sender, CanExecuteRoutedEventArgs e)
    {
      if (!ModuleMainForm.ShutDownRequest && LocalServer.IsDataServerConnected && ModuleMainForm.ActiveGridView != null)
      {
        e.CanExecute = ModuleMainForm.ActiveGridView.SelectedPlayers.Any(p => p.Config != null && !string.IsNullOrEmpty(p.Config.SpotSchedule));
        e.Handled = true;
      }
    }

    #endregion
  }
}
