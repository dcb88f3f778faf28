/*
 * Backs a references dialog. It copies the ReferenceItem entries that a ReferenceResultModel
 * places in its three collections into this class's own ObservableCollections, using
 * CollectionChanged handlers. A lookup clears the local lists and calls the model's
 * LookupReferences. The model then fills its collections and the handlers copy each added item
 * across. A DispatcherTimer checks the clipboard every 500 ms to decide whether paste is
 * available. Splitter positions are stored as integers through the model's BachelorModeService.
 * Close stops the timer, unhooks every model event and drops the model, which can be done more
 * than once.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Daltemex.BackboneShared.Data;
using Daltemex.Controls.BaseFormHelper;
using Daltemex.Controls.Commands;
using Daltemex.Module;

namespace Daltemex.Controls.Dialogs
{
    public sealed class ReferenceResultViewModel : INotifyPropertyChanged
    {
        #region Public events

        /// <summary>
        /// Explicit accessors route subscriptions to the private _propertyChanged event, which
        /// OnPropertyChanged invokes directly.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        private event PropertyChangedEventHandler _propertyChanged;

        #endregion Public events

        #region Public properties

        /// <summary>
        /// The constructor creates this instance once and the setter is private, so bindings keep
        /// the same collection. It is filled only by BeignUsedByCollection_CollectionChanged and
        /// emptied by ClearCollections.
        /// </summary>
        public ObservableCollection<ReferenceItem> BeignUsed
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns null after Close, because Close clears _modelReference.
        /// </summary>
        public ReferenceResultModel ModelReference
        {
            get
            {
                return _modelReference;
            }
        }

        public ObservableCollection<ReferenceItem> NotBeignUsed
        {
            get;
            private set;
        }

        /// <summary>
        /// Mirrors the model's ItemReferencesCollection. Unlike the other two lists, it is updated
        /// even while _blockCollectionChanged is true.
        /// </summary>
        public ObservableCollection<ReferenceItem> ItemReferences
        {
            get;
            private set;
        }

        #endregion Public properties

        #region Commands

        /// <summary>
        /// Sets the DelegateCommand or auto-generated command method that will be invoked
        /// when BackCommand is invoked.
        /// </summary>
        public ICommand BackCommand
        {
            set
            {
                if (_commandBack != value)
                {
                    // The `as` cast stores null for any ICommand that is not a
                    // DelegateCommand<object>. The getter then returns null, and
                    // RaiseCanExecuteChanged skips that command.
                    _commandBack = value as DelegateCommand<object>;
                    OnPropertyChanged("BackCommand");
                }
            }
            get
            {
                return _commandBack;
            }
        }

        /// <summary>
        /// Position of splitter.
        /// </summary>
        public double SplitterHorizontalPos
        {
            get
            {
                double defaultHorizontalPos = 300.0;

                // The setting is held as an int, so the 300.0 default is passed as 300. A stored
                // value of 312 reads back as 312.0.
                return GetUserSavedSetting("SplitterHorizontalPos", (int)defaultHorizontalPos);
            }

            set
            {
                // Compares against the stored, truncated value. Setting 312.7 saves 312, so
                // setting 312.7 again still differs, saves again and raises PropertyChanged again.
                if (SplitterHorizontalPos != value)
                {
                    SaveUserSetting("SplitterHorizontalPos", (int)value);
                    OnPropertyChanged("SplitterHorizontalPos");
                }
            }
        }

        /// <summary>
        /// Position of splitter.
        /// </summary>
        public double SplitterVerticalPos
        {
            get
            {
                double defaultVerticalPos = 350.0;

                // Same int storage as the horizontal splitter, with a default of 350.
                return GetUserSavedSetting("SplitterVerticalPos", (int)defaultVerticalPos);
            }

            set
            {
                if (SplitterVerticalPos != value)
                {
                    SaveUserSetting("SplitterVerticalPos", (int)value);
                    OnPropertyChanged("SplitterVerticalPos");
                }
            }
        }

        /// <summary>
        /// Sets the DelegateCommand or auto-generated command method that will be invoked
        /// when CopyLocationCommand is invoked.
        /// </summary>
        public ICommand CopyLocationCommand
        {
            set
            {
                if (_commandCopyLocation != value)
                {
                    _commandCopyLocation = value as DelegateCommand<object>;
                    OnPropertyChanged("LocateCommand");
                }
            }
            get
            {
                return _commandCopyLocation;
            }
        }

        public List<string> LookupItemLocators
        {
            get
            {
                return _lookupItemLocators;
            }

            set
            {
                // A null list and the list already held are both ignored. Any other list is stored
                // and the refresh command is told to re-query, but no PropertyChanged is raised.
                if (value != null && _lookupItemLocators != value)
                {
                    _lookupItemLocators = value;
                    UpdateRefreshCommand(true);
                }
            }
        }

        /// <summary>
        /// Sets the DelegateCommand or auto-generated command method that will be invoked
        /// when OpenCommand is invoked.
        /// </summary>
        public ICommand OpenCommand
        {
            set
            {
                if (_commandOpen != value)
                {
                    _commandOpen = value as DelegateCommand<object>;
                    OnPropertyChanged("OpenCommand");
                }
            }
            get
            {
                return _commandOpen;
            }
        }

        /// <summary>
        /// Close sets this back to null.
        /// </summary>
        public Window Owner { get; set; }

        /// <summary>
        /// Sets the DelegateCommand or auto-generated command method that will be invoked
        /// when PasteCommand is invoked.
        /// </summary>
        public ICommand PasteCommand
        {
            set
            {
                if (_commandPaste != value)
                {
                    _commandPaste = value as DelegateCommand<object>;
                    OnPropertyChanged("PasteCommand");
                }
            }
            get
            {
                return _commandPaste;
            }
        }

        /// <summary>
        /// Sets the DelegateCommand or auto-generated command method that will be invoked
        /// when RefreshCommand is invoked.
        /// </summary>
        public ICommand RefreshCommand
        {
            set
            {
                if (_commandRefresh != value)
                {
                    _commandRefresh = value as DelegateCommand<object>;
                    OnPropertyChanged("RefreshCommand");
                }
            }

            get
            {
                return _commandRefresh;
            }
        }

        public ICommand RelationshipsCommand
        {
            get
            {
                return _commandRelationships;
            }

            set
            {
                if (_commandRelationships != value)
                {
                    _commandRelationships = value as DelegateCommand<object>;
                    OnPropertyChanged("RelationshipsCommand");
                }
            }
        }

        public string RelationshipDescription { get; private set; }

        #endregion Commands

        #region Fields

        /// <summary>
        /// Indicates whether or not clipboard has valid contents.
        /// </summary>
        private bool _clipboardPathAvailable = true;

        /// <summary>
        /// Indicates whether or not the input editbox has valid text.
        /// </summary>
        private bool _locatorPathAvailable = true;

        #endregion Fields

        #region Constructors

        public ReferenceResultViewModel(AddInBase studioModuleReference, ReferenceResultModel model)
        {
            // Both arguments are required; the model is used right away for event hooks and for
            // the relationships command.
            if (studioModuleReference == null)
                throw new ArgumentNullException("studioModuleReference");
            if (model == null)
                throw new ArgumentNullException("model");

            _studioModuleReference = studioModuleReference;
            _modelReference = model;

            // Create the timer

            _clipboardTimer = new System.Windows.Threading.DispatcherTimer();

            // A DispatcherTimer ticks on the dispatcher of the thread that created it. The
            // clipboard reads in the tick therefore run on the constructing thread, which must be
            // able to use the clipboard. The interval is 0 h 0 m 0 s 500 ms.
            _clipboardTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _clipboardTimer.Tick += _clipboardTimer_Tick;
            // Polling starts at once, but each tick does nothing while _commandPaste is null.
            _clipboardTimer.Start();

            _blockCollectionChanged = false;
            BeignUsed = new ObservableCollection<ReferenceItem>();
            NotBeignUsed = new ObservableCollection<ReferenceItem>();
            ItemReferences = new ObservableCollection<ReferenceItem>();
            _all_withouth_Ref = false;
            _all_with_Ref = false;

            // These subscriptions let the model reach this object until Close removes them. Items
            // only appear locally when the model raises these events.
            _modelReference.NotBeignUsedCollection.CollectionChanged += NotBeignUsedByCollection_CollectionChanged;
            _modelReference.BeignUsedCollection.CollectionChanged += BeignUsedByCollection_CollectionChanged;

            _modelReference.ItemReferencesCollection.CollectionChanged += ItemReferencesCollection_CollectionChanged;
            _modelReference.WorkingLocatorImagePropertyChanged += WorkingLocatorImagePropertyChanged;
            // Runs last because the relationships command reads _modelReference.DataServer, which
            // needs the model assigned above.
            WireupViewModelCommands();
        }

        #endregion Constructors

        #region Public methods

        /// <summary>
        /// While true, changes to the model's BeignUsed and NotBeignUsed collections, including
        /// Reset, are not copied. The local lists can then keep items the model has dropped.
        /// </summary>
        public bool _blockCollectionChanged;

        /// <summary>
        /// Safe to call twice in the sense that a second call finds the model null and only stops
        /// the already stopped timer and clears the empty lists.
        /// </summary>
        public void Close()
        {
            Owner = null;

            // Stopping the timer first means no clipboard tick runs while the rest of the teardown
            // is under way.
            _clipboardTimer.Stop();
            _clipboardTimer.Tick -= _clipboardTimer_Tick;

            ClearCollections();

            if (_modelReference != null)
            {
                // The handlers are still attached while the model closes, so any change it raises
                // on its collections still reaches them.
                _modelReference.Close();

                _modelReference.NotBeignUsedCollection.CollectionChanged -= NotBeignUsedByCollection_CollectionChanged;
                _modelReference.BeignUsedCollection.CollectionChanged -= BeignUsedByCollection_CollectionChanged;
                _modelReference.ItemReferencesCollection.CollectionChanged -= ItemReferencesCollection_CollectionChanged;

                _modelReference.WorkingLocatorImagePropertyChanged -= WorkingLocatorImagePropertyChanged;

                _modelReference = null;
            }
        }

        /// <summary>
        /// Falls back to defaultValue once Close has cleared the model; SaveUserSetting likewise
        /// does nothing then.
        /// </summary>
        public int GetUserSavedSetting(string setting, int defaultValue)
        {
            if (_modelReference != null)
                return _modelReference.BachelorModeService.GetValue(setting, defaultValue);
            return defaultValue;
        }

        public void BuildReferencesCollection(ReferenceItem selectedRefItem)
        {
            // Dereferences the model without a null check, so it must only be called before Close.
            // The model's new items reach ItemReferences through
            // ItemReferencesCollection_CollectionChanged.
            _modelReference.UpdateItemReferences(selectedRefItem);
        }

        public void LookupItem(List<string> value, bool updateHistory)
        {
            // Going through the property re-queries the refresh command when the list is new. The
            // direct field assignment below then stores the value even when it is null, which the
            // setter would have ignored. For example, passing null leaves the command alone, sets
            // the field to null and hands null to the model's lookup.
            LookupItemLocators = value;

            _lookupItemLocators = value;
            DoLocatorLookUp(value);
        }

        /// <summary>
        /// Asks every assigned command to re-query CanExecute. It then raises change notices for
        /// four history-related names so that bindings read them again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (_commandRelationships != null)
                _commandRelationships.RaiseCanExecuteChanged();

            if (_commandOpen != null)
                _commandOpen.RaiseCanExecuteChanged();

            if (_commandCopyLocation != null)
                _commandCopyLocation.RaiseCanExecuteChanged();

            if (_commandNewRelationshipDialog != null)
                _commandNewRelationshipDialog.RaiseCanExecuteChanged();

            if (_commandBack != null)
                _commandBack.RaiseCanExecuteChanged();

            if (_commandForward != null)
                _commandForward.RaiseCanExecuteChanged();

            if (_commandPaste != null)
                _commandPaste.RaiseCanExecuteChanged();

            OnPropertyChanged("IsForwardItemsAvailable");
            OnPropertyChanged("IsBackItemsAvailable");
            OnPropertyChanged("ForwardItems");
            OnPropertyChanged("BackwardItems");
        }

        public void SaveUserSetting(string item, int value)
        {
            if (_modelReference != null)
                _modelReference.BachelorModeService.SetValue(item, value);
        }

        public void UpdateLocator(List<string> locators)
        {
            LookupItemLocators = locators;
        }

        public void UpdateRefreshCommand(bool force)
        {
            // With force false it acts only when validity differs from the cached flag. The flag
            // starts true and LookupItemLocatorIsValid returns true, so in practice only forced
            // calls raise CanExecuteChanged.
            if (force || _locatorPathAvailable != LookupItemLocatorIsValid())
            {
                _locatorPathAvailable = LookupItemLocatorIsValid();
                if (_commandRefresh != null)
                    _commandRefresh.RaiseCanExecuteChanged();
            }
        }

        #endregion Public methods

        #region Private methods

        private void AddListItem(ObservableCollection<string> list, string locator)
        {
            list.Insert(0, locator);
        }

        private void AdjustUsingAndUsedByLabels()
        {
        }

        private void ClearCollections()
        {
            // Clearing the local lists raises Reset on each of them, so bound views empty before
            // new results arrive.
            BeignUsed.Clear();
            NotBeignUsed.Clear();
            ItemReferences.Clear();
            OnPropertyChanged("BeignUseds");
            OnPropertyChanged("NotBeignUseds");
        }

        private void DoLocatorLookUp(List<string> value)
        {
            // Emptying first keeps a previous lookup's results from mixing with the items the
            // model adds for this one.
            ClearCollections();

            // After Close the model lookup is skipped, but the locators are still recorded below.
            if (_modelReference != null)
                _modelReference.LookupReferences(value);

            _lastLookupItemLocators = value;

            OnPropertyChanged("LookupItemReference");
            OnPropertyChanged("LookupItemLocator");
        }

        /// <summary>
        /// Returns true for every input, so _locatorPathAvailable never becomes false.
        /// </summary>
        private bool LookupItemLocatorIsValid()
        {
            // Make sure locator is good.
            return true;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (_propertyChanged != null)
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Static and given the view model explicitly. It acts only when the parameter is a
        /// StandardGridControl whose selected item is a ReferenceItem. It then runs a fresh lookup
        /// on a one-element list holding that item's Locator.
        /// </summary>
        private static void OpenRelationShips(object a, ReferenceResultViewModel viewModel)
        {
            var ctrl = a as StandardGrid.StandardGridControl;

            if (ctrl != null && ctrl.SelectedItem != null)
            {
                var item = ctrl.SelectedItem as ReferenceItem;

                if (item != null)
                {
                    var locators = new List<string>();
                    locators.Add(item.Locator);
                    viewModel.LookupItem(locators, true);
                }
            }
        }

        private void NotBeignUsedByCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (!_blockCollectionChanged)
            {
                // A Reset on the model collection empties the local list and stops there, because
                // NewItems is null for a Reset.
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    NotBeignUsed.Clear();
                    return;
                }

                // Only Reset and added items are copied; OldItems is never read, so items removed
                // from the model stay in the local list.
                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        // Entries that are not ReferenceItem instances, including nulls, are
                        // skipped.
                        if (item is ReferenceItem)
                        {
                            var myitem = item as ReferenceItem;
                            if (myitem != null)
                                NotBeignUsed.Add(myitem);
                        }
                    }
                }
            }
        }

        private void BeignUsedByCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Same copy rules as the NotBeignUsed handler, applied to the BeignUsed list.
            if (!_blockCollectionChanged)
            {
                if (e.Action == NotifyCollectionChangedAction.Reset)
                {
                    BeignUsed.Clear();
                    return;
                }

                if (e.NewItems != null)
                {
                    foreach (var item in e.NewItems)
                    {
                        if (item is ReferenceItem)
                        {
                            var myitem = item as ReferenceItem;
                            if (myitem != null)
                                BeignUsed.Add(myitem);
                        }
                    }
                }
            }
        }

        private void ItemReferencesCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Not gated by _blockCollectionChanged, so ItemReferences always follows the model's
            // resets and additions.
            if (e.Action == NotifyCollectionChangedAction.Reset)
            {
                ItemReferences.Clear();
                return;
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    if (item is ReferenceItem)
                    {
                        var myitem = item as ReferenceItem;
                        if (myitem != null)
                            ItemReferences.Add(myitem);
                    }
                }
            }
        }

        private void SetClipboardStatus(bool newValue)
        {
            // The paste command is told to re-query only when availability actually changes, not
            // on every 500 ms tick.
            if (_clipboardPathAvailable != newValue)
            {
                _clipboardPathAvailable = newValue;
                if (_commandPaste != null)
                    _commandPaste.RaiseCanExecuteChanged();
            }
            // Runs on every tick, but unforced, so it does nothing while locator validity stays
            // the same.
            UpdateRefreshCommand(false);
        }

        private void WireupViewModelCommands()
        {
            // Only Open, CopyLocation and Relationships are created here. Paste, Refresh and Back
            // stay null until they are assigned through their setters.
            OpenCommand = GridControlHelperResult.NewCommandOpen(_studioModuleReference);
            CopyLocationCommand = GridControlHelper.NewCopyLocationCommand(_studioModuleReference);
            // The relationships dialog is tied to Application.Current.MainWindow, not to Owner.
            RelationshipsCommand = GridControlHelperResult.NewRealtionsShipsDialogCommand(Application.Current.MainWindow, _modelReference.DataServer, _studioModuleReference);
        }

        private void WorkingLocatorImagePropertyChanged(object sender, EventArgs e)
        {
            // Relays the model's image change as a LookupItemThumbnail property change for
            // bindings.
            OnPropertyChanged("LookupItemThumbnail");
        }

        private void _clipboardTimer_Tick(object sender, EventArgs e)
        {
            if (_commandPaste != null)
            {
                try
                {
                    // Paste is available only when the clipboard holds text starting with
                    // "||Data".
                    SetClipboardStatus(System.Windows.Clipboard.ContainsText() && System.Windows.Clipboard.GetText().StartsWith("||Data"));
                }
                catch (Exception)
                {
                    // Any exception from reading the clipboard, for example when another process
                    // has it open, counts as no usable content.
                    SetClipboardStatus(false);
                }
            }
        }

        #endregion Private methods

        #region Fields

        /// <summary>
        /// Created and started in the constructor; Close stops it and detaches its Tick handler.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer _clipboardTimer = null;

        /// <summary>
        /// Goto the previously viewed page.
        /// </summary>
        private DelegateCommand<object> _commandBack;

        /// <summary>
        /// Copy the current locator to the clipboard.
        /// </summary>
        private DelegateCommand<object> _commandCopyLocation;

        /// <summary>
        /// Goto the next viewed page after a previous page click command.
        /// </summary>
        private DelegateCommand<object> _commandForward;

        private DelegateCommand<object> _commandNewRelationshipDialog;

        /// <summary>
        /// Launch the selected item.
        /// </summary>
        private DelegateCommand<object> _commandOpen;

        /// <summary>
        /// Paste the current clipbard address into the Go to.
        /// </summary>
        private DelegateCommand<object> _commandPaste;

        /// <summary>
        /// Refresh the locator on the screen.
        /// </summary>
        private DelegateCommand<object> _commandRefresh;

        /// <summary>
        /// Change selected locators.
        /// </summary>
        private DelegateCommand<object> _commandRelationships;

        private List<string> _lastLookupItemLocators = null;

        /// <summary>
        /// Index into _lookupItemLocators for current locator.
        /// </summary>
        private int _locatorSearchIndex = 0;

        /// <summary>
        /// The locator that is the text in the editbox.
        /// </summary>
        private string _locatorUnderEdit = null;

        private ReferenceResultModel _modelReference;  // Reference to model

        private AddInBase _studioModuleReference;  // Reference to basic information

        #endregion Fields

        /// <summary>
        /// The locators that the current relationships are about.
        /// </summary>
        private List<string> _lookupItemLocators = null;

        #region Public Properties

        /// <summary>
        /// Holds a flag and raises AllWithRefTrue only when the value changes. It starts false, as
        /// set in the constructor.
        /// </summary>
        public bool AllWithRefTrue
        {
            get { return _all_with_Ref; }
            set
            {
                if (this._all_with_Ref != value)
                {
                    this._all_with_Ref = value;
                    this.OnPropertyChanged("AllWithRefTrue");
                }
            }
        }

        /// <summary>
        /// Same pattern as AllWithRefTrue for its own flag, which also starts false.
        /// </summary>
        public bool AllWithouthRefTrue
        {
            get { return _all_withouth_Ref; }
            set
            {
                if (this._all_withouth_Ref != value)
                {
                    this._all_withouth_Ref = value;
                    this.OnPropertyChanged("AllWithouthRefTrue");
                }
            }
        }

        #endregion Public Properties

        #region  Private variables

        private bool _all_with_Ref;

        private bool _all_withouth_Ref;

        #endregion  Private variables
    }
}
