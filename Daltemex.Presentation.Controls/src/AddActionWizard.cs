/*
 * Runs a multi-page wizard in which the user picks an action type and then fills in that action's
 * settings, or reopens an existing action directly at its settings page. Reset chooses the first
 * page. The type page's Next calls GetPageForActionType, which replaces Action with a new instance
 * when its class does not match and returns a cached properties page built on first use. Controls
 * on those pages bind to paths under this wizard's Action property, so the setter's
 * PropertyChanged notification retargets them whenever the action object changes. Typed paths are
 * resolved through CurrentConnection, and "..." buttons open selectors through Dialogs; both
 * routes set the page's CanContinue, often through a requery queued on the dispatcher. The
 * resource dictionary and the last chosen script location are static and shared by all instances.
 */
using System;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows;
using System.Windows.Threading;

using Daltemex.Controls;
using Daltemex.Controls.Converters;
using Daltemex.Data;
using Daltemex.Presentation.Actions;
using Daltemex.Presentation;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Controls.Actions;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Controls.Converters;
using Daltemex.Controls.Dialogs;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
	/// An action wizard that allows the user to select one of a number of action types and
	/// automatically go through enetering the action parameters.  Complex, high level wizard 
	/// for gneerating presenation events.
    /// </summary>
    public sealed partial class AddActionWizard : Wizard, INotifyPropertyChanged
    {
        #region Constructor

        /// <summary>
        /// The connection is stored before anything else so that path resolution in the
        /// text-changed handlers always has it; those handlers do nothing while it is null.
        /// </summary>
        public AddActionWizard( BackboneConnection currentConnection )
        {
            // With a null connection, the copy and lookup path handlers still force Continue off,
            // while the numeric, string and update-data path handlers change nothing at all.
            CurrentConnection = currentConnection;

            // The shared resource dictionary is loaded once in the static constructor and may be
            // null if the cast fails, in which case path text boxes get no custom context menu.
            if( _wizardResources != null )
            {
                // Each instance reads the same ContextMenu object from the shared dictionary and
                // assigns it to the path text boxes it builds in code. If the key is absent, the
                // indexer yields null and those boxes keep the default text box menu.
                _customContextMenuForTextBox = _wizardResources[ "customTextBoxMenu" ] as ContextMenu;
            }
        }

        /// <summary>
        /// Runs once per process, so the resource dictionary and the last script selection are
        /// shared by every wizard instance.
        /// </summary>
        static AddActionWizard() 
        {
            // Starting from null makes the first script browse of the process open at the default
            // scripts folder. TryGetBackboneScriptItemPointer fills this field in after each
            // successful choice.
            _lastScriptSelection = null;

            // The relative pack URI must match the assembly and file name; if either changes,
            // every style and context menu lookup from this dictionary fails.
            _wizardResources = Application.LoadComponent( new System.Uri("/Daltemex.Presentation.Controls;Component/WizardPages.xaml", System.UriKind.Relative)) as ResourceDictionary;
        }

        #endregion

        #region Wizard overrides

        /// <summary>
        /// Chooses the first page: when reopened to edit an existing action, it jumps straight to
        /// that action's properties page; otherwise it starts at the action type list.
        /// </summary>
        protected override void Reset()
        {
            base.Reset();

            // Editing mode needs both the page flag and an existing action; with no action it
            // falls through to type selection.
            if( _currentPage == ActionWizardPages.EditEventProperties && Action != null )
            {
                // For an action whose class GetActionTypeFromAction does not list, the fallback is
                // UpdateData. The next call then replaces the action with a new empty
                // UpdateDataValueAction, so the original object is no longer the wizard's Action.
                ActionType type = GetActionTypeFromAction( Action );
                // Because the type comes from the action itself, the class check in
                // GetPageForActionType passes and the existing object is kept. The page is still
                // built if needed and, for most types, a deferred Continue requery is queued.
                WizardPage page = GetPageForActionType( type );

                // A null page means the action type had no matching case, so the wizard drops back
                // to type selection and clears the editing flag.
                if( page != null )
                {
                    // Because FirstPage is the properties page here rather than the type page, the
                    // Previous handler has to create the type page itself, which ReturnToFirstPage
                    // does.
                    FirstPage = page;
                    // Returning here skips the type selection page entirely, so the user cannot go
                    // back to change the type except through the Previous handler.
                    return;
                }
                else
                {
                    // Clearing the flag also makes later resets start at type selection, unless
                    // the caller sets CurrentPage to EditEventProperties again.
                    _currentPage = ActionWizardPages.SelectEvent;
                }
            }

            // The type selection page is created lazily and reused, so the list box selection
            // survives repeated resets.
            if( _actionTypeSelectionWizardPage == null )
            {
                _actionTypeSelectionWizardPage = CreateActionTypePage();
            }

            // Reached both for a fresh wizard and for the editing case whose action type produced
            // no page.
            FirstPage = _actionTypeSelectionWizardPage;
        }
		
		#endregion

        #region INotifyPropertyChanged members

        /// <summary>
        /// Explicit accessors forward to a private event so that OnPropertyChanged can raise it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged 
        { 
            // Handlers are stored in _PropertyChanged, the delegate that OnPropertyChanged
            // invokes.
            add     { _PropertyChanged += value; }
            remove  { _PropertyChanged -= value; }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The action being built or edited; every property page binds to paths under Action, so
        /// replacing it refreshes all bound controls.
        /// </summary>
        public Action Action
        {
            get { return ( _action ); }

            set
            {
                // No equality check is made, so assigning the same object again still raises
                // PropertyChanged and resets the list selection.
                _action = value;
                // Must fire before the list box update so bindings on "Action.*" see the new
                // object.
                OnPropertyChanged( "Action" );

                // Make sure the action type list reflects the selected action
				if ( _actionTypesListBox != null )
                {
					// Keeps the type list in step when GetPageForActionType swaps in a fresh
					// action of another type.
					_actionTypesListBox.SelectedItem = GetActionTypeFromAction( value );
				}
            }
        }

        /// <summary>
        /// Used to resolve typed paths and to wrap resolved pointers in ValueReference objects. The
        /// script selector calls ResolvePointer on it directly, so it must be set before that
        /// button is used.
        /// </summary>
        public BackboneConnection CurrentConnection { get; set; }
		
        /// <summary>
        /// Set by the caller before Reset; EditEventProperties makes Reset open the properties page
        /// of the current action.
        /// </summary>
        public ActionWizardPages CurrentPage
        {
            get { return ( _currentPage ); }
            set { _currentPage = value; }
        }

        /// <summary>
        /// Must be set before any item-select button is clicked; the selection helpers call it
        /// without a null check.
        /// </summary>
        public IDialogManager Dialogs { get; set; }

        [Obsolete]
        public PresentationEvent Event { get; set; }

        /// <summary>
        /// Root of the zone tree handed to the zone property chooser. While it is null, the
        /// select-zone command cannot execute.
        /// </summary>
        public BaseZone RootZone
        {
            get { return ( _rootZone ); }

            set
            {
                _rootZone = value;
                // Raised so that bindings on RootZone refresh. The zone command handlers here read
                // the value through the getter rather than through a binding.
                OnPropertyChanged( "RootZone" );
            }
        }

        /// <summary>
        /// Copied into each page's Title when that page is created, so changing it after pages
        /// exist does not retitle them. It also raises no change notification.
        /// </summary>
        public string Title
        {
            get { return ( _wizardTitle ); }
            set { _wizardTitle = value; }
        }

        /// <summary>
        /// Built on first use; index 0 filters to script files and index 1 to all files, in the
        /// filter format expected by the file selection dialog.
        /// </summary>
        private string[] ScriptFilters
        {
            get
            {
                // Built once per instance and reused, since the same array is passed to every
                // script file dialog this wizard opens.
                if( _ScriptFilters == null )
                {
                    _ScriptFilters = new string[ 2 ];
                    _ScriptFilters[ 0 ] = "Script Files" + " |*.script";
                    // The all-files label is localized when the array is first built. Because the
                    // array is cached, a later change of language is not picked up by this
                    // instance.
                    _ScriptFilters[ 1 ] = Localized.GetCommonString( Daltemex.Controls.Localized.MoxieCommon.AllFiles ) + @" (*.*)|*.*";
                }
                return ( _ScriptFilters );
            }
        }
        private string[] _ScriptFilters;

        #endregion

        #region Page creation

        /// <summary>
        /// Maps an action instance to its type by runtime class; null or an unknown class falls
        /// back to UpdateData.
        /// </summary>
        private ActionType GetActionTypeFromAction( Action action )
        {
            // UpdateData is the default so the list always has a selection, even when no action is
            // set yet.
            ActionType result = ActionType.UpdateData;

            // The checks run in order and the first matching class wins. Order only matters if one
            // of these classes derives from another.
            if( action is UpdateDataValueAction )
            {
                result = ActionType.UpdateData;
            }
            else if( action is ZonePropertyUpdateValueAction )
            {
                result = ActionType.UpdateZoneProperty;
            }
            else if( action is CopyDataValueAction )
            {
                result = ActionType.CopyData;
            }
            else if( action is StringManipulationAction )
            {
                result = ActionType.StringManipulation;
            }
            else if( action is NumericalManipulationAction )
            {
                result = ActionType.NumericManipulation;
            }
            else if( action is DelayAction )
            {
                result = ActionType.Delay;
            }
            else if( action is LookupDataValueAction )
            {
                result = ActionType.LookupRange;
            }
            else if( action is InvokeScriptAction )
            {
                result = ActionType.InvokeScriptAction;
            }

            // Returns UpdateData for a null action, which is why the type list shows a selection
            // before any action exists.
            return ( result );
        }

        /// <summary>
        /// Makes sure Action is an instance of the chosen type, creating a new empty one if not,
        /// then returns that type's properties page, building it only on first use.
        /// </summary>
        private WizardPage GetPageForActionType( ActionType actionType )
        {
            WizardPage result = null;
            // An ActionType with no case returns null; callers treat that as "stay on the current
            // page".
            switch( actionType )
            {
                case ActionType.StringManipulation:
                    // An existing action of the same type is kept, so switching back and forth
                    // between pages does not lose entered settings, but switching type discards
                    // the old action.
                    if( ( Action is StringManipulationAction ) == false )
                    {
                        // The Action setter raises PropertyChanged and moves the type list
                        // selection, so bindings on pages built earlier now point at the new,
                        // empty action.
                        Action = new StringManipulationAction();
                    }

                    if( _stringManipulationWizardPage == null )
                    {
                        // Built once and cached in a field, so returning to this type later shows
                        // the same controls with their bindings retargeted to the current Action.
                        _stringManipulationWizardPage = CreatePropertiesPage( CreateStringManipulationContent() );
                    }

                    // requery after Command has been carried out
                    Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryStringManipulationCanContinue ) );

                    // The requery is only queued, so the page is returned with its previous
                    // CanContinue. That value is corrected once the dispatcher reaches DataBind
                    // priority, after bindings have caught up with a newly assigned action.
                    result = _stringManipulationWizardPage;
                    break;

                case ActionType.CopyData:
                    if( ( Action is CopyDataValueAction ) == false )
                    {
                        // Same keep-or-replace rule: an existing copy action keeps its source and
                        // destination references.
                        Action = new CopyDataValueAction();
                    }

                    if( _copyDataValueWizardPage == null )
                    {
                        // While the content is built, its handlers see the bound initial text, but
                        // this field is still null at that moment. They can store references on
                        // the action but cannot set CanContinue, which the queued requery then
                        // settles.
                        _copyDataValueWizardPage = CreatePropertiesPage( CreateCopyDataValueContent() );
                    }

                    // requery after Command has been carried out
                    Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryCopyDataValueCanContinue ) );

                    // Continue becomes true only when both source and destination are set, which
                    // is what RequeryCopyDataValueCanContinue checks.
                    result = _copyDataValueWizardPage;
                    break;

                case ActionType.NumericManipulation:
                    if( ( Action is NumericalManipulationAction ) == false )
                    {
                        // An existing numerical action keeps its data reference, operation and
                        // parameter.
                        Action = new NumericalManipulationAction();
                    }

                    if( _numericalManipulationWizardPage == null )
                    {
                        // As with the copy page, the initial bound path text is handled while this
                        // field is still null, so only the deferred requery sets Continue for a
                        // freshly built page.
                        _numericalManipulationWizardPage = CreatePropertiesPage( CreateNumericalManipulationContent() );
                    }

                    // requery after Command has been carried out
                    Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryNumericalManipulationCanContinue ) );
                    
                    result = _numericalManipulationWizardPage;
                    break;

                case ActionType.Delay:
                    if( ( Action is DelayAction ) == false )
                    {
                        Action = new DelayAction();
                    }

                    if( _delayWizardPage == null )
                    {
                        _delayWizardPage = CreatePropertiesPage( CreateDelayContent() );
                    }

                    // A delay has no required reference, so its page can always finish.
                    _delayWizardPage.CanContinue = true;
                    // Continue does not depend on the duration text here.
                    // ValidTimeSpanValidationRule only marks the text box; it does not touch
                    // CanContinue.
                    result = _delayWizardPage;
                    break;

                case ActionType.UpdateData:
                    if( ( Action is UpdateDataValueAction ) == false )
                    {
                        // UpdateData is also GetActionTypeFromAction's fallback, so this case is
                        // the one reached for a null or unlisted action.
                        Action = new UpdateDataValueAction();
                    }

                    if( _updateDataValueWizardPage == null )
                    {
                        _updateDataValueWizardPage = CreatePropertiesPage( CreateUpdateDataValueContent() );
                    }

                    // requery after Command has been carried out
                    Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryUpdataDataValueCanContinue ) );

                    // Continue on this page needs only a data reference; the value to write is not
                    // checked.
                    result = _updateDataValueWizardPage;
                    break;

                case ActionType.UpdateZoneProperty:
                    if( ( Action is ZonePropertyUpdateValueAction ) == false )
                    {
                        Action = new ZonePropertyUpdateValueAction();
                    }

                    if( _updateZonePropertyWizardPage == null )
                    {
                        // The page is created empty first because the zone content needs the page
                        // as owner to bind its CanContinue.
                        _updateZonePropertyWizardPage = CreatePropertiesPage( null );
                        _updateZonePropertyWizardPage.Content = CreateUpdateZonePropertyContent( _updateZonePropertyWizardPage );
                    }

                    // CanContinue for this page is driven by a binding to the content's IsValid,
                    // so no requery is queued.
                    result = _updateZonePropertyWizardPage;
                    break;

                case ActionType.LookupRange:
                    if( ( Action is LookupDataValueAction ) == false )
                    {
                        // An existing lookup action keeps its range, anchor cell and lookup value.
                        Action = new LookupDataValueAction();
                    }

                    if( _lookupDataValueWizardPage == null )
                    {
                        _lookupDataValueWizardPage = CreatePropertiesPage( null );
                        // The lookup page queues no requery, and CreatePropertiesPage starts it
                        // disabled. Continue therefore stays off until a lookup text box or button
                        // handler sets it, even for an action that already has all three values.
                        _lookupDataValueWizardPage.Content = CreateLookupContent();
                    }

                    result = _lookupDataValueWizardPage;
                    break;

                case ActionType.InvokeScriptAction:
                    if( ( Action is InvokeScriptAction ) == false )
                    {
                        Action = new InvokeScriptAction();
                    }

                    if( _invokeScripWizardPage == null )
                    {
                        _invokeScripWizardPage = CreatePropertiesPage( null );
                        // The script path box is read-only, so Continue changes only through the
                        // file selection button and the queued requery.
                        _invokeScripWizardPage.Content = CreateInvokeScripContent();
                    }

                    // requery after Command has been carried out
                    Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryInvokeScriptActionCanContinue ) );

                    result = _invokeScripWizardPage;
                    break;
            }

            return ( result );
        }

        /// <summary>
        /// Lists every ActionType value in declaration order. The type of the current action is
        /// preselected, or UpdateData when there is none, so the type page normally opens with Next
        /// enabled.
        /// </summary>
        private ListBox CreateActionTypeContent()
        {
            // The same item style is set both as an implicit resource and as ItemContainerStyle,
            // so items use it either way.
            return new ListBox
                {
                    GroupStyle = { _wizardResources[ "ActionTypesListStyle" ] as GroupStyle },
                    Resources = { { typeof( ListBoxItem ), _wizardResources[ "ActionTypeListBoxItemStyle" ] } },

                    ItemContainerStyle = _wizardResources[ "ActionTypeListBoxItemStyle" ] as Style,
                    ItemsSource = Enum.GetValues( typeof( ActionType ) ),
                    SelectedItem = GetActionTypeFromAction( Action )
                };
        }

        /// <summary>
        /// Every properties page starts with CanContinue false; each action type's handlers enable
        /// it once its required references are set.
        /// </summary>
        private WizardPage CreatePropertiesPage( object content )
        {
            // Properties pages set no Next handler and set HasDone, so a properties page is the
            // final step. Previous on any of them leads back to the type list through
            // ReturnToFirstPage.
            return new WizardPage
            {
                Title = _wizardTitle,
                Header = ControlResources.SetActionPropertiesHeader,
                Content = content,
                HasPrevious = true,
                HasCancel = true,
                CanContinue = false,
                HasDone = true,
                Previous = new PrevPageHandler( ReturnToFirstPage )
            };
        }

        /// <summary>
        /// Recreates the selection page when editing started directly on a properties page and it
        /// was never built.
        /// </summary>
        private WizardPage ReturnToFirstPage( WizardPage source )
        {
            // Reset skips building this page when editing, so the first Previous from a properties
            // page creates it here. Its list box then preselects the current action's type.
            if ( _actionTypeSelectionWizardPage == null )
            {
                _actionTypeSelectionWizardPage = CreateActionTypePage();
            }

            return ( _actionTypeSelectionWizardPage );
        }

        #region Action type selection

        /// <summary>
        /// Builds the first page; double-clicking a type acts like pressing Next.
        /// </summary>
        private WizardPage CreateActionTypePage()
        {
            // Each call builds a new page and list box. Both callers invoke it only while
            // _actionTypeSelectionWizardPage is null, so the cached page and its selection are
            // reused afterwards.
            WizardPage page = new WizardPage();

            page.Title = _wizardTitle;
            page.Header = ControlResources.SelectActionHeader;

            // Stored in a field because the Action setter and ActionTypeSelectionNext both read
            // this list box. Building the page again would replace the field.
            _actionTypesListBox = CreateActionTypeContent();
            _actionTypesListBox.MouseDoubleClick += new MouseButtonEventHandler( _ActionTypesListBox_MouseDoubleClick );
            page.Content = _actionTypesListBox;

            // Next maps the selected type to its properties page through GetPageForActionType.
            page.Next = new NextPageHandler( ActionTypeSelectionNext );
            page.HasNext = true;
            page.HasPrevious = false;
            page.HasCancel = true;
            // Next is enabled only if a type is already selected when the page is built; later
            // selection changes do not update it here.
            page.CanContinue = ( _actionTypesListBox.SelectedIndex == -1 ) ? false : true;

            return ( page );
        }

        private void _ActionTypesListBox_MouseDoubleClick( object sender, MouseButtonEventArgs e )
        {
            // Only a WizardWindow host can be advanced; in any other host the double-click does
            // nothing.
            WizardWindow window = CurrentWindow as WizardWindow;
            // Outside a WizardWindow, the Next button remains the only way forward from this page.
            if( window != null )
            {
                window.DoNext();
            }
        }

        /// <summary>
        /// The cast assumes a selected item; with nothing selected it would throw, which relies on
        /// Next being disabled then.
        /// </summary>
        private WizardPage ActionTypeSelectionNext( WizardPage source, object parameter )
        {
            // SelectedItem holds a boxed ActionType because ItemsSource is the array from
            // Enum.GetValues, so the cast unboxes it directly.
            ActionType actionType = ( ActionType )_actionTypesListBox.SelectedItem;
            // Picking a type other than the current action's replaces Action with a new empty one.
            // Settings entered for the previous type are gone once the user moves forward this
            // way.
            WizardPage page = GetPageForActionType( actionType );

            // Stays on the same page when no page exists for the chosen type.
            return ( page != null ? page : source );
        }

        #endregion

        #region copy data value wizard page

        /// <summary>
        /// Builds the copy page: a source and a destination row, each a typed path text box with a
        /// "..." browse button.
        /// </summary>
        private FrameworkElement CreateCopyDataValueContent()
        {
            // Builds two identical rows; only the handlers and bound paths differ between source
            // and destination.
            StackPanel panel = new StackPanel();

            panel.Orientation = Orientation.Vertical;

            // create a source data item selection section in the wizard ...
            panel.Children.Add( new TextBlock { Text = ControlResources.SourceDataItem } );
            var copyDataValueSourceDockPanel = new DockPanel { Margin = new Thickness( 2 ) };
            panel.Children.Add( copyDataValueSourceDockPanel );

            // The button is docked right and added before the text box, so the text box, as the
            // DockPanel's last child, fills the rest of the row.
            var copyDataValueSourceItemSelectButton = new Button { MinWidth = 25, Height = 25, Content = "..." };
            DockPanel.SetDock( copyDataValueSourceItemSelectButton, Dock.Right );
            copyDataValueSourceItemSelectButton.Click += new RoutedEventHandler( sourceItemButton_Click );
            copyDataValueSourceDockPanel.Children.Add( copyDataValueSourceItemSelectButton );

            // Shares one ContextMenu instance with the other path text boxes built in this class.
            var copyDataValueSourcePipePathTextBox = new TextBox { ContextMenu = _customContextMenuForTextBox };

            // The handler is attached before the binding so that the initial bound text also runs
            // through path resolution.
            copyDataValueSourcePipePathTextBox.TextChanged += new TextChangedEventHandler( CopyActionSourceDataPipePathChanged );


            // OneWay: the box shows the action's DataReference but never writes it back. Edits
            // reach the action only through the TextChanged handler, which turns the text into a
            // ValueReference.
            BindingOperations.SetBinding( copyDataValueSourcePipePathTextBox,
                                          TextBox.TextProperty,
                                          new Binding 
                                                {
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.DataReference" ),
                                                    Mode = BindingMode.OneWay
                                                } );
            copyDataValueSourceDockPanel.Children.Add( copyDataValueSourcePipePathTextBox );
            // The auto-tooltip style is fetched from ActionTemplateSelector and applied after the
            // binding is in place.
            copyDataValueSourcePipePathTextBox.Style = ActionTemplateSelector.GetTextBoxAutoToolTipStyle();

            // create a destination item selection section in the wizard ...
            panel.Children.Add( new TextBlock { Text = ControlResources.DestinationDataItem } );
            var copyDataValueDestinationDockPanel = new DockPanel { Margin = new Thickness( 2 ) };
            panel.Children.Add( copyDataValueDestinationDockPanel );

            var copyDataValueDestinationItemSelectButton = new Button { MinWidth = 25, Height = 25, Content = "..." };
            DockPanel.SetDock( copyDataValueDestinationItemSelectButton, Dock.Right );
            copyDataValueDestinationItemSelectButton.Click += new RoutedEventHandler( destinationItemButton_Click );
            copyDataValueDestinationDockPanel.Children.Add( copyDataValueDestinationItemSelectButton );

            var copyDataValueDestinationPipePathTextBox = new TextBox { ContextMenu = _customContextMenuForTextBox };

            // Attached before the binding for the same reason as the source box, so the initial
            // destination text is resolved too.
            copyDataValueDestinationPipePathTextBox.TextChanged += new TextChangedEventHandler( CopyActionDestinationDataPipePathChanged );

            BindingOperations.SetBinding( copyDataValueDestinationPipePathTextBox,
                                          TextBox.TextProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Destination" ),
                                                    Mode = BindingMode.OneWay
                                                } );
            copyDataValueDestinationDockPanel.Children.Add( copyDataValueDestinationPipePathTextBox );
            copyDataValueDestinationPipePathTextBox.Style = ActionTemplateSelector.GetTextBoxAutoToolTipStyle();

            return ( panel );
        }

        /// <summary>
        /// Resolves the typed destination path; Continue is enabled only when it is valid and a
        /// source is already set, and is disabled on any failure.
        /// </summary>
        private void CopyActionDestinationDataPipePathChanged( object sender, TextChangedEventArgs args )
        {
            // Starting false means that any early exit, such as no connection, a non-copy action
            // or an unresolved path, ends with Continue disabled.
            bool fireCanContinue = false;
            if( CurrentConnection != null )
            {
                TextBox textBox = sender as TextBox;
                if( textBox != null )
                {
                    string newPath = textBox.Text;

                    if( newPath != null )
                    {
                        CopyDataValueAction action = Action as CopyDataValueAction;
                        if( action != null )
                        {
                            // Resolved on every keystroke, so partial paths are tried as well.
                            // They fail until the text names a valid pointer.
                            BackboneDataPointer pointer = CurrentConnection.ResolvePointer( newPath );

                            // An invalid or unresolved path leaves the previous destination on the
                            // action but still disables Continue.
                            if( pointer != null && pointer.IsValid )
                            {
                                action.Destination = new ValueReference( CurrentConnection, pointer );

                                if( _copyDataValueWizardPage != null )
                                {
                                    // For example, a valid destination typed while DataReference
                                    // is null gives false; once a source exists, the same edit
                                    // gives true.
                                    fireCanContinue = action.DataReference != null;
                                }
                            }
                        }
                    }
                }
            }

            // The page field is null while the content is first being built, so the initial bound
            // text cannot set Continue here.
            if( _copyDataValueWizardPage != null )
            {
                _copyDataValueWizardPage.CanContinue = fireCanContinue;
            }
        }

        /// <summary>
        /// Opens the data selector at the current destination and stores the result only when the
        /// dialog reports success.
        /// </summary>
        private void destinationItemButton_Click( object sender, RoutedEventArgs e )
        {
            CopyDataValueAction action = Action as CopyDataValueAction;
            if( action != null )
            {
                ValueReference newDataSource;
                // Allows only path, system path, indexed list item and zone property pointers, and
                // never a data sheet item.
                Predicate<IDataReference> itemPredicate = ( p ) =>
                {
                    bool result = ( p != null && ( p.Pointer.Type == PointerType.Path ||
                                           p.Pointer.Type == PointerType.SystemPath ||
                                           p.Pointer.Type == PointerType.DataItemListIndexed ||
                                           p.Pointer.Type == PointerType.ThisZoneProperty ) );

                    if( result )
                    {
                        result = !IsSheetDataItem( p );
                    }

                    return ( result );
                };

                // The selector starts from action.Destination, which is null for a newly created
                // copy action.
                if( TryGetBackboneItemPointer( action.Destination, itemPredicate, out newDataSource ) )
                {
                    // A successful dialog can still yield null here if the chosen reference is not
                    // a ValueReference. The queued requery then reports Continue as off.
                    action.Destination = newDataSource;

                    // requery after Command has been carried out
                    Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryCopyDataValueCanContinue ) );
                }
            }
        }

        /// <summary>
        /// Mirrors the destination button with the same predicate, but reads and writes
        /// DataReference instead.
        /// </summary>
        private void sourceItemButton_Click( object sender, RoutedEventArgs e )
        {
            CopyDataValueAction action = Action as CopyDataValueAction;
            if( action != null )
            {
                ValueReference newDataSource;
                Predicate<IDataReference> itemPredicate = ( p ) =>
                {
                    bool result = ( p != null && ( p.Pointer.Type == PointerType.Path ||
                                           p.Pointer.Type == PointerType.SystemPath ||
                                           p.Pointer.Type == PointerType.DataItemListIndexed ||
                                           p.Pointer.Type == PointerType.ThisZoneProperty ) );

                    if( result )
                    {
                        result = !IsSheetDataItem( p );
                    }

                    return ( result );
                };

                if( TryGetBackboneItemPointer( action.DataReference, itemPredicate, out newDataSource ) )
                {
                    action.DataReference = newDataSource;

                    // requery after Command has been carried out
                    Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryCopyDataValueCanContinue ) );
                }
            }
        }

        /// <summary>
        /// Same as the destination handler, with source and destination swapped.
        /// </summary>
        private void CopyActionSourceDataPipePathChanged( object sender, TextChangedEventArgs args )
        {
            bool fireCanContinue = false;
            if( CurrentConnection != null )
            {
                TextBox textBox = sender as TextBox;
                if( textBox != null )
                {
                    string newPath = textBox.Text;

                    if( newPath != null )
                    {
                        CopyDataValueAction action = Action as CopyDataValueAction;
                        if( action != null )
                        {
                            BackboneDataPointer pointer = CurrentConnection.ResolvePointer( newPath );

                            if( pointer != null && pointer.IsValid )
                            {
                                // A valid source alone is stored, but it enables Continue only if
                                // a destination is already set.
                                action.DataReference = new ValueReference( CurrentConnection, pointer );

                                if( _copyDataValueWizardPage != null )
                                {
                                    fireCanContinue = action.Destination != null;
                                }
                            }
                        }
                    }
                }
            }

            if( _copyDataValueWizardPage != null )
            {
                _copyDataValueWizardPage.CanContinue = fireCanContinue;
            }
        }

        /// <summary>
        /// Assumes the copy page exists; it is called only after GetPageForActionType has built it.
        /// </summary>
        private void RequeryCopyDataValueCanContinue()
        {
            // For example, after the source button succeeds while Destination is still null, this
            // sets Continue to false; once both are set, it becomes true.
            CopyDataValueAction action = Action as CopyDataValueAction;
            if( action != null )
            {
                _copyDataValueWizardPage.CanContinue = ( action.DataReference != null ) && ( action.Destination != null );
            }
        }

        #endregion

        #region update delay wizard page

        /// <summary>
        /// The delay text is bound two-way through a time span converter and validated as the user
        /// types, since the source updates on every keystroke.
        /// </summary>
        private FrameworkElement CreateDelayContent()
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Vertical;

            panel.Children.Add( new TextBlock { Text = ControlResources.DelayLengthTitle } );

            TextBox durationTextBox = new TextBox();
            durationTextBox.Margin = new Thickness( 0, 2, 0, 2 );

            Binding timeSpanStringBinding = new Binding();

            timeSpanStringBinding.Source = this;
            // SleepTime is read and written through TimeSpanToStringConverter, which turns the
            // stored value into text and back.
            timeSpanStringBinding.Path = new PropertyPath( "Action.SleepTime" );
            timeSpanStringBinding.Mode = BindingMode.TwoWay;
            // Errors reported by the action itself through IDataErrorInfo are also shown, if the
            // action implements that interface.
            timeSpanStringBinding.ValidatesOnDataErrors = true;
            // Raises TargetUpdated on the text box whenever the source pushes a new value into it.
            timeSpanStringBinding.NotifyOnTargetUpdated = true;
            // Raises Validation.Error events on the text box so that containing elements can react
            // to bad input.
            timeSpanStringBinding.NotifyOnValidationError = true;
            // Runs on the raw text before conversion, which is a validation rule's default step,
            // so text it rejects never reaches SleepTime.
            timeSpanStringBinding.ValidationRules.Add( new ValidTimeSpanValidationRule() );
            timeSpanStringBinding.Converter = new TimeSpanToStringConverter();
            // Overrides the TextBox default of updating on lost focus, so each keystroke is
            // converted and written back to the action.
            timeSpanStringBinding.UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged;

            durationTextBox.SetBinding( TextBox.TextProperty, timeSpanStringBinding );

            panel.Children.Add( durationTextBox );

            return ( panel );
        }

        #endregion

        #region Lookup wizard page

         /// <summary>
         /// The lookup view binds to this wizard, so its XAML paths resolve against Action.
         /// </summary>
         private FrameworkElement CreateLookupContent()
        {
            LookupActionView lookupActionView = new LookupActionView();
            lookupActionView.DataContext = this;

            // Hook up command buttons
            lookupActionView._LookupRangeButton.Click += _LookupRangeButton_Click;
            // The anchor button picks the destination cell, restricted to indexed list items by
            // its predicate.
            lookupActionView._TargetAnchorCellButton.Click += _TargetAnchorCellButton_Click;
            // This handler only queues a requery; it does not itself assign LookupValue.
            lookupActionView._LookupValueTextBox.TextChanged += _LookupValueTextBox_TextChanged;

            // Hook up pipe path control event handlers
            lookupActionView._LookupRangeText.TextChanged += LookUpActionSourceDataPipePathChanged;
            // Typed range and destination text go through the same resolve-and-store steps as the
            // copy page, storing into DataReference and Destination respectively.
            lookupActionView._DestinationRangeText.TextChanged += LookUpActionDestinationDataPipePathChanged;
            

            return lookupActionView;
        }

         /// <summary>
         /// The lookup range may only be a zone property pointer.
         /// </summary>
         void _LookupRangeButton_Click( object sender, RoutedEventArgs e )
         {
             LookupDataValueAction action = Action as LookupDataValueAction;
             if( action != null )
             {
                 ValueReference newDataSource;
                 Predicate<IDataReference> itemPredicate = ( p ) =>
                 {
                     // Only ThisZoneProperty pointers pass; no root-folder or data sheet check is
                     // applied to the lookup range.
                     bool result = ( p != null && ( p.Pointer.Type == PointerType.ThisZoneProperty ) );
                     return ( result );
                 };

                 // The selector starts at the current DataReference, which holds the lookup range.
                 if( TryGetBackboneItemPointer( action.DataReference, itemPredicate, out newDataSource ) )
                 {
                     action.DataReference = newDataSource;

                     // requery after Command has been carried out
                     Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryLookupDataValueCanContinue ) );
                 }
             }
         }

         /// <summary>
         /// Any edit to the lookup value requeries, since LookupValue is one of the three values
         /// required to continue.
         /// </summary>
         void _LookupValueTextBox_TextChanged( object sender, TextChangedEventArgs e )
         {
             // Requery after Command has been carried out
             Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryLookupDataValueCanContinue ) );
         }

         /// <summary>
         /// The target anchor cell may only be an indexed data list item.
         /// </summary>
         void _TargetAnchorCellButton_Click( object sender, RoutedEventArgs e )
         {
             LookupDataValueAction action = Action as LookupDataValueAction;
             if( action != null )
             {
                 ValueReference newDataSource;
                 Predicate<IDataReference> itemPredicate = ( p ) =>
                 {
                     // Only indexed list item pointers pass, so a plain path cannot be chosen as
                     // the anchor cell.
                     bool result = ( p != null && ( p.Pointer.Type == PointerType.DataItemListIndexed ) );
                     return ( result );
                 };

                 // The selector starts at the current Destination, which holds the anchor cell.
                 if( TryGetBackboneItemPointer( action.Destination, itemPredicate, out newDataSource ) )
                 {
                     action.Destination = newDataSource;

                     // requery after Command has been carried out
                     Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryLookupDataValueCanContinue ) );
                 }
             }
         }

        /// <summary>
        /// Typed paths here enable Continue from source and destination alone, without checking
        /// LookupValue; the deferred requery does check all three.
        /// </summary>
        private void LookUpActionDestinationDataPipePathChanged( object sender, TextChangedEventArgs args )
        {
            bool fireCanContinue = false;
            if( CurrentConnection != null )
            {
                TextBox textBox = sender as TextBox;
                if( textBox != null )
                {
                    string newPath = textBox.Text;

                    if( newPath != null )
                    {
                        LookupDataValueAction action = Action as LookupDataValueAction;
                        if( action != null )
                        {
                            BackboneDataPointer pointer = CurrentConnection.ResolvePointer( newPath );

                            if( pointer != null && pointer.IsValid )
                            {
                                // Stored even when the lookup range is still missing; Continue
                                // then stays off.
                                action.Destination = new ValueReference( CurrentConnection, pointer );

                                if( _lookupDataValueWizardPage != null )
                                {
                                    fireCanContinue = action.DataReference != null;
                                }
                            }
                        }
                    }
                }
            }

            if( _lookupDataValueWizardPage != null )
            {
                _lookupDataValueWizardPage.CanContinue = fireCanContinue;
            }
        }

        private void LookUpActionSourceDataPipePathChanged( object sender, TextChangedEventArgs args )
        {
            bool fireCanContinue = false;
            if( CurrentConnection != null )
            {
                TextBox textBox = sender as TextBox;
                if( textBox != null )
                {
                    string newPath = textBox.Text;

                    if( newPath != null )
                    {
                        LookupDataValueAction action = Action as LookupDataValueAction;
                        if( action != null )
                        {
                            BackboneDataPointer pointer = CurrentConnection.ResolvePointer( newPath );

                            if( pointer != null && pointer.IsValid )
                            {
                                action.DataReference = new ValueReference( CurrentConnection, pointer );

                                if( _lookupDataValueWizardPage != null )
                                {
                                    fireCanContinue = action.Destination != null;
                                }
                            }
                        }
                    }
                }
            }

            if( _lookupDataValueWizardPage != null )
            {
                _lookupDataValueWizardPage.CanContinue = fireCanContinue;
            }
        }

        /// <summary>
        /// Continue needs a lookup range, a destination and a lookup value.
        /// </summary>
        private void RequeryLookupDataValueCanContinue()
        {
            LookupDataValueAction action = Action as LookupDataValueAction;

            if( action != null )
            {
                // For example, with the range and anchor set but LookupValue null, Continue
                // becomes false; with all three non-null, it becomes true.
                _lookupDataValueWizardPage.CanContinue = ( action.DataReference != null ) 
                                                         && ( action.Destination != null )
                                                         && ( action.LookupValue != null );
            }
        }

        #endregion

        #region numerical manipulation wizard page

        /// <summary>
        /// Builds the numeric page: a data item row, then a two-column grid with the operation in
        /// column 0 and its parameter in column 1.
        /// </summary>
        private FrameworkElement CreateNumericalManipulationContent()
        {
            StackPanel panel = new StackPanel();

            panel.Orientation = Orientation.Vertical;

            // create a source data item selection section in the wizard ...
            panel.Children.Add( new TextBlock { Text = ControlResources.SelectDataItem } );
            // Unlike the copy and string rows, this dock panel has no margin.
            var numericalManipulationDockPanel = new DockPanel();
            panel.Children.Add( numericalManipulationDockPanel );

            var numericalManipulationItemSelectButton = new Button { MinWidth = 25, Height = 25, Content = "..." };
            DockPanel.SetDock( numericalManipulationItemSelectButton, Dock.Right );
            numericalManipulationItemSelectButton.Click += new RoutedEventHandler( numericalManipulationItemButton_Click );
            numericalManipulationDockPanel.Children.Add( numericalManipulationItemSelectButton );

            var numericalManipulationPipePathTextBox = new TextBox { ContextMenu = _customContextMenuForTextBox };

            numericalManipulationPipePathTextBox.TextChanged += new TextChangedEventHandler( NumericalActionDataPipePathChanged );
            numericalManipulationPipePathTextBox.Style = ActionTemplateSelector.GetTextBoxAutoToolTipStyle();

            // OneWay, like the other path boxes; the TextChanged handler is the only route from
            // typed text to DataReference.
            BindingOperations.SetBinding( numericalManipulationPipePathTextBox, 
                                          TextBox.TextProperty, 
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.DataReference" ),
                                                    Mode = BindingMode.OneWay
                                                } );
            numericalManipulationDockPanel.Children.Add( numericalManipulationPipePathTextBox );

            // create an operation selection section in the wizard ...
            Grid grid = new Grid();

            // Two equal star columns split the row width evenly between the operation and its
            // parameter.
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            panel.Children.Add( grid );

            // Left at row 0, column 0, the grid defaults.
            TextBlock NumericalActionOperationTitle = new TextBlock { Margin = new Thickness( 0, 2, 0, 2 ), Text = ControlResources.NumericalOperation };
            grid.Children.Add( NumericalActionOperationTitle );

            TextBlock NumericalActionParameterTitle = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.OperationParameter };
            Grid.SetColumn( NumericalActionParameterTitle, 1 );
            grid.Children.Add( NumericalActionParameterTitle );

            ComboBox operationComboBox = new ComboBox();
            operationComboBox.Margin = new Thickness( 0, 2, 0, 2 );
            // Lists every NumericalManipulations value. The selected enum value is stored directly
            // in Action.Manipulation through the binding below.
            operationComboBox.ItemsSource = Enum.GetValues( typeof( NumericalManipulations ) );
            Grid.SetRow( operationComboBox, 1 );

            // TwoWay, so choosing an operation writes Action.Manipulation at once, which also
            // re-evaluates the spin edit's IsEnabled binding.
            BindingOperations.SetBinding( operationComboBox,
                                          ComboBox.SelectedItemProperty,
                                          new Binding
                                          {
                                              Source = this,
                                              Path   = new PropertyPath( "Action.Manipulation" ),
                                              Mode   = BindingMode.TwoWay
                                          } );

            grid.Children.Add( operationComboBox );
            
            // Null bounds leave the parameter unrestricted.
            SpinEdit parameterSpinEdit = new SpinEdit { Margin = new Thickness( 2 ), Minimum = null, Maximum = null };
            Grid.SetRow( parameterSpinEdit, 1 );
            Grid.SetColumn( parameterSpinEdit, 1 );

            // The parameter is disabled for AbsoluteValue, which takes no operand.
            BindingOperations.SetBinding(   parameterSpinEdit, 
                                            SpinEdit.IsEnabledProperty,
                                            new Binding
                                            {
                                                Source = this,
                                                Path = new PropertyPath( "Action.Manipulation" ),
                                                Mode = BindingMode.OneWay,
                                                Converter = new CompareNotValueConverter(),
                                                ConverterParameter = NumericalManipulations.AbsoluteValue
                                            } );

            // TwoWay, so a value typed or spun is written to Action.Parameter. The editor stays
            // bound even while it is disabled.
            BindingOperations.SetBinding(   parameterSpinEdit, 
                                            SpinEdit.ValueProperty, 
                                            new Binding 
                                            { 
                                                Source = this,
                                                Path = new PropertyPath( "Action.Parameter" ),
                                                Mode = BindingMode.TwoWay
                                            } );
            grid.Children.Add( parameterSpinEdit );

            return panel;
        }

        /// <summary>
        /// Unlike the copy handlers, an invalid path only disables Continue and leaves the stored
        /// reference untouched; only a data reference is required here.
        /// </summary>
        private void NumericalActionDataPipePathChanged( object sender, TextChangedEventArgs args )
        {
            // With no connection, the handler returns without touching Continue.
            if( CurrentConnection != null )
            {
                TextBox textBox = sender as TextBox;

                if( textBox != null )
                {
                    string newPath = textBox.Text;

                    if( newPath != null )
                    {
                        // Resolved before the action check, so the connection is queried even when
                        // Action is not a numerical action.
                        BackboneDataPointer pointer = CurrentConnection.ResolvePointer( newPath );

                        NumericalManipulationAction action = Action as NumericalManipulationAction;
                        if( action != null &&
                            pointer != null &&
                            pointer.IsValid )
                        {
                            action.DataReference = new ValueReference( CurrentConnection, pointer );

                            if( _numericalManipulationWizardPage != null )
                            {
                                _numericalManipulationWizardPage.CanContinue = true;
                            }
                        }
                        else if( _numericalManipulationWizardPage != null )
                        {
                            _numericalManipulationWizardPage.CanContinue = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the general selector, which excludes the data and system root folders and data
        /// sheet items.
        /// </summary>
        private void numericalManipulationItemButton_Click( object sender, RoutedEventArgs e )
        {
            NumericalManipulationAction action = Action as NumericalManipulationAction;

            ValueReference newDataSource;
            // The selector opens only when Action is a numerical action, because the condition
            // short-circuits.
            if( action != null && TryGetBackboneItemPointer( 
                action.DataReference, out newDataSource) )
            {
                action.DataReference = newDataSource;

                // requery after Command has been carried out
                Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryNumericalManipulationCanContinue ) );
            }
        }

        private void RequeryNumericalManipulationCanContinue()
        {
            NumericalManipulationAction action = Action as NumericalManipulationAction;
            if( action != null )
            {
                // Only a data reference is required; the operation and parameter are not checked.
                _numericalManipulationWizardPage.CanContinue = ( action.DataReference != null );
            }
        }

        #endregion

        #region string manipulation wizard page

        /// <summary>
        /// The operation-specific parameter editor lives in a Border swapped by
        /// opComboBox_SelectionChanged.
        /// </summary>
        private FrameworkElement CreateStringManipulationContent()
        {
            StackPanel panel = new StackPanel();

            panel.Orientation = Orientation.Vertical;

            panel.Children.Add( new TextBlock { Text = ControlResources.SelectDataItem } );
            var stringDockPanel = new DockPanel { Margin = new Thickness( 2 ) };
            panel.Children.Add( stringDockPanel );

            var stringItemSelectButton = new Button { MinWidth = 25, Height = 25, Content = "..." };
            DockPanel.SetDock( stringItemSelectButton, Dock.Right );
            stringItemSelectButton.Click += new RoutedEventHandler( selectItemButton_Click );
            stringDockPanel.Children.Add( stringItemSelectButton );

            var stringItemSelectTextBox = new TextBox { ContextMenu = _customContextMenuForTextBox };

            stringItemSelectTextBox.TextChanged += new TextChangedEventHandler( StringMinipulationActionDataPipePathChanged );
            stringItemSelectTextBox.Style = ActionTemplateSelector.GetTextBoxAutoToolTipStyle();

            BindingOperations.SetBinding( stringItemSelectTextBox, 
                                          TextBox.TextProperty, 
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.DataReference" ),
                                                    Mode = BindingMode.OneWay
                                                } );
            stringDockPanel.Children.Add( stringItemSelectTextBox );

            TextBlock operationTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.StringOperation };
            panel.Children.Add( operationTextBlock );

            // Offers every StringManipulation value, whether or not that operation has a parameter
            // editor.
            ComboBox stringOperationComboBox = new ComboBox { Margin = new Thickness( 0, 2, 0, 2 ), ItemsSource = Enum.GetValues( typeof( StringManipulation ) ) };
            panel.Children.Add( stringOperationComboBox );

            // Kept in a field so the selection handler can swap its child. The page is built once,
            // so this one Border serves the wizard.
            _stringManipulationBorder = new Border();
            panel.Children.Add( _stringManipulationBorder );

            // Hooked before the binding so the initial bound value already builds the matching
            // parameter editor.
            stringOperationComboBox.SelectionChanged += new SelectionChangedEventHandler( opComboBox_SelectionChanged );
            // TwoWay: a new action brings its own Manipulation, which moves the selection and
            // rebuilds the parameter editor through opComboBox_SelectionChanged.
            BindingOperations.SetBinding( stringOperationComboBox, 
                                          ComboBox.SelectedItemProperty, 
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Manipulation" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            return panel;
        }

        /// <summary>
        /// Uses the general selector, so for path pointers the two root folders and data sheet
        /// items cannot be chosen as the string source.
        /// </summary>
        private void selectItemButton_Click( object sender, RoutedEventArgs e )
        {
            StringManipulationAction action = Action as StringManipulationAction;

            ValueReference newDataSource;
            if( action != null && TryGetBackboneItemPointer( 
                action.DataReference, out newDataSource ) )
            {
                action.DataReference = newDataSource;

                // requery after Command has been carried out
                Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryStringManipulationCanContinue ) );
            }
        }

        private void RequeryStringManipulationCanContinue()
        {
            StringManipulationAction action = Action as StringManipulationAction;
            if( action != null )
            {
                // Only the data reference is required; the chosen operation and its parameters do
                // not affect Continue.
                _stringManipulationWizardPage.CanContinue = ( action.DataReference != null );
            }
        }

        /// <summary>
        /// Each selection builds a new editor bound to Action.Parameters; operations without
        /// parameters clear it.
        /// </summary>
        private void opComboBox_SelectionChanged( object sender, SelectionChangedEventArgs e )
        {
            ComboBox comboBox = sender as ComboBox;

            // A cleared selection is ignored, so the previous parameter editor stays visible.
            if( comboBox != null && comboBox.SelectedIndex != -1 )
            {
                // ItemsSource is the enum array, so the selected item unboxes directly to
                // StringManipulation.
                switch( ( StringManipulation )comboBox.SelectedItem )
                {
                    case StringManipulation.ReplaceCaptureGroups:
                        // A new editor is built on every selection change, and the previous one is
                        // dropped together with its bindings.
                        _stringManipulationBorder.Child = CreateStringManipulationStringParam();
                        break;
                    case StringManipulation.Substring:
                        // Substring gets only the count editor.
                        _stringManipulationBorder.Child = CreateStringManipulationIntParam();
                        break;
                    case StringManipulation.Replace:
                    // Replace and Remove both take a start index and a count.
                    case StringManipulation.Remove:
                        _stringManipulationBorder.Child = CreateStringManipulationIntsParam();
                        break;
                    case StringManipulation.Insert:
                        _stringManipulationBorder.Child = CreateStringManipulationIntStringParam();
                        break;
                    case StringManipulation.Concatenate:
                        _stringManipulationBorder.Child = CreateStringManipulationStringsParam();
                        break;
                    default:
                        // Operations without a case here show nothing below the combo box.
                        _stringManipulationBorder.Child = null;
                        break;
                }
            }
        }

        private void StringMinipulationActionDataPipePathChanged( object sender, TextChangedEventArgs args )
        {
            if( CurrentConnection != null )
            {
                TextBox textBox = sender as TextBox;

                if( textBox != null )
                {
                    string newPath = textBox.Text;

                    if( newPath != null )
                    {
                        // Resolved before the action check, as in the numeric handler.
                        BackboneDataPointer pointer = CurrentConnection.ResolvePointer( newPath );

                        StringManipulationAction action = Action as StringManipulationAction;
                        if( action != null &&
                            pointer != null &&
                            pointer.IsValid )
                        {
                            action.DataReference = new ValueReference( CurrentConnection, pointer );

                            if( _stringManipulationWizardPage != null )
                            {
                                _stringManipulationWizardPage.CanContinue = true;
                            }
                        }
                        else if( _stringManipulationWizardPage != null )
                        {
                            _stringManipulationWizardPage.CanContinue = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A single column with the count label in row 0 and the count editor in row 1.
        /// </summary>
        private FrameworkElement CreateStringManipulationIntParam()
        {
            Grid grid = new Grid();

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

            grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );
            grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );

            TextBlock countTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.Count };
            grid.Children.Add( countTextBlock );

            // A minimum of -1 lets the count take -1, which the start index editors never allow.
            SpinEdit countSpinEdit = new SpinEdit { Minimum = -1, ForceInteger = false, Margin = new Thickness( 2 ) };
            Grid.SetRow( countSpinEdit, 1 );

            // The path goes through Action.Parameters, so the editor shows a value only while the
            // current action's Parameters object is set.
            BindingOperations.SetBinding( 
                                          countSpinEdit,
                                          SpinEdit.ValueProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Parameters.Count" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            grid.Children.Add( countSpinEdit );

            return grid;
        }

        /// <summary>
        /// Start index on the left and count on the right, with labels in row 0 and editors in row
        /// 1.
        /// </summary>
        private FrameworkElement CreateStringManipulationIntsParam()
        {
            Grid grid = new Grid();

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

            grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );
            grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );

            TextBlock startIndexTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.StartIndex };
            grid.Children.Add( startIndexTextBlock );

            TextBlock countTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.Count };
            Grid.SetColumn( countTextBlock, 1 );
            grid.Children.Add( countTextBlock );

            // The start index is held at 0 or more and forced to whole numbers.
            SpinEdit startIndexSpinEdit = new SpinEdit { Minimum = 0, ForceInteger= true, Margin = new Thickness( 2 ) };
            Grid.SetRow( startIndexSpinEdit, 1 );

            BindingOperations.SetBinding( 
                                          startIndexSpinEdit,
                                          SpinEdit.ValueProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Parameters.StartIndex" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            grid.Children.Add( startIndexSpinEdit );

            // The count allows -1 and fractional input, the same settings as the Substring count
            // editor.
            SpinEdit countSpinEdit = new SpinEdit { Minimum = -1, ForceInteger = false, Margin = new Thickness( 2 ) };
            Grid.SetRow( countSpinEdit, 1 );
            Grid.SetColumn( countSpinEdit, 1 );

            BindingOperations.SetBinding( 
                                          countSpinEdit,
                                          SpinEdit.ValueProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Parameters.Count" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            grid.Children.Add( countSpinEdit );

            return grid;
        }

        /// <summary>
        /// Start index and string arguments side by side, used for Insert.
        /// </summary>
        private FrameworkElement CreateStringManipulationIntStringParam()
        {
            Grid grid = new Grid();

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

            grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );
            grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );

            TextBlock startIndexTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.StartIndex };
            grid.Children.Add( startIndexTextBlock );

            TextBlock stringArgsTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.StringArguments };
            Grid.SetColumn( stringArgsTextBlock, 1 );
            grid.Children.Add( stringArgsTextBlock );

            // Unlike the Replace and Remove editor, this start index has no minimum and is not
            // forced to an integer.
            SpinEdit startIndexSpinEdit = new SpinEdit { Margin = new Thickness( 2 ) };
            Grid.SetRow( startIndexSpinEdit, 1 );

            BindingOperations.SetBinding( 
                                          startIndexSpinEdit,
                                          SpinEdit.ValueProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Parameters.StartIndex" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            grid.Children.Add( startIndexSpinEdit );

            TextBox stringArgsTextBox = new TextBox { Margin = new Thickness( 2 ) };
            Grid.SetRow( stringArgsTextBox, 1 );
            Grid.SetColumn( stringArgsTextBox, 1 );

            // TwoWay, with the TextBox default of writing on lost focus.
            BindingOperations.SetBinding( 
                                          stringArgsTextBox,
                                          TextBox.TextProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Parameters.StringArgs" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            grid.Children.Add( stringArgsTextBox );

            return grid;
        }

        /// <summary>
        /// A single full-width string editor, used for ReplaceCaptureGroups.
        /// </summary>
        private FrameworkElement CreateStringManipulationStringParam()
        {
            StackPanel panel = new StackPanel();
            panel.Orientation = Orientation.Vertical;

            TextBlock stringArgsTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.StringArguments };
            panel.Children.Add( stringArgsTextBlock );

            TextBox stringArgsTextBox = new TextBox();

            BindingOperations.SetBinding( 
                                          stringArgsTextBox,
                                          TextBox.TextProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Parameters.StringArgs" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            panel.Children.Add( stringArgsTextBox );

            return panel;
        }

        /// <summary>
        /// Search string on the left and string arguments on the right, used for Concatenate.
        /// </summary>
        private FrameworkElement CreateStringManipulationStringsParam()
        {
            Grid grid = new Grid();

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );

            grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );
            grid.RowDefinitions.Add( new RowDefinition { Height = new GridLength( 1, GridUnitType.Auto ) } );

            TextBlock searchTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.SearchString };
            grid.Children.Add( searchTextBlock );

            TextBlock stringArgsTextBlock = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.StringArguments };
            Grid.SetColumn( stringArgsTextBlock, 1 );
            grid.Children.Add( stringArgsTextBlock );

            TextBox searchTextBox = new TextBox { Margin = new Thickness( 2 ) };
            Grid.SetRow( searchTextBox, 1 );

            BindingOperations.SetBinding( 
                                          searchTextBox,
                                          TextBox.TextProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Parameters.SearchString" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            grid.Children.Add( searchTextBox );

            TextBox stringArgsTextBox = new TextBox { Margin = new Thickness( 2 ) };
            Grid.SetRow( stringArgsTextBox, 1 );
            Grid.SetColumn( stringArgsTextBox, 1 );

            // Bound to the same StringArgs path as the other string parameter editors.
            BindingOperations.SetBinding( 
                                          stringArgsTextBox,
                                          TextBox.TextProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Parameters.StringArgs" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            grid.Children.Add( stringArgsTextBox );

            return grid;
        }

        #endregion

        #region Update data value wizard page

        /// <summary>
        /// Builds the update page: a data item path row, then a value text box below a title.
        /// </summary>
        private FrameworkElement CreateUpdateDataValueContent()
        {
            StackPanel panel = new StackPanel();

            panel.Orientation = Orientation.Vertical;

            // create data item selection section in the wizard ...
            panel.Children.Add( new TextBlock { Text = ControlResources.SelectDataItem } );
            var updateActionDockPanel = new DockPanel();
            panel.Children.Add( updateActionDockPanel );

            var updateActionItemSelectButton = new Button { MinWidth = 25, Height = 25, Content = "..." };
            DockPanel.SetDock( updateActionItemSelectButton, Dock.Right );
            updateActionItemSelectButton.Click += new RoutedEventHandler( updateDataValueButton_Click );
            updateActionDockPanel.Children.Add( updateActionItemSelectButton );

            var updateActionPipePathTextBox = new TextBox { ContextMenu = _customContextMenuForTextBox };

            updateActionPipePathTextBox.TextChanged += new TextChangedEventHandler( UpdateActionDataPipePathChanged );
            updateActionPipePathTextBox.Style = ActionTemplateSelector.GetTextBoxAutoToolTipStyle();

            BindingOperations.SetBinding( updateActionPipePathTextBox, 
                                          TextBox.TextProperty, 
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.DataReference" ),
                                                    Mode = BindingMode.OneWay
                                                } );
            updateActionDockPanel.Children.Add( updateActionPipePathTextBox );

            // create value section in the wizard ...
            Grid grid = new Grid();

            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = new GridLength( 1, GridUnitType.Star ) } );
            grid.ColumnDefinitions.Add( new ColumnDefinition { Width = GridLength.Auto } );

            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );
            grid.RowDefinitions.Add( new RowDefinition { Height = GridLength.Auto } );

            panel.Children.Add( grid );
            
            TextBlock textTitle = new TextBlock { Margin = new Thickness( 2 ), Text = ControlResources.ValueTitle };
            grid.Children.Add( textTitle );

            // The converter is created once per instance and kept in a field.
            if( _valueConverter == null )
            {
                _valueConverter = new ValueConverter();
            }

            TextBox textTextBox = new TextBox { Margin = new Thickness( 2 ) };
            Grid.SetRow( textTextBox, 1 );
            
            // TwoWay through _valueConverter, writing Action.Value when the text box loses focus,
            // the TextBox default.
            BindingOperations.SetBinding( textTextBox, 
                                          TextBox.TextProperty, 
                                          new Binding 
                                          { 
                                              Source = this, 
                                              Path = new PropertyPath("Action.Value"), 
                                              Mode = BindingMode.TwoWay, 
                                              Converter = _valueConverter
                                          } );
            grid.Children.Add( textTextBox );

            return panel;
        }

        /// <summary>
        /// Unlike the other pages, CanContinue is recomputed immediately rather than deferred.
        /// </summary>
        private void updateDataValueButton_Click( object sender, RoutedEventArgs e )
        {
            // Uses the same general selector as the numeric and string pages.
            UpdateDataValueAction action = Action as UpdateDataValueAction;

            ValueReference newDataSource;
            if( action != null && TryGetBackboneItemPointer( 
                action.DataReference, out newDataSource ) )
            {
                action.DataReference = newDataSource;

                // Runs synchronously right after the assignment, so Continue reflects the new
                // reference before the handler returns.
                RequeryUpdataDataValueCanContinue();
            }
        }

        private void RequeryUpdataDataValueCanContinue()
        {
            UpdateDataValueAction action = Action as UpdateDataValueAction;
            if( action != null )
            {
                // For example, a selector result that is not a ValueReference stores null, so
                // Continue turns off.
                _updateDataValueWizardPage.CanContinue = ( action.DataReference != null );
            }
        }

        private void UpdateActionDataPipePathChanged( object sender, TextChangedEventArgs args )
        {
            if( CurrentConnection != null )
            {
                TextBox textBox = sender as TextBox;

                if( textBox != null )
                {
                    string newPath = textBox.Text;

                    if( newPath != null )
                    {
                        BackboneDataPointer pointer = CurrentConnection.ResolvePointer( newPath );

                        UpdateDataValueAction action = Action as UpdateDataValueAction;
                        if( action != null &&
                            pointer != null &&
                            pointer.IsValid )
                        {
                            action.DataReference = new ValueReference( CurrentConnection, pointer );

                            if( _updateDataValueWizardPage != null )
                            {
                                // Continue becomes true as soon as any valid path is typed, since
                                // the value field is not checked.
                                _updateDataValueWizardPage.CanContinue = true;
                            }
                        }
                        else if ( _updateDataValueWizardPage != null )
                        {
                            _updateDataValueWizardPage.CanContinue = false;
                        }
                    }
                }
            }
        }

        #endregion

        #region update zone property wizard page

        /// <summary>
        /// Wires the zone editor two-way to the action and makes the owner page's Continue follow
        /// the editor's IsValid.
        /// </summary>
        private UpdateZoneWizardPage CreateUpdateZonePropertyContent( WizardPage owner )
        {
            UpdateZoneWizardPage subComponent = new UpdateZoneWizardPage();

            // Value, ZonePath, PropertyUpdateType and Duration all bind TwoWay, so the editor
            // writes straight into the ZonePropertyUpdateValueAction.
            BindingOperations.SetBinding( subComponent,
                                          UpdateZoneWizardPage.ValueProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Value" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            BindingOperations.SetBinding( subComponent,
                                          UpdateZoneWizardPage.ZonePathProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.ZonePath" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            BindingOperations.SetBinding( subComponent,
                                          UpdateZoneWizardPage.PropertyUpdateTypeProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.PropertyUpdateType" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            BindingOperations.SetBinding( subComponent,
                                          UpdateZoneWizardPage.DurationProperty,
                                          new Binding 
                                                { 
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.Duration" ),
                                                    Mode = BindingMode.TwoWay
                                                } );

            // No Mode is given, so the direction follows CanContinueProperty's default. The
            // editor's IsValid then drives Continue without any requery.
            BindingOperations.SetBinding( owner, 
                                          WizardPage.CanContinueProperty, 
                                          new Binding 
                                                { 
                                                    Source = subComponent,
                                                    Path = new PropertyPath( UpdateZoneWizardPage.IsValidProperty )
                                                } );

            // The select-zone command is handled here because it needs RootZone and the owning
            // window, which the editor lacks.
            subComponent.CommandBindings.Add( new CommandBinding( UpdateZoneWizardPage.SelectZonePropertyCommand, 
                                                                  new ExecutedRoutedEventHandler( ExecuteSelectZoneProperty ), 
                                                                  new CanExecuteRoutedEventHandler( CanExecuteSelectZoneProperty ) ) );

            return subComponent;
        }

        private void CanExecuteSelectZoneProperty( object sender, CanExecuteRoutedEventArgs e )
        {
            // Zone selection is disabled until a root zone is supplied.
            e.CanExecute = RootZone != null;
        }

        private void ExecuteSelectZoneProperty( object sender, ExecutedRoutedEventArgs e )
        {
            BaseZone parentZone   = RootZone;
            // A new chooser window is created each time the command executes.
            var      chooseWindow = new SelectZonePropertyWindow();

            chooseWindow.RootZone = parentZone;
            // Owned by the wizard's current window, so it stays above that window while open.
            chooseWindow.Owner    = CurrentWindow;

            // ShowDialog blocks until the chooser closes. Only an explicit true result is used, so
            // a cancel or null result leaves the path as it was.
            bool? result = chooseWindow.ShowDialog();
            if( result.HasValue && result.Value )
            {
                // The sender is the element whose CommandBindings handled the command, which is
                // the editor this binding was added to.
                UpdateZoneWizardPage updateZoneWizard = sender as UpdateZoneWizardPage;
                if( updateZoneWizard != null )
                {
                    // Only a confirmed dialog changes the path, which flows to Action.ZonePath
                    // through the two-way binding.
                    updateZoneWizard.ZonePath = ZonePathResolver.GetZonePath( chooseWindow.SelectedZone, chooseWindow.SelectedProperty );
                }
            }
        }

        #endregion

        #region invoke script

        private FrameworkElement CreateInvokeScripContent()
        {
            StackPanel panel = new StackPanel();

            panel.Orientation = Orientation.Vertical;

            // create a source data item selection section in the wizard ...
            panel.Children.Add( new TextBlock { Text = ControlResources.SourceScriptItem } );
            var destDockPanel = new DockPanel { Margin = new Thickness( 2 ) };
            panel.Children.Add( destDockPanel );

            var sourceItemSelectButton = new Button { MinWidth = 25, Height = 25, Content = "..." };
            DockPanel.SetDock( sourceItemSelectButton, Dock.Right );
            sourceItemSelectButton.Click += new RoutedEventHandler( sourceItemButton1_Click );
            destDockPanel.Children.Add( sourceItemSelectButton );

            // Read-only, so the script can only be chosen through the file dialog and no path
            // handler is attached.
            var sourcePipePathTextBox = new TextBox { IsReadOnly = true, ContextMenu = _customContextMenuForTextBox };

            // OneWay onto a read-only box, so the displayed script reference never feeds back into
            // the action.
            BindingOperations.SetBinding( sourcePipePathTextBox,
                                          TextBox.TextProperty,
                                          new Binding
                                                {
                                                    Source = this,
                                                    Path = new PropertyPath( "Action.DataReference" ),
                                                    Mode = BindingMode.OneWay
                                                } );

            destDockPanel.Children.Add( sourcePipePathTextBox );
            sourcePipePathTextBox.Style = ActionTemplateSelector.GetTextBoxAutoToolTipStyle();

            return panel;
        }

        private void sourceItemButton1_Click( object sender, RoutedEventArgs e )
        {
            InvokeScriptAction action = Action as InvokeScriptAction;
            if( action != null )
            {
                ValueReference newDataSource;
                // Accepts only path pointers to data items whose system metadata has an
                // "Extension" of "script", in any case.
                Predicate<IDataReference> itemPredicate = ( p ) =>
                {
                    // Rejects nulls at each level before reading the pointer type, and rejects any
                    // pointer type other than Path.
                    if( p == null || p.Pointer == null || p.Pointer.Type != PointerType.Path )
                    {
                        return false;
                    }

                    // Items that are not BackboneDataItem are rejected, since SystemMetadata is
                    // read from that class.
                    BackboneDataItem item = p.GetDataItem() as BackboneDataItem;
                    if( item == null )
                    {
                        return false;
                    }

                    MetaDataField ext;
                    if( item.SystemMetadata.TryGetValue( "Extension", out ext ) && ext != null )
                    {
                        // A non-string metadata value becomes null, and comparing null with
                        // "script" does not give zero, so such an item is rejected.
                        string value = ext.Value as string;
                        if( string.Compare( value, "script", StringComparison.InvariantCultureIgnoreCase ) == 0 )
                        {
                            return true;
                        }
                    }

                    return false;
                };

                // Goes through the script file selector rather than the data selector, starting at
                // the current script or at the remembered location.
                if( TryGetBackboneScriptItemPointer( action.DataReference, itemPredicate, out newDataSource ) )
                {
                    action.DataReference = newDataSource;

                    // requery after Command has been carried out
                    Dispatcher.BeginInvoke( DispatcherPriority.DataBind, new InvokeMethodCallback( RequeryInvokeScriptActionCanContinue ) );
                }
            }
        }

        private void RequeryInvokeScriptActionCanContinue()
        {
            InvokeScriptAction action = Action as InvokeScriptAction;
            if( action != null )
            {
                // Only a chosen script reference is required to continue.
                _invokeScripWizardPage.CanContinue = ( action.DataReference != null );
            }
        }

        #endregion

        #endregion

        #region Helper methods

        private void OnPropertyChanged( string propertyName )
        {
            // With no handler attached, there is nothing to raise.
            if( _PropertyChanged != null )
            {
                _PropertyChanged( this, new PropertyChangedEventArgs( propertyName ) );
            }
        }

        /// <summary>
        /// Returns the dialog result; the out reference is null when the chosen reference is not a
        /// ValueReference even if the dialog succeeded.
        /// </summary>
        private bool TryGetBackboneItemPointer( IDataReference currentReference, Predicate<IDataReference> dataPointerPredicate, out ValueReference newReference2 )
        {
            IDataReference newReference;
            bool result = Dialogs.SelectData( currentReference, dataPointerPredicate, out newReference, false );

            // For example, if the dialog returns true with a reference of another IDataReference
            // type, this method returns true and hands back null, which callers store as is.
            newReference2 = newReference as ValueReference;

            return ( result );
        }

        /// <summary>
        /// Opens the file selector with ScriptFilters and remembers a successful choice for later
        /// browses, in this and other wizard instances.
        /// </summary>
        private bool TryGetBackboneScriptItemPointer( IDataReference currentReference, Predicate<IDataReference> dataPointerPredicate, out ValueReference newReference2 )
        {
            IDataReference newReference;
            bool result;

            // With no current script, browsing starts from the last chosen script, or the default
            // scripts folder the first time.
            if( currentReference == null )
            {
                if( _lastScriptSelection == null )
                {
                    // DefaultDataServerPath supplies the scripts folder path used before any
                    // script has been chosen.
                    _lastScriptSelection = DataPathUtils.DefaultDataServerPath( DataPathUtils.DestinationType.Scripts );
                }

                // The remembered path string is resolved again each time, so it is interpreted
                // against the current connection.
                BackboneDataPointer pointer = CurrentConnection.ResolvePointer( _lastScriptSelection );
                ValueReference startReference = new ValueReference( CurrentConnection, pointer );

                result = Dialogs.SelectFile( "ScriptPath", startReference, ScriptFilters, out newReference );
            }
            else
            {
                // An existing script reference takes precedence over the remembered location.
                result = Dialogs.SelectFile( "ScriptPath", currentReference, ScriptFilters, out newReference );
            }

            newReference2 = newReference as ValueReference;

            // The remembered string changes only when the dialog succeeds with a ValueReference,
            // so cancelling keeps the previous location.
            if( result && newReference2 != null )
            {
                // Remembered in a static field, so the next wizard in this process opens at the
                // same place.
                _lastScriptSelection = newReference2.ToString();
            }

            return ( result );
        }

        /// <summary>
        /// General selector: path, system path or indexed list items, excluding the data and system
        /// root folders themselves and data sheet items; the comparisons ignore case.
        /// </summary>
        private bool TryGetBackboneItemPointer( IDataReference currentReference, out ValueReference newReference2 )
        {
            Predicate<IDataReference> itemPredicate = ( p ) =>
            {
                bool result = ( p != null && ( p.Pointer.Type == PointerType.Path ||
                                       p.Pointer.Type == PointerType.SystemPath ||
                                       p.Pointer.Type == PointerType.DataItemListIndexed ) );

                // Only Path pointers get the root and sheet checks; SystemPath and indexed list
                // pointers pass as soon as their type matches.
                if( result && p.Pointer.Type == PointerType.Path )
                {
                    // Both root paths are recomputed on every predicate call.
                    string dataRootPath   = DataPathUtils.DefaultDataServerPath( DataPathUtils.DestinationType.DataItems );
                    string systemRootPath = DataPathUtils.DefaultDataServerPath( DataPathUtils.DestinationType.SystemItems );
                    string path           = p.Pointer.Path;

                    // For example, a path equal to the data root in any letter case is refused,
                    // while items below it pass this test.
                    if( string.Compare( path, dataRootPath, StringComparison.OrdinalIgnoreCase ) == 0 )
                    {
                        result = false;
                    }
                    else if( string.Compare( path, systemRootPath, StringComparison.OrdinalIgnoreCase ) == 0 )
                    {
                        result = false;
                    }

                    if( result )
                    {
                        result = !IsSheetDataItem( p );
                    }
                }

                return ( result );
            };

            IDataReference newReference;
            bool selected = Dialogs.SelectData( currentReference, itemPredicate, out newReference, false );

            newReference2 = newReference as ValueReference;

            return ( selected );
        }

        /// <summary>
        /// True only for items of the data sheet type; null or non-backbone items count as not
        /// sheets.
        /// </summary>
        private bool IsSheetDataItem( IDataReference dataReference )
        {
            if( dataReference != null )
            {
                // The item is fetched through the reference each time the check runs, and its
                // DataType decides the result.
                BackboneDataItem item = dataReference.GetDataItem() as BackboneDataItem;
                if( item != null && item.DataType == BackboneDataType.DataSheetDataType )
                {
                    return ( true );
                }
            }

            return ( false );
        }

        #endregion

    }
}
