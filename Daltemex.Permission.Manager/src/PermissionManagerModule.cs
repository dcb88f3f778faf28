/*
 * Connects the permission manager to the host as an add-in. Init puts icons and the name on the
 * host-supplied Properties object, subscribes to its lifecycle events and to UI culture changes,
 * and localizes the name and description. The main form, status bar and ribbon are built lazily by
 * their getters, handed to the host on Activated, and dropped on Deactivated so the next
 * activation builds new ones. Building the main form also binds the module's routed commands to
 * it. Every can-execute handler includes IsCurrentPermissionManagerValid, and every execute
 * handler forwards to the form's CurrentPermissionManager.
 */
using Infralution.Localization.Wpf;
using Daltemex.Module;
using Daltemex.Permission.Manager.Properties;
using Daltemex.Presentation;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Daltemex.Permission.Manager {

  public class PermissionManagerModule : AddInBase {
    public static readonly Guid PermissionManagerModuleGuid = new Guid("ADF9E89E-D802-4b6e-ADE1-4931D432DB15");
    /// <summary>
    /// Invariant name: Init writes it to Properties.Name, and DoLocaltization passes that to
    /// HostExtras.LanguageChanged, while the translated text goes to ModuleNameLocalized.
    /// </summary>
    public static readonly string ModuleName = "Permission Manager";
    /// <summary>
    /// Filled from resources by DoLocaltization, so Description stays null if Init returned early
    /// because Properties was null.
    /// </summary>
    private string ModuleDescription;
    /// <summary>
    /// These three UI parts are created on first access by their getters, and Deactivated resets
    /// all three to null.
    /// </summary>
    private MainForm _MainContent;
    private StatusBar _StatusBar;
    private FrameworkElement _Ribbon;

    private BitmapImage _LargeIcon;
    private BitmapImage _SmallIcon;
    public string Name {
      get {
        return ModuleName;
      }
    }

    public string Description {
      get {
        return ModuleDescription;
      }
    }

    public string Version {
      get {
        // Reports the version of the assembly containing this module.
        return (Assembly.GetExecutingAssembly().GetName().Version.ToString());
      }
    }

    /// <summary>
    /// The form is created on first read and its command bindings are attached once per form; after
    /// Deactivated clears the field, the next read builds and binds a new form.
    /// </summary>
    public FrameworkElement MainContent {
      get {
        if (_MainContent == null) {
          _MainContent = new MainForm(this);
          InitializeModuleCommands(_MainContent);
        }

        return _MainContent;
      }
    }
    public FrameworkElement OptionsContent {
      // There is no options page, so Activated hands the host a null OptionsContent.
      get { return null; }
    }

    public FrameworkElement RibbonContent {
      get {
        // The Ribbon user control is created only so Helper.GetUserControlContent can extract its
        // content; the extracted element is what gets cached.
        if (_Ribbon == null)
          _Ribbon = Daltemex.Module.Helper.GetUserControlContent(new Ribbon());

        return _Ribbon;
      }
    }

    public FrameworkElement StatusBarContent {
      get {
        if (_StatusBar == null)
          _StatusBar = new StatusBar();

        return _StatusBar;
      }
    }

    public BitmapImage LargeIcon {
      get { return _LargeIcon; }
    }

    public BitmapImage SmallIcon {
      get { return _SmallIcon; }
    }

    public override void Init() {
      base.Init();

      // Properties is read only after base.Init; when it is null, Init returns without icons,
      // event handlers or localization.
      if (Properties == null) return;

      // Icons are stored in fields first because the host-facing SmallIcon and LargeIcon getters
      // return these fields.
      _SmallIcon = PermissionManagerImages.SmallIcon;
      _LargeIcon = PermissionManagerImages.LargeIcon;

      Properties.SmallIcon = SmallIcon;
      Properties.LargeIcon = LargeIcon;
      Properties.Name = ModuleName;

      // Of these handlers only Activated, Deactivated and GotFocus do work; the rest have empty
      // bodies.
      Properties.Activated += new EventHandler<ModuleEventArgs>(Activated);
      Properties.Deactivated += new EventHandler<ModuleEventArgs>(Deactivated);
      Properties.Unloaded += new EventHandler<ModuleEventArgs>(Unloaded);
      Properties.Unloading += new EventHandler<ModuleEventArgs>(Unloading);
      Properties.ShowOptions += new EventHandler<ModuleEventArgs>(ShowOptions);
      Properties.ApplyOptions += new EventHandler<ModuleEventArgs>(ApplyOptions);
      Properties.CancelOptions += new EventHandler<ModuleEventArgs>(CancelOptions);
      Properties.GotFocus += new EventHandler<ModuleEventArgs>(GotFocus);
      Properties.LostFocus += new EventHandler<ModuleEventArgs>(LostFocus);

      // Subscribes to the static culture event, then localizes once directly so the current
      // culture applies without waiting for a change.
      Infralution.Localization.Wpf.CultureManager.UICultureChanged += new EventHandler(CultureManager_UICultureChanged);
      DoLocaltization();
    }

    void CultureManager_UICultureChanged(object sender, EventArgs e) {
      DoLocaltization();
    }

    /// <summary>
    /// Resources are looked up in the current UI culture each time, so this runs both at Init and
    /// on every culture change; the form is only re-localized if it currently exists.
    /// </summary>
    private void DoLocaltization() {
      Properties.ModuleNameLocalized = Resources.ModuleName;
      ModuleDescription = Resources.ModuleDescription;
      Properties.Description = ModuleDescription;

      if (_MainContent != null) {
        _MainContent.DoLocalization();
      }

      HostExtras.LanguageChanged(Properties.Name);
    }

    private void LostFocus(object sender, ModuleEventArgs e) {
    }

    private void GotFocus(object sender, ModuleEventArgs e) {
      // Registers this module with PreviewDialogManager each time the host reports focus.
      PreviewDialogManager.SetModule(this);
    }

    private void CancelOptions(object sender, ModuleEventArgs e) {
    }

    private void ApplyOptions(object sender, ModuleEventArgs e) {
    }

    private void ShowOptions(object sender, ModuleEventArgs e) {
    }


    private void Unloading(object sender, ModuleEventArgs e) {
    }

    private void Unloaded(object sender, ModuleEventArgs e) {
    }

    /// <summary>
    /// Shuts the form down and clears every cached UI part, so the next Activated goes through the
    /// lazy getters and rebuilds them, including the form's command bindings.
    /// </summary>
    private void Deactivated(object sender, ModuleEventArgs e) {
      _MainContent.ShutDown();

      _MainContent = null;
      _StatusBar = null;
      _Ribbon = null;
    }

    private void Activated(object sender, ModuleEventArgs e) {
      // Reading MainContent here creates the form if needed, which is why _MainContent is non-null
      // when Focusable is set below.
      e.Properties.MainContent = MainContent;
      e.Properties.OptionsContent = OptionsContent;
      e.Properties.StatusBarContent = StatusBarContent;
      e.Properties.RibbonContent = RibbonContent;
      _MainContent.Focusable = true;
    }

    #region Command Management

    /// <summary>
    /// Bindings are added to the form's own CommandBindings, so they respond only when a routed
    /// command reaches the form or one of its descendants; key gestures are added to the command
    /// objects rather than to the bindings.
    /// </summary>
    private void InitializeModuleCommands(UIElement element) {
      CommandBindingCollection panelCommands = element.CommandBindings;

      panelCommands.Add(new CommandBinding(
          ModuleCommands.Properties,
          OnExecuteProperties,
          OnCanExecuteProperties));

      KeyGesture Properties_KeyGesture = new KeyGesture(Key.Return, ModifierKeys.Alt);
      ModuleCommands.Properties.InputGestures.Add(Properties_KeyGesture);

      // Add Permission
      panelCommands.Add(new CommandBinding(
         ModuleCommands.AddPermission,
         OnExecuteAddPermission,
         OnCanExecuteAddPermission));

      KeyGesture AddPermission_KeyGesture = new KeyGesture(Key.N, ModifierKeys.Control);
      ModuleCommands.AddPermission.InputGestures.Add(AddPermission_KeyGesture);

      // Remove Permission
      var pCommand = new CommandBinding(
         ApplicationCommands.Delete,
         OnExecuteDeletePermission,
         OnCanExecuteDeletePermission);

      // The same handlers are also attached to the tunneling preview events, so this binding
      // answers Delete on the way down, before descendants of the form see the command.
      pCommand.PreviewExecuted += OnExecuteDeletePermission;
      pCommand.PreviewCanExecute += OnCanExecuteDeletePermission;

      panelCommands.Add(pCommand);

      // Permission View Changes
      panelCommands.Add(new CommandBinding(
         ModuleCommands.ViewPermissionsByContent,
         OnExecutedChangeView, 
         OnCanExecuteChangeView));

      panelCommands.Add(new CommandBinding(
        ModuleCommands.ViewPermissionsByGroup,
        OnExecutedChangeView, 
        OnCanExecuteChangeView));


      panelCommands.Add(new CommandBinding(
       ModuleCommands.ViewDefaultPlayerPermGroups,
       OnExecutedViewDefaultPlayerPermGroups,
       OnCanExecuteViewDefaultPlayerPermGroups));

      // Copy information to clipboard
      panelCommands.Add(new CommandBinding(
        ModuleCommands.Copy,
        ExecuteCopy,
        OnCanExecuteCopy));
    }

    private void OnExecuteProperties(object sender, ExecutedRoutedEventArgs e) {
      // The command parameter is passed on only if it is a string; any other parameter arrives as
      // null.
      _MainContent.CurrentPermissionManager.DoProperties(e.Parameter as string);
    }
    private void OnCanExecuteProperties(object sender, CanExecuteRoutedEventArgs e) {
      // Properties needs a valid manager, at least one selected grid row and Update rights.
      e.CanExecute = IsCurrentPermissionManagerValid() &&
        _MainContent.CurrentPermissionManager.IsGridSelectionActive &&
        _MainContent.CurrentPermissionManager.CanUserChangePermissions(PermissionChangeType.Update);
    }

    private void OnExecuteDeletePermission(object sender, ExecutedRoutedEventArgs e) {
      _MainContent.CurrentPermissionManager.DoRemovePermissions(e.Parameter as string);
    }

    private void OnCanExecuteDeletePermission(object sender, CanExecuteRoutedEventArgs e) {
      // Delete also needs a selection and Delete rights, and is refused while the data server
      // admin group is selected.
      e.CanExecute = IsCurrentPermissionManagerValid() && 
        _MainContent.CurrentPermissionManager.IsGridSelectionActive &&
        _MainContent.CurrentPermissionManager.CanUserChangePermissions(PermissionChangeType.Delete) &&
        !_MainContent.CurrentPermissionManager.IsDataServerAdminGroupSelected;
    }

    private void OnExecuteAddPermission(object sender, ExecutedRoutedEventArgs e) {
      _MainContent.CurrentPermissionManager.DoAddPermissions(e.Parameter as string);
    }

    private void OnCanExecuteAddPermission(object sender, CanExecuteRoutedEventArgs e) {
      // Add needs no grid selection, only a valid manager and Add rights.
      e.CanExecute = IsCurrentPermissionManagerValid() &&
        _MainContent.CurrentPermissionManager.CanUserChangePermissions(PermissionChangeType.Add);
    }

    void OnExecutedChangeView(object sender, ExecutedRoutedEventArgs e) {
      RoutedCommand command = e.Command as RoutedCommand;

      // Defaults to ByContent, so a command whose name matches neither string falls back to the
      // content view; names compare case-insensitively, so "viewpermissionsbygroup" still gives
      // ByGroup.
      PermissionView view = PermissionView.ByContent;

      if (string.Compare(command.Name, "ViewPermissionsByContent", true) == 0) {
        view = PermissionView.ByContent;
      }

      if (string.Compare(command.Name, "ViewPermissionsByGroup", true) == 0) {
        view = PermissionView.ByGroup;
      }

      _MainContent.CurrentPermissionManager.DoChangeView(view);
    }

    void OnCanExecuteChangeView(object sender, CanExecuteRoutedEventArgs e) {
      RoutedCommand command = e.Command as RoutedCommand;

      // Same name mapping as OnExecutedChangeView; here the chosen view only decides the ribbon
      // button's check state.
      PermissionView view = PermissionView.ByContent;

      if (string.Compare(command.Name, "ViewPermissionsByContent", true) == 0) {
        view = PermissionView.ByContent;
      }

      if (string.Compare(command.Name, "ViewPermissionsByGroup", true) == 0) {
        view = PermissionView.ByGroup;
      }

      // Since the check/tick state of the "Edit View" on the Ribbon
      // needs to be initialized from the program we do here:
      DevComponents.WpfRibbon.IButtonCommandParameter ribbonButton = e.Parameter as DevComponents.WpfRibbon.IButtonCommandParameter;

      Boolean isEnabled = IsCurrentPermissionManagerValid();

      // The check state is updated only for ribbon buttons and only while the manager is valid;
      // otherwise the button keeps its previous check state.
      if (ribbonButton != null) {
        if (isEnabled) {
          Boolean isPermissionView = _MainContent.CurrentPermissionManager.GetViewForPermissionTab(view);
          ribbonButton.IsChecked = isPermissionView;
          ribbonButton.ValueChanged = true;
        }
      }
      e.CanExecute = isEnabled;
    }

    void OnExecutedViewDefaultPlayerPermGroups(object sender, ExecutedRoutedEventArgs e) {
      _MainContent.CurrentPermissionManager.DoDefaultPlayerPermissionView();
    }

    void OnCanExecuteViewDefaultPlayerPermGroups(object sender, CanExecuteRoutedEventArgs e) {
      e.CanExecute = IsCurrentPermissionManagerValid();
    }

    bool IsCurrentPermissionManagerValid() {
      // Both locals fold a null manager or null connection into false, so the combined test below
      // needs no further null checks on those two.
      var localSqlIsConnected = (_MainContent.CurrentPermissionManager != null && _MainContent.CurrentPermissionManager.Connection != null)
          ? (_MainContent.CurrentPermissionManager.Connection.LocalServer.IsDataServerSqlConnected == true
          ? true : false) : false;

      var localCacheIsConnected = (_MainContent.CurrentPermissionManager != null && _MainContent.CurrentPermissionManager.Connection != null)
          ? (_MainContent.CurrentPermissionManager.Connection.LocalServer.IsDataServerFileCacheConnected == true
             ? true : false) : false;

      // Valid means a manager with a connection whose local server reports data server, file cache
      // and SQL as connected; readiness for transactions is checked only after that.
      if (_MainContent.CurrentPermissionManager == null ||
          _MainContent.CurrentPermissionManager.Connection == null ||
          !_MainContent.CurrentPermissionManager.Connection.LocalServer.IsDataServerConnected ||
          !localCacheIsConnected ||
          !localSqlIsConnected) {
        return false;
      }

      if (!_MainContent.CurrentPermissionManager.IsReadyForTransactions) {
        return false;
      }

      return true;
    }

    void OnCanExecuteCopy(object sender, CanExecuteRoutedEventArgs e) {
      // Copy also requires the manager's CheckItemSelection to report a selection.
      e.CanExecute = _MainContent.CurrentPermissionManager != null && IsCurrentPermissionManagerValid() &
                       _MainContent.CurrentPermissionManager.CheckItemSelection();
    }

    void ExecuteCopy(object sender, ExecutedRoutedEventArgs e) {
      _MainContent.CurrentPermissionManager.CopySelectedItemsToClipboard();

    }

    #endregion

    /// <summary>
    /// Reads LocalServer from the manager itself, not the Connection.LocalServer used by
    /// IsCurrentPermissionManagerValid.
    /// </summary>
    private bool LocalServerConnected() {
      return (_MainContent.CurrentPermissionManager.LocalServer != null && _MainContent.CurrentPermissionManager.LocalServer.IsDataServerConnected);
    }
  }
}
