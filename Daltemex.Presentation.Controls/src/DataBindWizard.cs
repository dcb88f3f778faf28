using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Presentation.Controls.Animation;
using Daltemex.Presentation.Controls.Dialogs;
using Daltemex.Presentation.Controls.Dialogs.DataConverter;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Data.Converters;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// The wizard goes from choosing a source value, through an optional step choosing how to get a
    /// converter, to one of three converter editor pages. Every page is cached after it is first
    /// built.
    /// </summary>
    public class DataBindWizard : Wizard
    {
        #region member fields

        // the wizard pages created and cached to save reconstruction
        private WizardPage _SelectBackboneWizardPage;
        private WizardPage _SelectConverterEditorModeWizardPage;
        private WizardPage _ConverterEditorNewStaticWizardPage;
        private WizardPage _ConverterEditorExistingStaticWizardPage;
        private WizardPage _ConverterEditorLinkToWizardPage;

        private WizardPage _OLDDataConverterWizardPage;

        private LinkConverterViewModel linkviewModel;
        

        #endregion

        #region Prop DP

        /// <summary>
        /// Gets or sets whether this instance of the Wizard can animate
        /// </summary>
        public bool CanAnimate
        {
            get { return (bool)GetValue(CanAnimateProperty); }
            set { SetValue(CanAnimateProperty, value); }
        }

        /// <summary>
        /// Holds a value referencing a value
        /// </summary>
        public ValueReference SourceReference
        {
            get { return (ValueReference)GetValue(SourceReferenceProperty); }
            set { SetValue(SourceReferenceProperty, value); }
        }

        /// <summary>
        /// The DataSource the Wizard will use when manipulating <see cref="SourceReference"/>
        /// </summary>
        public IDataSource DataSource
        {
            get { return GetValue(DataSourceProperty) as IDataSource; }
            set { SetValue(DataSourceProperty, value); }
        }

        ///<summary>
        ///Gets or sets the PropertyUpdateType
        ///</summary>
        public PropertyUpdateType PropertyUpdateType
        {
            get { return (PropertyUpdateType)GetValue(PropertyUpdateTypeProperty); }
            set { SetValue(PropertyUpdateTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Duration
        /// </summary>
        public TimeSpan Duration
        {
            get { return (TimeSpan)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public bool UseDataConverter
        {
            get { return (bool)GetValue(UseDataConverterProperty); }
            set { SetValue(UseDataConverterProperty, value); }
        }


        /// <summary>
        /// Gets or sets the TargetType which the output of the chain of converters should evaluate to
        /// </summary>
        public Type TargetType
        {
            get { return (Type) GetValue(TargetTypeProperty); }
            set { SetValue(TargetTypeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the DataConverter chain selected by the wizard
        /// </summary>
        public IList<IValueConverter> SelectedConverters { get; private set; }

        /// <summary>
        /// Gets or sets a list of DataConverters that have been updated by the wizard
        /// </summary>
        public IList<IValueConverter> UpdatedConverters { get; private set;}

       /// <summary>
       /// Contains the Dialogs for the Wizard
       /// </summary>
        public IDialogManager Dialogs { get; set; }
        
        #endregion

        #region DP

        /// <summary>
        /// CanAnimate defaults to true. Duration defaults to one second, and PropertyUpdateType
        /// defaults to OnValueChange.
        /// </summary>
        public static readonly DependencyProperty CanAnimateProperty = DependencyProperty.Register("CanAnimate", typeof(bool), typeof(DataBindWizard), new UIPropertyMetadata(true));

        public static readonly DependencyProperty SourceReferenceProperty = DependencyProperty.Register("SourceReference", typeof(ValueReference), typeof(DataBindWizard), new UIPropertyMetadata(null, SourceReferencePropertyChanged));
        public static readonly DependencyProperty DataSourceProperty = DependencyProperty.Register("DataSource", typeof(IDataSource), typeof(DataBindWizard), new UIPropertyMetadata(null, DataSourcePropertyChanged));

        public static readonly DependencyProperty PropertyUpdateTypeProperty = DependencyProperty.Register("PropertyUpdateType", typeof(PropertyUpdateType), typeof(DataBindWizard), new UIPropertyMetadata(PropertyUpdateType.OnValueChange));
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(TimeSpan), typeof(DataBindWizard), new UIPropertyMetadata(TimeSpan.FromSeconds(1)));
        public static readonly DependencyProperty UseDataConverterProperty = DependencyProperty.Register("UseDataConverter", typeof(bool), typeof(DataBindWizard),new UIPropertyMetadata(false, UseDataConverterPropertyChanged));
        public static readonly DependencyProperty TargetTypeProperty = DependencyProperty.Register("TargetType", typeof(Type), typeof(DataBindWizard), new UIPropertyMetadata(null));

        #endregion

        #region Ctor
        /// <summary>
        /// Default ctor
        /// </summary>
        public DataBindWizard()
        {
            // Both lists are created once and handed by reference to the page view models, so they
            // must never be replaced.
            SelectedConverters = new List<IValueConverter>(1);
            UpdatedConverters = new List<IValueConverter>(1);
            
            // GetPanel
            Panel panel = ResourceHelper.Resources["DataBindPanel"] as Panel;

            // Need to ensure that there are both the StringToValueReferenceConverter and Validation Rule
            // in the wizard page panel resources. The wizard page panel resources is a type of hybrid resource
            // share in that the data may come from the 'source', ie. the file on disk OR from the cached resource
            // used for lightweight animation when loading a *.MainMenu/*.Page from a different location.
            // If we don't do this check, the page panel could end up with out of synch resources
            EnsureResourceUpdate(panel);

            // set the datacontext
            panel.DataContext = this;

            // WizardPage for select backbone no need to rebuild so create here
            _SelectBackboneWizardPage = new WizardPage();
            _SelectBackboneWizardPage.Title = Properties.Resources.CreateDataBinding;
            _SelectBackboneWizardPage.Header = Properties.Resources.SelectDataBindSource;
            _SelectBackboneWizardPage.Content = panel;
            // The first page starts with Done only; UseDataConverter switches it to offer Next
            // instead.
            _SelectBackboneWizardPage.HasNext = false;
            _SelectBackboneWizardPage.HasDone = true;
            _SelectBackboneWizardPage.HasCancel = true;
            // Next is resolved lazily, so the converter pages are built only if the user asks for
            // a lookup step.
            _SelectBackboneWizardPage.Next = GetConverterEditorModeSelectorPage;

            FirstPage = _SelectBackboneWizardPage;
        }

        #endregion

        #region Implementation

        #region implementation (override)

        /// <summary>
        /// Called when the parent window has changed.
        /// </summary>
        /// <param name="newWindow"></param>
        /// <param name="oldWindow"></param>
        protected override void OnWindowChanged(Window newWindow, Window oldWindow)
        {
            // if there is an old window, unhook up the commands
            if (oldWindow != null)
            {
                // ToList copies the matches first, because removing bindings while enumerating the
                // live collection would invalidate the enumeration.
                var commandBindings = ((IEnumerable)oldWindow.CommandBindings).Cast<CommandBinding>().Where(c => c.Command == DialogCommands.SelectData).ToList();
                foreach (var commandBinding in commandBindings)
                {
                    oldWindow.CommandBindings.Remove(commandBinding);
                }
            }
            // if we have a newWindow, hook up the commands
            if (newWindow != null)
            {
                // The wizard is attached each time its window changes, so the old binding is
                // removed above to avoid duplicate SelectData handlers.
                newWindow.CommandBindings.Add(new CommandBinding(DialogCommands.SelectData, ExecuteSelectData));
            }

            // need to do clean up on exiting wizard in case wizard not completed
            if (oldWindow != null && newWindow == null)
            {
                CleanUpOnExit();
            }
        }

        /// <summary>
        /// Ensure that the data source specific resources are up to date
        /// </summary>
        /// <param name="content">The content to which we need to ensure the resource updates on</param>
        /// <remarks>The reason for this method, is that is that the resources need to
        /// be smart enough to update when the datsource changes, BUT we could have in memory animation resources
        /// (i.e for lightweight panel loading) out of synch. This method looks up the converter and validation rule
        /// in the resources and, where present, updates them for the current datasource.
        /// Without a datasource, the validation rule is cleared.
        ///</remarks>
        private void EnsureResourceUpdate(FrameworkElement content)
        {
            // can't do anything without content
            if (content == null)
                return;

            // get resources
            var converter = content.Resources["StringToValueReferenceConverter"] as StringToValueReferenceConverter;
            var rule = content.Resources["StringToValueReferenceValidationRule"] as StringToValueReferenceValidationRule;

            if (converter != null)
                converter.DataSource = DataSource;

            if (rule != null)
            {
                // Without a data source the rule cannot resolve pointers, so it is cleared instead
                // of being left pointing at the old source.
                if (DataSource != null)
                    rule.ValidationRule = GetSelectDataPointerFunc();
                else
                    rule.ValidationRule = null;
            }
        }

        private Func<IDataPointer, IDataSource, bool> GetSelectDataPointerFunc()
        {
            Func<IDataPointer, IDataSource, bool> func =
                (pointer, dataSource) =>
                {
                    bool outvalue = false;
                    if (dataSource == null || pointer == null)
                    {
                        outvalue = false;
                    }
                    else if (pointer.Type == PointerType.MethodResult || pointer.Type == PointerType.RequestResult)
                    {
                         outvalue = false; 
                    }
                    // otherwise check the pointer to see if it is a backbonedata item
                    else
                    {
                        // ok, so we need to get the type of the datasource at the pointer of the hint type
                        var value = dataSource[pointer] as BackboneData;
                        // Only backbone data that is not a data sheet can be bound; a missing
                        // value or a data sheet both fail.
                        outvalue = value != null && value.DataType != BackboneDataType.DataSheetDataType;
                    }

                    // Running the rule also sets CanContinue on the first page as a side effect,
                    // so every validation pass enables or disables the Done/Next button.
                    if (this._SelectBackboneWizardPage != null)
                    {
                        _SelectBackboneWizardPage.CanContinue = outvalue;
                    }
                    return outvalue;
                };
            return func;
        }

        private Predicate<IDataReference> GetSelectDataValidationPredicate()
        {
            Predicate<IDataReference> predicate = dataReference =>
            {
                if (dataReference == null)
                {
                    return false;
                }
                // get the pointer
                IDataPointer pointer = dataReference.Pointer;
                // The pointer is used without a null check, so a reference with a null Pointer
                // throws here, unlike the rule above, which returns false for it.
                if (pointer.Type == PointerType.MethodResult || pointer.Type == PointerType.RequestResult)
                {
                    return false;
                }
                // otherwise check the pointer to see if it is a backbonedata item
                var value = dataReference.DataSource[pointer] as BackboneData;
                return value != null && value.DataType != BackboneDataType.DataSheetDataType;
            };
            return predicate;
        }

        #endregion

        #region DP event handlers

        /// <summary>
        /// Event handler for the UseDataConverter Property
        /// </summary>
        /// <param name="d">DependencyObject which contains the UseDataConverterProperty</param>
        /// <param name="e">The type of DependencyPropertyChanged event which triggered this handler</param>
        private static void UseDataConverterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataBindWizard wiz = d as DataBindWizard;
            bool value = (bool)e.NewValue;
            // This assumes the first page already exists; the constructor creates it, so the
            // handler only runs safely once construction has reached that point. With a lookup
            // step the first page offers Next, and without one it offers Done.
            wiz._SelectBackboneWizardPage.HasNext = value;
            wiz._SelectBackboneWizardPage.HasDone = !value;
        }

        /// <summary>
        /// Delegate method for the DataSource
        /// </summary>
        /// <param name="d">The dependency object</param>
        /// <param name="e">The DependencyPropertyChangedEventArgs</param>
        private static void DataSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataBindWizard wiz = d as DataBindWizard;
            // DataSource can change before the first page exists, so the resources are refreshed
            // only when the page and its panel are there.
            if (wiz != null && wiz._SelectBackboneWizardPage != null)
            {
                // ensure resources updated, in case resource has not already been updated
                wiz.EnsureResourceUpdate(wiz._SelectBackboneWizardPage.Content as FrameworkElement);
            }
        }

        private static void SourceReferencePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            DataBindWizard wiz = d as DataBindWizard;
            // The first page can continue only once a source value has been chosen; a null
            // reference disables it.
            wiz._SelectBackboneWizardPage.CanContinue = e.NewValue != null;
        }


        #endregion

        /// <summary>
        /// Executes the SelectData command, which shows the Select Data dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ExecuteSelectData(object sender, ExecutedRoutedEventArgs e)
        {
            IDataReference newDataReference;
            Predicate<IDataReference> validate = GetSelectDataValidationPredicate();
            // The predicate rejects the same pointers as the panel's validation rule, so the
            // dialog and typed input accept the same sources.
            if (Dialogs.SelectData(SourceReference, validate, out newDataReference, true))
            {
                // A reference that is not a ValueReference becomes null here, which also disables
                // Continue through SourceReferencePropertyChanged.
                SourceReference = newDataReference as ValueReference;
            }
        }

        private WizardPage GetConverterEditorModeSelectorPage(WizardPage source, object parameter)
        {
            // The selector page and its view model are built once per window (CleanUpOnExit drops
            // them); later visits reuse the same page and its previous choice.
            if (_SelectConverterEditorModeWizardPage != null) return _SelectConverterEditorModeWizardPage;
                    
            // The view model shares the SelectedConverters list, so it sees the chain this wizard
            // exposes to callers.
            var vm = new ConverterEditModeSelectorViewModel(SelectedConverters);
            ConverterEditorModeSelector selector = new ConverterEditorModeSelector();
            selector.DataContext = vm;

            _SelectConverterEditorModeWizardPage = new WizardPage();
            _SelectConverterEditorModeWizardPage.Title = Properties.Resources.CreateDataBinding;
            _SelectConverterEditorModeWizardPage.Header = Daltemex.Presentation.Controls.Dialogs.DataConverter.Resources.ConverterEditorModeSelectorPageTitle;
            _SelectConverterEditorModeWizardPage.Content = selector;
            _SelectConverterEditorModeWizardPage.HasNext = true;
            _SelectConverterEditorModeWizardPage.HasDone = false;
            _SelectConverterEditorModeWizardPage.HasCancel = true;
            _SelectConverterEditorModeWizardPage.CanContinue = true;
            _SelectConverterEditorModeWizardPage.Previous = (s) => _SelectBackboneWizardPage;
            _SelectConverterEditorModeWizardPage.Next = OnNextOnConverterEditModeSelector;

            return _SelectConverterEditorModeWizardPage;
        }

        private WizardPage OnNextOnConverterEditModeSelector(WizardPage source, object parameter)
        {
            WizardPage nextPage = null;
            ConverterEditModeSelectorViewModel vm = (source.Content as FrameworkElement).DataContext as ConverterEditModeSelectorViewModel;
            if (vm != null)
            {
                nextPage = GetNextConverterEditorPage(vm);
            }
            return nextPage;
        }

        private WizardPage GetNextConverterEditorPage(ConverterEditModeSelectorViewModel vm)
        {
            WizardPage nextPage = null;

            var newConverter = vm.NewConverter;
            var extConverter = vm.ExistingConverter as ExternalFileConverter;
            var lookUp = vm.ExistingConverter as LookUpConverter;

            switch (vm.CurrentEditMode)
            {
                // A new copy goes to the new static page. Because that page is cached, the
                // converter argument has no effect after the first visit.
                case ConverterEditMode.NewCopyFrom:
                    nextPage = GetNewStaticLookupConverterEditorPage(newConverter as LookUpConverter);
                    break;
                case ConverterEditMode.LinkFrom:
                    nextPage = GetLinkToConverterEditorPage(newConverter as ExternalFileConverter);
                    break;
                // An existing converter that is neither an external file nor a lookup table gives
                // no next page, so the wizard stays where it is.
                case ConverterEditMode.Existing:
                    if (extConverter != null)
                    {//LinkTo
                        nextPage = GetLinkToConverterEditorPage(extConverter);
                    }
                    else if(lookUp != null)
                    {
                        nextPage = GetExistingStaticLookupConverterEditorPage(lookUp);
                    }
                    break;
            }
            return nextPage;
        }

        private WizardPage GetLinkToConverterEditorPage(ExternalFileConverter converter)
        {
            
            if (_ConverterEditorLinkToWizardPage == null)
            {
                var linkToPage = new WizardPage();
                linkToPage.Title = Daltemex.Presentation.Controls.Properties.Resources.CreateDataBinding;
                linkToPage.Header = Daltemex.Presentation.Controls.Properties.Resources.DefineLinkLookupConverterTable;

                // The page is cached the first time it is built, so the converter passed on later
                // calls is ignored; whichever converter was used first stays bound to the page.
                if (converter.LoadedConverter == null)
                {                    
                    IDataReference pointer;
                    if (Dialogs.SelectConverter(null, out pointer, false))
                    {
                        var valuePointer = ((pointer as ValueReference));
                        if (valuePointer != null)
                        {
                            ExternalFileConverter t = new ExternalFileConverter { ExternalFile = valuePointer };

                            // A file that was chosen but cannot be loaded leaves the original
                            // converter in place, so the page is still built below with
                            // CanContinue false.
                            if (t.LoadedConverter == null)
                            {this.Dialogs.ShowMessageBox(Daltemex.Presentation.Controls.Properties.Resources.UnableToReadConverterFile, Daltemex.Presentation.Controls.Properties.Resources.InvalidConverter, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);}
                            else
                                converter = t;
                        }
                    }
                    else
                    {
                        // Returning null stalls the wizard on the mode selector page, so the user
                        // has to pick a file or cancel; the link page is not cached in this case
                        // and will be built again on the next attempt.
                        return null; //will stall the wizard, forcing the user to cancel or ok select to continue 
                    }
                }
                linkviewModel = new LinkConverterViewModel(converter, UpdatedConverters);
                linkviewModel.Dialogs = this.Dialogs;
                var linkTo = new LinkConverterPage(linkviewModel);
                linkToPage.Content = linkTo;
                linkToPage.HasNext = false;
                linkToPage.HasDone = true;
                linkToPage.HasCancel = true;
                linkToPage.CanContinue = converter.LoadedConverter != null;
                linkToPage.Previous = (s) => _SelectConverterEditorModeWizardPage;

                _ConverterEditorLinkToWizardPage = linkToPage;
                // This subscription is removed again in CleanUpOnExit; it keeps the Done button in
                // step with the link view model's completion state.
                linkviewModel.Completed += CanContinueChange;
            }
            return _ConverterEditorLinkToWizardPage;
        }

        private void CanContinueChange(object sender, CanContinueEventArgs e)
        {
            // This runs only once the link page exists, because the handler is attached after the
            // page field is set.
            _ConverterEditorLinkToWizardPage.CanContinue = e.CanContinue;
        }

        private WizardPage GetNewStaticLookupConverterEditorPage(LookUpConverter converter)
        {
            if (_ConverterEditorNewStaticWizardPage == null)
            {
                var page = new StaticConverterPage();
               // A new table starts from the chosen converter, while edits to it are recorded in
               // UpdatedConverters.
               var source = new List<IValueConverter>();
               if (converter != null)
                   source.Add(converter);
               var vm = new StaticConverterViewModel(TargetType, source, UpdatedConverters, this.Dialogs, false, false);                                    

                vm.View = page;
                page.DataContext = vm;
                _ConverterEditorNewStaticWizardPage = new WizardPage();
                _ConverterEditorNewStaticWizardPage.Title = Properties.Resources.CreateDataBinding;
                _ConverterEditorNewStaticWizardPage.Header = Properties.Resources.DefineLookupConverterTable;
                _ConverterEditorNewStaticWizardPage.Content = page;

                _ConverterEditorNewStaticWizardPage.HasNext = false;
                _ConverterEditorNewStaticWizardPage.HasDone = true;
                _ConverterEditorNewStaticWizardPage.HasCancel = true;
                _ConverterEditorNewStaticWizardPage.CanContinue = true;
                _ConverterEditorNewStaticWizardPage.Previous = (s) => _SelectConverterEditorModeWizardPage;
            }
            return _ConverterEditorNewStaticWizardPage;
        }

        private WizardPage GetExistingStaticLookupConverterEditorPage(LookUpConverter converter)
        {
            if (_ConverterEditorExistingStaticWizardPage == null)
            {
                var page = new StaticConverterPage();

                // Unlike the new table page, this one edits the shared SelectedConverters chain in
                // place.
                var vm = new StaticConverterViewModel(TargetType,SelectedConverters,UpdatedConverters, this.Dialogs, false, false);     
                                    
                vm.View = page;
                page.DataContext = vm;

                _ConverterEditorExistingStaticWizardPage = new WizardPage();
                _ConverterEditorExistingStaticWizardPage.Title = Properties.Resources.CreateDataBinding;
                _ConverterEditorExistingStaticWizardPage.Header = Properties.Resources.DefineLookupConverterTable;
                _ConverterEditorExistingStaticWizardPage.Content = page;

                _ConverterEditorExistingStaticWizardPage.HasNext = false;
                _ConverterEditorExistingStaticWizardPage.HasDone = true;
                _ConverterEditorExistingStaticWizardPage.HasCancel = true;
                _ConverterEditorExistingStaticWizardPage.CanContinue = true;
                _ConverterEditorExistingStaticWizardPage.Previous = (s) => _SelectConverterEditorModeWizardPage;
            }
            return _ConverterEditorExistingStaticWizardPage;
        }

        private void CleanUpOnExit()
        {
            //remove static page's link to previous page i.e. the LinkTo, NewStatic and ExistingStatic pages all point back
            //to the Converter Editor Selector page - this then removes the links from the selector page itself
            if (_SelectConverterEditorModeWizardPage != null)
            {
                // Clearing Next and Previous breaks the page links, which point back to the
                // selector page, so the cached pages can be released.
                _SelectConverterEditorModeWizardPage.Next = null; 
                _SelectConverterEditorModeWizardPage.Previous = null;
                var cMode = _SelectConverterEditorModeWizardPage.Content as ConverterEditorModeSelector;
                if (cMode != null)
                {
                    var cVm = cMode.DataContext as ConverterEditModeSelectorViewModel;
                    // The DataContext is cleared before the view model is closed, so the view no
                    // longer binds to a closed view model.
                    cMode.DataContext = null;
                    if (cVm != null)
                    {
                        cVm.Close();
                    }
                }
                _SelectConverterEditorModeWizardPage = null;
                
                // Only the link page subscribes, so this is the only handler to detach here. It
                // sits inside the selector check because the link page can only be reached through
                // the selector.
                if (linkviewModel != null)
                {
                    linkviewModel.Completed -= CanContinueChange;
                    linkviewModel = null;
                    _ConverterEditorLinkToWizardPage = null;
                }    
            }
        }
    
    #endregion Implementation
}
}
