/*
 * Connects a map designer to a host module framework and routes all its commands to a
 * DesignerManager. Init sets the module's icons and name, attaches handlers to the host's
 * lifecycle events and UI-culture changes, and applies localized text. Each Activated builds a
 * fresh MainForm and DesignerManager, binds commands to the form and passes the form, ribbon and
 * status bar to the host through e.Properties. Deactivated shuts the manager down and drops those
 * references, so the manager exists only between those two events. Command handlers forward to the
 * manager or its CurrentDesigner, and most CanExecute handlers first check IsDesignerValid or
 * IsDesignerReady and whether the designer is in TestMode.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

//Daltemex
using Daltemex.Module;
using Daltemex.Moxie.ImageResources;
using Daltemex.Presentation;
using Daltemex.Data;
using Daltemex.Common;

//Windows

using DevComponents.WpfRibbon;
using Daltemex.MapBuilder;
using System.Xml.Serialization;
using DevComponents.WpfDock;
using Infralution.Localization.Wpf;

namespace Daltemex.MapBuilder
{
	/// <summary>
	/// Depends on the Properties object from AddInBase for registration. Designer state lives only
	/// between Activated and Deactivated.
	/// </summary>
	public class MapBuilderModule : AddInBase
	{
		// ReSharper disable once InconsistentNaming
		public static readonly Guid MapBuilderModuleApplicationGuid = new Guid("58FAE26A-AA63-49f0-ADBC-1CD2EA130AED");
		public const string ApplicationName= "Map Builder";

		public const string ApplicationMajorVersion = "6";
		internal static string ApplicationTypeMetadataName = "ApplicationType";
		public static readonly int DefaultDataServerIndex = 0;

		#region Modulevars
		/// <summary>
		/// Set only in Activated and cleared in Deactivated. Unloading treats null as "no designer
		/// session is open" and skips its checks.
		/// </summary>
		private MainForm _MainForm = null;
		private FrameworkElement _OptionsContent = null;
		private FrameworkElement _RibbonContent = null;
		private StatusBar _StatusBar = null;

		private DesignerManager _DesignerManager = null;

		/// <summary>
		/// Kept in a field so the same binding can be passed to DoViewCrossMapAreaLinks after it is
		/// registered.
		/// </summary>
		private CommandBinding _PropCmdBinding;
		private ShutdownDialog _shutDownDialog = null;

		#endregion

		#region Properties
		/// <summary>
		/// Returns null before the first activation and after deactivation. OnExecutedZoom tests it
		/// for that reason.
		/// </summary>
		public FrameworkElement MainContent
		{
			get { return _MainForm; }
		}

		public FrameworkElement OptionsContent
		{
			get { return _OptionsContent; }
		}

		public FrameworkElement RibbonContent
		{
			get
			{
				if (_RibbonContent == null)
				{
					// Passes the current _DesignerManager, so the first read must happen after
					// Activated has created the manager.
					var ribbonUserControl = new RibbonUserControl(_DesignerManager);
					// Only the inner ribbon element is cached. The wrapping user control is not
					// stored.
					_RibbonContent = ribbonUserControl._Ribbon;
				}
				return _RibbonContent;
			}
		}

		/// <summary>
		/// Built on first read and never cleared, so one status bar serves every activation and is
		/// rebound to each new manager.
		/// </summary>
		public StatusBar StatusBarContent
		{
			get
			{
				if (_StatusBar == null)
				{
					_StatusBar = new StatusBar();
				}
				return _StatusBar;
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// base.Init runs first. If Properties is still null afterwards, no handlers are attached
		/// and no localized text is applied.
		/// </summary>
		public override void Init()
		{
			base.Init();

			if (Properties == null)
			{
				return;
			}

			Properties.SmallIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/MapBuilder_Small");
			Properties.LargeIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/MapBuilder_Large");
			Properties.Name = ApplicationName;
			Properties.ShowZoom = true;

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


			// Subscribes to a static event, so culture changes reach this module for as long as it
			// is subscribed.
			CultureManager.UICultureChanged += CultureManager_UICultureChanged;

			// Applies the current culture's strings now, so the name and description are set
			// before any culture change occurs.
			DoLocaltization();
		}


		private void Loaded(object sender, ModuleEventArgs e)
		{
		}

		private void Unloaded(object sender, ModuleEventArgs e)
		{
		}
		/// <summary>
		/// Setting e.Cancel asks the host to keep the module when any designer refuses to close.
		/// The upload check below runs even after a cancel.
		/// </summary>
		private void Unloading(object sender, ModuleEventArgs e)
		{
			if (_MainForm == null)
			{
				return;
			}

			// save all open maps;
			if (_DesignerManager.TryCloseAllDesigners() == false)
			{
				e.Cancel = true;
			}

			// While uploads are pending, a modal dialog opens owned by the host window. Its
			// Closing handler refuses to close until CurrentUploads is empty, so ShowDialog blocks
			// until then.
			if (_DesignerManager.CurrentUploads != null && _DesignerManager.CurrentUploads.Count > 0)
			{
				ShutDownDialogWindow = new ShutdownDialog();
				ShutDownDialogWindow.Closing += ShutdownDialogWindow_Closing;
				ShutDownDialogWindow.Owner = Host.ApplicationMainForm;
				ShutDownDialogWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
				ShutDownDialogWindow.ShowDialog();
			}
		}

		private void ShutdownDialogWindow_Closing(object sender, CancelEventArgs e)
		{
			// Reevaluated on every close attempt. Example: with 2 uploads pending the close is
			// cancelled; at 0 uploads it goes through.
			e.Cancel = _DesignerManager.CurrentUploads != null && _DesignerManager.CurrentUploads.Count > 0;
		}

		public ShutdownDialog ShutDownDialogWindow
		{
			get
			{
				return _shutDownDialog;
			}
			set
			{
				_shutDownDialog = value;
			}
		}

		private void Activated(object sender, ModuleEventArgs e)
		{
			// A new form is built on every activation, so the command bindings below are attached
			// to a fresh element each time.
			_MainForm = new MainForm();
			_MainForm.PreviewKeyDown += _MainForm_PreviewKeyDown;

			// TabItems is pointed at the new form's tab control before the DesignerManager is
			// created.
			TabItems.SetTabControl(_MainForm.MoxieTabControl);

			_DesignerManager = new DesignerManager(this);

			InitializeCommands(_MainForm);

			e.Properties.MainContent = MainContent;
			// Removing the focus visual style suppresses WPF's dashed focus rectangle around the
			// main content.
			MainContent.FocusVisualStyle = null;

			e.Properties.OptionsContent = OptionsContent;
			// The ribbon is cached after the first read and cleared in Deactivated, so on a
			// later activation it is rebuilt with the newly created DesignerManager.
			e.Properties.RibbonContent = RibbonContent;

			e.Properties.StatusBarContent = StatusBarContent;
			// Rebinds the long-lived status bar to the manager created for this activation.
			StatusBarContent.DataContext = _DesignerManager;
		}

		/// <summary>
		/// PreviewKeyDown tunnels from the form downward, so Escape returns the designer to
		/// SelectMode before child controls see the key.
		/// </summary>
		private void _MainForm_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
			{
				if (_DesignerManager != null)
				{
					_DesignerManager.SetDesignerState(DesignerState.SelectMode);
				}
			}
		}

		/// <summary>
		/// Shutdown runs before the references are cleared so the old manager can release its work;
		/// the ribbon is dropped so it is rebuilt with the next manager, and the status bar is kept.
		/// </summary>
		private void Deactivated(object sender, ModuleEventArgs e)
		{
			if (_DesignerManager != null)
			{
				_DesignerManager.Shutdown();
			}

			_MainForm = null;
			_OptionsContent = null;
			_DesignerManager = null;
			_RibbonContent = null;
		}

		private void LostFocus(object sender, ModuleEventArgs e)
		{
		}

		private void GotFocus(object sender, ModuleEventArgs e)
		{
			// Each time the module gains focus, it also registers itself with
			// PreviewDialogManager.
			HostExtras.SetFocus();

			PreviewDialogManager.SetModule(this);
		}

		private void ShowOptions(object sender, ModuleEventArgs e)
		{
		}

		private void ApplyOptions(object sender, ModuleEventArgs e)
		{
		}

		private void CancelOptions(object sender, ModuleEventArgs e)
		{
		}

		#endregion

		#region Localization

		private void CultureManager_UICultureChanged(object sender, EventArgs e)
		{
			DoLocaltization();

			// Passes Properties.Name, which Init set to the fixed ApplicationName, not the
			// localized name.
			HostExtras.LanguageChanged(Properties.Name);
		}

		void DoLocaltization()
		{
			// Updates only the localized name and description. Properties.Name stays unchanged.
			Properties.ModuleNameLocalized = MapBuilder.Properties.Resources.MapBuilderName;
			Properties.Description = MapBuilder.Properties.Resources.MapBuilderModuleDescription;
		}

		#endregion

		#region Command Binding
		/// <summary>
		/// Each binding pairs a routed command with its execute and can-execute handlers. Because
		/// the bindings sit on the given element, they apply only to commands routed through that
		/// element.
		/// </summary>
		void InitializeCommands(UIElement element)
		{
			CommandBindingCollection commandBindingCollection = element.CommandBindings;
			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.Delete,
				OnExecutedDelete,
				OnCanExecuteDelete));

         KeyGesture kgDelete = new KeyGesture(Key.Delete);
         // The gesture is added to the shared static command, not to this element's bindings.
         MapBuilderCommands.Delete.InputGestures.Add(kgDelete);

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.SetDesignerState,
				OnExecutedSetDrawingTool,
				OnCanExecuteSetDesignerState));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.NewMapArea,
				OnExecuteNewMapArea,
				OnCanExecuteAlways));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.ViewMapArea,
				OnExecutedSelectMapArea,
				OnCanExecuteAlways));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.DeleteMapArea,
				OnExecutedDeleteMapArea,
				OnCanExecuteDeleteMapArea));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.ToggleNameVisibilityForDestinationPoints,
				OnExecuteTogleNameVisibility,
				OnCanExecutePointsConnection));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.ToggleDataVisisbility,
				OnExecuteToggleDataVisisbility,
				OnCanExecuteAlways));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.UpdateMapPointType,
				OnExecutedUpdateMapPoint,
				OnCanExecuteUpdateMapPointType));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.StartPreview,
				OnExecuteStartPreview,
				OnCanExecuteAlways));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.StopPreview,
				OnExecuteStopPreview,
				OnCanExecuteHidePath));

			commandBindingCollection.Add(new CommandBinding(
				 MapBuilderCommands.ViewCrossMapAreaLinks,
				 OnExecutedViewCrossMapAreaLinks,
				 OnCanExecuteViewCrossMapAreaPaths));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.Group,
				OnExecutedGroup,
				OnCanExecuteGroup));


			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.Ungroup,
				OnExecutedUngroup,
				OnCanExecuteUngroup));

			// This is for default behavior.. just uses theCant execute, will retain after Ungroup is retired.
			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.Grouping,
				null,
				OnCanExecuteGrouping));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.SendBackward,
				OnExecutedSendBackward,
				OnCanExecuteAlways));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.SendToBack,
				OnExecutedSendBack,
				OnCanExecuteAlways));


			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.BringForward,
				OnExecutedBringForward,
				OnCanExecuteAlways));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.BringToFront,
				OnExecutedBringToFront,
				OnCanExecuteAlways));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.AlignLeft,
				OnExecutedAlignCommand,
				OnCanExecuteAlign));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.AlignHorzCenter,
				OnExecutedAlignCommand,
				OnCanExecuteAlign));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.AlignRight,
				OnExecutedAlignCommand,
				OnCanExecuteAlign));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.AlignTop,
				OnExecutedAlignCommand,
				OnCanExecuteAlign));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.AlignVertCenter,
				OnExecutedAlignCommand,
				OnCanExecuteAlign));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.AlignBottom,
				OnExecutedAlignCommand,
				OnCanExecuteAlign));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.AlignToLine,
				OnExecutedAlignCommand,
				OnCanExecuteAlign));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.UpdateLockStatus,
				OnExecutedUpdateLockStatus,
				OnCanExecuteUpdateLockStatus));

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.Connect3Points,
				OnExecutedConnect3Points,
				OnCanExecuteConnect3Points));


			// New uses OnCanExecuteQAT, which is always true, so it stays enabled even with no
			// designer open. Commands using OnCanExecuteAlways need a valid designer.
			commandBindingCollection.Add(new CommandBinding(
				ApplicationCommands.New,
				OnExecutedNew,
				OnCanExecuteQAT));

			// Open is enabled only while the manager's local server reports a data-server
			// connection.
			commandBindingCollection.Add(new CommandBinding(
				ApplicationCommands.Open,
				OnExecutedOpen,
				OnCanExecuteOpen));

			commandBindingCollection.Add(new CommandBinding(
				ApplicationCommands.Save,
				OnExecutedSave,
				OnCanExecuteSave));

			commandBindingCollection.Add(new CommandBinding(
				ApplicationCommands.SaveAs,
				OnExecutedSaveAs,
				OnCanExecuteSave));

			commandBindingCollection.Add(new CommandBinding(
				ApplicationCommands.Close,
				OnExecutedClose,
				OnCanExecuteClose));

			// Alt+Enter triggers the Properties command.
			KeyGesture kgPropertiesAlt = new KeyGesture(Key.Return, ModifierKeys.Alt);

			MapBuilderCommands.Properties.InputGestures.Add(kgPropertiesAlt);

			_PropCmdBinding = new CommandBinding(
				MapBuilderCommands.Properties,
				OnExecuteProperties,
				OnCanExecuteProperties);

			commandBindingCollection.Add(_PropCmdBinding);

			commandBindingCollection.Add(new CommandBinding(
				MapBuilderCommands.MapAreaProperties,
				OnExecutedMapAreaProperties,
				OnCanExecuteAlways));

			commandBindingCollection.Add(new CommandBinding(
				NavigationCommands.Zoom,
				OnExecutedZoom,
				OnCanExecuteAlways));
		}

		void OnExecutedNew(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.CreateNewMapDesigner();
		}

		void OnExecutedOpen(object sender, ExecutedRoutedEventArgs e)
		{
			// A non-string parameter becomes null before it is passed to OpenMapDesigner.
			string filename = e.Parameter as string;
			_DesignerManager.OpenMapDesigner(filename);
		}

		private bool WeAreConnectedToDataServer()
		{
			// Short-circuits left to right, so each later member is read only when the earlier
			// ones are non-null.
			return (_DesignerManager != null && _DesignerManager.LocalServer != null && _DesignerManager.LocalServer.IsDataServerConnected);
		}

		void OnExecutedSave(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.SaveActiveMapDesigner();
		}

		void OnCanExecuteSave(object sender, CanExecuteRoutedEventArgs e)
		{
			// Save and SaveAs share this check. Both are enabled whenever a designer is current.
			e.CanExecute = (_DesignerManager.CurrentDesigner != null);
		}

		void OnCanExecuteOpen(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = WeAreConnectedToDataServer();
		}

		void OnCanExecuteQAT(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = true;
		}

		void OnExecutedSaveAs(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.SaveAsActiveMapDesigner();
		}

		void OnExecutedClose(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.CloseActiveMapDesigner();
		}

		void OnCanExecuteClose(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _DesignerManager.CanCloseActiveMapDesigner();
		}

		void OnExecutedUndo(object sender, ExecutedRoutedEventArgs e)
		{
			// Undo runs only when a current designer exists, it has an UndoManager, and that
			// manager reports CanUndo.
			if (_DesignerManager.CurrentDesigner != null && _DesignerManager.CurrentDesigner.UndoManager != null &&
				_DesignerManager.CurrentDesigner.UndoManager.CanUndo)
			{
				_DesignerManager.CurrentDesigner.UndoManager.Undo();
			}
		}

		void OnCanExecuteUndo(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
		}

		void OnExecutedRedo(object sender, ExecutedRoutedEventArgs e)
		{
			// Same guard as undo, using CanRedo.
			if (_DesignerManager.CurrentDesigner != null && _DesignerManager.CurrentDesigner.UndoManager != null &&
				_DesignerManager.CurrentDesigner.UndoManager.CanRedo)
			{
				_DesignerManager.CurrentDesigner.UndoManager.Redo();
			}
		}

		void OnCanExecuteRedo(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = false;
		}

		/// <summary>
		/// Ready means a valid designer with at least one map area. Any designer state is accepted.
		/// </summary>
		void OnCanExecuteSetDesignerState(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = true;
		}


		private void OnCanExecuteConnect3Points(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			// The designer decides from the command parameter whether three points can be
			// connected.
			e.CanExecute = _DesignerManager.CurrentDesigner.CanConnect3Points(e.Parameter);
		}

		void OnExecutedConnect3Points(object sender, ExecutedRoutedEventArgs e)
		{
			if (_DesignerManager.CurrentDesigner != null)
			{
				_DesignerManager.CurrentDesigner.Connect3Points();
			}
		}

		void OnExecutedUpdateLockStatus(object sender, ExecutedRoutedEventArgs e)
		{
			Boolean lockStatus = false;

			// Boolean.TryParse accepts "True" or "False" in any letter case. Example: "true"
			// locks, "False" unlocks, and "yes" or a non-string does nothing.
			if (Boolean.TryParse(e.Parameter as string, out lockStatus))
			{
				if (_DesignerManager.CurrentDesigner != null)
				{
					_DesignerManager.CurrentDesigner.SetLockStatus(lockStatus);
				}
			}
		}

		/// <summary>
		/// Works as a toggle. When the button's tool already matches the designer state, the button
		/// is unchecked and the designer goes back to SelectMode; otherwise the button is checked
		/// and the designer switches to the new tool.
		/// </summary>
		void OnExecutedSetDrawingTool(object sender, ExecutedRoutedEventArgs e)
		{
			DesignerState designerState = DesignerState.SelectMode;
			IButtonCommandParameter param = e.Parameter as IButtonCommandParameter;
			RoutedCommand routedCommand = e.Command as RoutedCommand;

			try
			{
				// A null param or a Tag that is not a boxed DesignerState throws. The catch
				// swallows it and leaves designerState as SelectMode.
				designerState = (DesignerState)param.Tag;
			}
			catch (Exception)
			{
			}

			// Example: the designer is in state A and a button tagged A is clicked, so this branch
			// runs and SelectMode is set. A button tagged B falls through and sets B.
			if (_DesignerManager.CurrentDesigner.State == designerState)
			{
				if (param != null)
				{
					param.IsChecked = false;
					param.ValueChanged = true;
				}
				// turn off drawing
				_DesignerManager.SetDesignerState(DesignerState.SelectMode);
				return;
			}

			if (param != null)
			{
				param.IsChecked = true;
				param.ValueChanged = true;
			}
			_DesignerManager.SetDesignerState(designerState);
		}

		void OnExecutedZoom(object sender, ExecutedRoutedEventArgs e)
		{

			if (_DesignerManager.CurrentDesigner != null)
			{
				if (MainContent != null)
				{
					// Zoom is ignored while the main content is hidden.
					if (!MainContent.IsVisible)
					{
						return;
					}
				}

				double dZoom = 1;
				// Only a boxed double is used. Example: 1.5 zooms to 1.5, while an int 2 or a
				// string "2" fails the test and zooms to 1.
				if (e.Parameter is double)
				{
					dZoom = (double) e.Parameter;
				}

				_DesignerManager.CurrentDesigner.DoZoom(dZoom);

			}

		}

		void OnCanExecuteDelete(object sender, CanExecuteRoutedEventArgs e)
		{
			// Delete is enabled according to the manager's own selection check.
			e.CanExecute = _DesignerManager.CanExecuteDelete();
		}

		void OnExecutedDelete(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.DoDeleteSelectedObjects(); 
		}


		private void OnExecuteProperties(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.DoProperties(e.Parameter);
		}

		void OnExecuteNewMapArea(object sender, ExecutedRoutedEventArgs e)
		{
			// Insert new map area, make it current, call update data
			_DesignerManager.DoNewMapArea();

			// Enable/Disable the proper dropdown items
			CommandManager.InvalidateRequerySuggested();
		}


		private void OnCanExecuteDeleteMapArea(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = IsDesignerReady();
		}

		void OnExecutedDeleteMapArea(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.DoDeleteCurrentArea();
		}


		/// <summary>
		/// A null parameter gives -1. An int is used as is, and anything else is parsed from
		/// ToString. Example: "3" gives 3, and "abc" falls back to -1.
		/// </summary>
		private void OnExecutedSelectMapArea(object sender, ExecutedRoutedEventArgs e)
		{
			int parameter = -1;

			if (e.Parameter is int)
			{
				parameter = (int) e.Parameter;
			}

			if (e.Parameter != null)
			{
				if (!(e.Parameter is int))
				{
					if (!int.TryParse(e.Parameter.ToString(), out parameter))
					{
						parameter = -1;
					}
				}
			}

			_DesignerManager.DoSelectMapArea(parameter);
		}

		private void OnCanExecuteViewCrossMapAreaPaths(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			// Cross-area links need at least two map areas. With one area the command is disabled.
			e.CanExecute = (_DesignerManager.CurrentDesigner.MapAreaList.Count > 1);
		}


		private void OnExecutedViewCrossMapAreaLinks(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.DoViewCrossMapAreaLinks(_PropCmdBinding);
		}

		void OnExecutedGroup(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.DoGroup();
		}


		void OnCanExecuteGroup(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = _DesignerManager.CanGroup();
		}

		/// <summary>
		/// Enabled when either Group or Ungroup would be enabled. When Group succeeds, the Ungroup
		/// check is skipped, so the button's IsChecked is left unchanged.
		/// </summary>
		void OnCanExecuteGrouping(object sender, CanExecuteRoutedEventArgs e)
		{
			OnCanExecuteGroup(sender, e);

			if (e.CanExecute)
			{
				return;
			}

			OnCanExecuteUngroup(sender, e);
		}

		// DEPRECATED: Will remin to focus z-order commands
		void OnCanExecuteUngroup(object sender, CanExecuteRoutedEventArgs e)
		{
			// Checks only for a current designer, not for readiness, so it can be enabled with no
			// map areas.
			if (_DesignerManager == null || _DesignerManager.CurrentDesigner == null)
			{
				e.CanExecute = false;
				return;
			}
			
			e.CanExecute = (_DesignerManager.IsSelectionAGroup());

			IButtonCommandParameter param = e.Parameter as IButtonCommandParameter;
			if (param != null)
			{
				// Mirrors the result into the toggle button, so it appears checked exactly when
				// the selection is a group.
				param.IsChecked = e.CanExecute;
			}
		}

		void OnExecutedSendBackward(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.CurrentDesigner.DoSendBackward();
		}

		void OnExecutedSendBack(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.CurrentDesigner.DoSendBack();
		}

		void OnExecutedBringForward(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.CurrentDesigner.DoBringForward();
		}

		void OnExecutedBringToFront(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.CurrentDesigner.DoBringToFront();
		}

		void OnExecutedAlignCommand(object sender, ExecutedRoutedEventArgs e)
		{
			// All seven align commands share this handler. The command object itself tells
			// DoAlignCommand which alignment to apply.
			RoutedCommand routedCommand = e.Command as RoutedCommand;

			_DesignerManager.DoAlignCommand(routedCommand);
		}

		// DEPRECATED: Will remin to focus z-order commands
		void OnExecutedUngroup(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.DoUngroup();
		}

		void OnExecutedMapAreaProperties(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.DoMapAreaProperties();
		}


		void OnExecuteStartPreview(object sender, ExecutedRoutedEventArgs e)
		{
			// The state switches to TestMode before the preview starts. OnExecuteStopPreview
			// reverses this: SelectMode first, then DoStopPreview.
			_DesignerManager.SetDesignerState(DesignerState.TestMode);
			_DesignerManager.CurrentDesigner.DoStartPreview();
		}

		
		/// <summary>
		/// Backs StopPreview, which is enabled only while the current designer is in TestMode.
		/// </summary>
		private void OnCanExecuteHidePath(object sender, CanExecuteRoutedEventArgs e)
		{
			if (_DesignerManager.CurrentDesigner != null && _DesignerManager.CurrentDesigner.State == DesignerState.TestMode)
			{
				e.CanExecute = true;
			}
			else
			{
				e.CanExecute = false;
			}
		}

		void OnExecuteStopPreview(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.SetDesignerState(DesignerState.SelectMode);
			_DesignerManager.CurrentDesigner.DoStopPreview();
		}

		private void OnExecutedUpdateMapPoint(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.SetMapPointTypeForCurrentPointSelection(e.Parameter);
		}

		private void OnExecuteToggleDataVisisbility(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.ToggleDataWindowVisibility();
		}

		private void OnExecuteTogleNameVisibility(object sender, ExecutedRoutedEventArgs e)
		{
			_DesignerManager.CurrentDesigner.ToggleNameVisisbilityForDestinationPoints(e.Parameter);
		}

		private void OnExecuteCut(object sender, ExecutedRoutedEventArgs e)
		{
		}

		private void OnCanExecuteCut(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = false;
		}

		private void OnCanExecuteSelectMapArea(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = IsDesignerReady();
		}

		void OnCanExecuteProperties(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}
			DesignerState state = _DesignerManager.CurrentDesigner.State; 

			// Outside TestMode, the result is marked handled and routing stops here, so no outer
			// binding reevaluates Properties.
			if (state != DesignerState.TestMode )
			{
				e.CanExecute = _DesignerManager.CanDoProperties();
				e.Handled = true;
				e.ContinueRouting = false;
			}
			else
			{
				e.CanExecute = false;
			}
		}

		void OnCanExecuteAlign(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			// Alignment, lock status and point-type changes all follow the same order: readiness
			// first, then no TestMode, then the designer's own check.
			if (_DesignerManager.CurrentDesigner.State == DesignerState.TestMode)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = _DesignerManager.CurrentDesigner.CanAlignPointSelection();
		}

		void OnCanExecuteUpdateLockStatus(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			if (_DesignerManager.CurrentDesigner.State == DesignerState.TestMode)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = _DesignerManager.CurrentDesigner.CanLockPoint(e.Parameter);
		}

		void OnCanExecuteUpdateMapPointType(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			if (_DesignerManager.CurrentDesigner.State == DesignerState.TestMode)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = _DesignerManager.CurrentDesigner.CanConvertToPoint(e.Parameter);
		}

		private void OnCanExecutePointsConnection(object sender, CanExecuteRoutedEventArgs e)
		{
			if (IsDesignerReady() == false)
			{
				e.CanExecute = false;
				return;
			}

			e.CanExecute = true;
		}


		/// <summary>
		/// Despite its name, this returns false when the designer is not valid. It does not require
		/// any map area, unlike IsDesignerReady.
		/// </summary>
		void OnCanExecuteAlways(object sender, CanExecuteRoutedEventArgs e)
		{
			var ribonButton = e.Parameter as IButtonCommandParameter;

			if (IsDesignerValid() == false)
			{
				e.CanExecute = false;
				return;
			}

			UpdateState(ribonButton, e);
			e.CanExecute = true;
		}


		void UpdateState(IButtonCommandParameter ribonButton, CanExecuteRoutedEventArgs e)
		{
			// place holder

			var str = string.Empty;
		}

		private bool IsDesignerValid()
		{
			// Valid requires a manager, its local server, a current designer and a non-null
			// MapAreaList. Any count of areas is accepted, including zero.
			bool isValid = _DesignerManager != null
										   && _DesignerManager.LocalServer != null
										   && _DesignerManager != null
										   && _DesignerManager.CurrentDesigner != null
										   && (_DesignerManager.CurrentDesigner.MapAreaList != null)
					;
			return isValid;
		}
		private bool IsDesignerReady()
		{

			// Ready adds at least one map area. Example: a designer with an empty area list is
			// valid but not ready, so NewMapArea is enabled while DeleteMapArea is disabled.
			bool isReady = (IsDesignerValid()
										   && _DesignerManager.CurrentDesigner.MapAreaList.Count > 0)
					;
			return isReady;
		}

		private bool CurrentDesignerHasObjectsSelected()
		{
			// Selection is checked only after readiness, so HasObjectsSelected is never read on a
			// designer without areas.
			return IsDesignerValid() && (IsDesignerReady() && _DesignerManager.CurrentDesigner.HasObjectsSelected);
		}

		#endregion

	}
}
