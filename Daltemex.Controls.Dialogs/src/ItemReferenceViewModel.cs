/*
 * Shows the references found for one item locator, splitting the model's results into items that
 * refer to it and items it uses, and mirrors the model's cell details. LookupItem may push the
 * previous locator onto BackItems, clears the lists and asks the model to search; results come
 * back through the model's CollectionChanged events. BackItems and ForwardItems are stacks with
 * the newest entry at index 0, and Back, Forward and SelectFromHistory move entries between them.
 * A 500 ms DispatcherTimer polls the clipboard to update Paste and Refresh, and Close stops it and
 * detaches from the model.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

using Daltemex.Controls.Commands;
using Daltemex.Controls.Dialogs.Properties;
using Daltemex.Controls.StandardGrid;
using Daltemex.Module;

namespace Daltemex.Controls.Dialogs
{
    public sealed class ItemReferenceViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Both arguments are required. _modelReference must be set before WireupViewModelCommands,
        /// which reads its DataServer. The collections must exist before the model's events are
        /// hooked, because the handlers add to them.
        /// </summary>
        public ItemReferenceViewModel(AddInBase studioModuleReference, ItemReferenceModel model)
        {
            if (studioModuleReference == null) throw new ArgumentNullException("studioModuleReference");
            if (model == null) throw new ArgumentNullException("model");

            _studioModuleReference = studioModuleReference;
            _modelReference = model;

            // Created with the default constructor, so ticks run on the dispatcher of the
            // constructing thread. It keeps ticking every half second until Close stops it.
            _clipboardTimer = new DispatcherTimer();
            _clipboardTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
            _clipboardTimer.Tick += _clipboardTimer_Tick;
            _clipboardTimer.Start();

            ReferencedBy = new ObservableCollection<ReferenceItem>();
            ReferencesUsedByThisItem = new ObservableCollection<ReferenceItem>();
            CellDetailsForItem = new ObservableCollection<ItemCellDetail>();
            LocatorSearchHistory = new ObservableCollection<string>();
            BackItems = new ObservableCollection<string>();
            ForwardItems = new ObservableCollection<string>();

            _modelReference.ReferenceItemCollection.CollectionChanged += ReferencedByCollection_CollectionChanged;
            _modelReference.CellDetailItemCollection.CollectionChanged += CellDetailItemCollection_CollectionChanged;
            _modelReference.WorkingLocatorImagePropertyChanged += WorkingLocatorImagePropertyChanged;
            
            // Setup command references
            WireupViewModelCommands();
        }

        /// <summary>
        /// Explicit accessors store handlers in the private _propertyChanged field, which
        /// OnPropertyChanged reads.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public ItemReferenceModel ModelReference { get { return _modelReference; } }

        /// <summary>
        /// The command setters store the value through "as DelegateCommand&lt;object&gt;", so any
        /// other ICommand type is kept as null and its CanExecute is never re-raised.
        /// </summary>
        public ICommand BackCommand
        {
            get { return _commandBack; }
            set
            {
                if (_commandBack != value)
                {
                    _commandBack = value as DelegateCommand<object>;
                    OnPropertyChanged("BackCommand");
                }
            }
        }

        public ObservableCollection<string> BackItems { get; private set; }

        public ICommand CopyLocationCommand
        {
            get { return _commandCopyLocation; }
            set
            {
                if (_commandCopyLocation != value)
                {
                    _commandCopyLocation = value as DelegateCommand<object>;
                    OnPropertyChanged("LocateCommand");
                }
            }
        }

        public ICommand ForwardCommand
        {
            get { return _commandForward; }
            set
            {
                if (_commandForward != value)
                {
                    _commandForward = value as DelegateCommand<object>;
                    OnPropertyChanged("ForwardCommand");
                }
            }
        }

        public ObservableCollection<string> ForwardItems { get; private set; }
        /// <summary>
        /// These flags are computed from the list counts on each read. They are only re-announced
        /// when RaiseCanExecuteChanged or RebuildBackAndForwardLists raises their names.
        /// </summary>
        public bool IsBackItemsAvailable { get { return (BackItems != null && BackItems.Count > 0); } }
        public bool IsForwardItemsAvailable { get { return (ForwardItems != null && ForwardItems.Count > 0); } }
        public ObservableCollection<string> LocatorSearchHistory { get; private set; }
        /// <summary>
        /// Null and unchanged values are ignored. A change forces the Refresh command to re-query
        /// CanExecute but does not start a lookup.
        /// </summary>
        public string LookupItemLocator
        {
            get { return this._lookupItemLocator; }
            set
            {
                if (value != null && this._lookupItemLocator != value)
                {
                    this._lookupItemLocator = value;
                    UpdateRefreshCommand(true);
                }
            }
        }

        /// <summary>
        /// Null unless the model, its working locator reference and that reference's image path all
        /// exist. WorkingLocatorImagePropertyChanged announces changes.
        /// </summary>
        public string LookupItemThumbnail
        {
            get
            {
                if (this._modelReference != null && this._modelReference.WorkingLocatorReference != null &&
                    this._modelReference.WorkingLocatorReference.ThumbnailImagePath != null)
                    return this._modelReference.WorkingLocatorReference.ThumbnailImagePath;

                return null;
            }
        }
        /// <summary>
        /// Set with UsingDescription and UsedByDescription in AdjustUsingAndUsedByLabels after each
        /// lookup.
        /// </summary>
        public string LookupItemTitle { get; private set; }

        public ICommand NewRelationshipDialogCommand
        {
            get { return _commandNewRelationshipDialog; }
            set
            {
                if (_commandNewRelationshipDialog != value)
                {
                    _commandNewRelationshipDialog = value as DelegateCommand<object>;
                    OnPropertyChanged("NewRelationshipDialogCommand");
                }
            }
        }

        public ICommand OpenCommand  
        { 
            get { return _commandOpen; }
            set
            {
                if (_commandOpen != value)
                {
                    _commandOpen = value as DelegateCommand<object>;
                    OnPropertyChanged("OpenCommand");
                }
            }
        }

        public Window Owner { get; set; }

        public ICommand PasteCommand
        {
            get { return _commandPaste; }
            set
            {
                if (_commandPaste != value)
                {
                    _commandPaste = value as DelegateCommand<object>;
                    OnPropertyChanged("PasteCommand");
                }
            }
        }

        /// <summary>
        /// ReferencedByCollection_CollectionChanged fills these two lists from the model by each
        /// item's IsReferencedBy flag.
        /// </summary>
        public ObservableCollection<ReferenceItem> ReferencedBy { get; private set; }
        public ObservableCollection<ReferenceItem> ReferencesUsedByThisItem { get; private set; }
        public ObservableCollection<ItemCellDetail> CellDetailsForItem { get; private set; }
        public ObservableCollection<string> ItemReferences { get; private set; }

        public ICommand RefreshCommand
        {
            get { return _commandRefresh; }
            set
            {
                if (_commandRefresh != value)
                {
                    _commandRefresh = value as DelegateCommand<object>;
                    OnPropertyChanged("RefreshCommand");
                }
            }
        }

        public ICommand RelationshipsCommand { get { return _commandRelationships; }
            set
            {
                if (_commandRelationships != value)
                {
                    _commandRelationships = value as DelegateCommand<object>;
                    OnPropertyChanged("RelationshipsCommand");
                }
            }
        }

        public string UsedByDescription { get; private set; }
        public string UsingDescription { get; private set; }

        private event PropertyChangedEventHandler _propertyChanged;

        private DispatcherTimer _clipboardTimer;
        private DelegateCommand<object> _commandBack;
        private DelegateCommand<object> _commandCopyLocation;
        private DelegateCommand<object> _commandForward;
        private DelegateCommand<object> _commandNewRelationshipDialog;
        private DelegateCommand<object> _commandOpen;
        private DelegateCommand<object> _commandPaste;
        private DelegateCommand<object> _commandRefresh;
        private DelegateCommand<object> _commandRelationships;
        /// <summary>
        /// Locator of the previous lookup. UpdateLocatorSearchHistory compares it with the next
        /// locator before DoLocatorLookUp overwrites it.
        /// </summary>
        private string _lastLookupItemLocator;
        private int _locatorSearchIndex;
        private string _locatorUnderEdit;
        private string _lookupItemLocator;
        private ItemReferenceModel _modelReference;
        private AddInBase _studioModuleReference;

        /// <summary>
        /// Both flags start true. They hold the last reported state so Paste and Refresh are only
        /// re-queried when a tick sees a change.
        /// </summary>
        private bool _clipboardPathAvailable = true,
                     _locatorPathAvailable = true;

        /// <summary>
        /// The timer is stopped and unhooked first so no tick runs during teardown. After this,
        /// GetUserSavedSetting returns its default and SaveUserSetting does nothing.
        /// BuildCellDetailCollection must not be called once the model reference is null.
        /// </summary>
        public void Close()
        {
            Owner = null;
            _clipboardTimer.Stop();
            _clipboardTimer.Tick -= _clipboardTimer_Tick;
            ClearCollections();

            if (_modelReference != null)
            {
                _modelReference.Close();

                _modelReference.ReferenceItemCollection.CollectionChanged -= ReferencedByCollection_CollectionChanged;
                _modelReference.WorkingLocatorImagePropertyChanged -= WorkingLocatorImagePropertyChanged;
                _modelReference.CellDetailItemCollection.CollectionChanged -= CellDetailItemCollection_CollectionChanged;
                _modelReference = null;
            }
        }

        /// <summary>
        /// Only forwards to the model. Any resulting details reach CellDetailsForItem through
        /// CellDetailItemCollection_CollectionChanged.
        /// </summary>
        public void BuildCellDetailCollection(ReferenceItem selectedRefItem)
        {
            _modelReference.UpdateItemCellDetails(selectedRefItem);
        }

        /// <summary>
        /// Returns a saved setting or the default value if the setting has no saved value. 
        /// The setting is read through the BachelorModeService of the model.
        /// </summary>
        /// <param name="setting">the name of the setting</param>
        /// <param name="defaultValue">the default value to return if there is no save setting</param>
        /// <returns>Returns a saved integer setting, or the default value if the setting has no save data</returns>
        public int GetUserSavedSetting(string setting, int defaultValue)
        {
            if (_modelReference != null)
                return _modelReference.BachelorModeService.GetValue(setting, defaultValue);

            return defaultValue;
        }

        /// <summary>
        /// The setter only handles non-null changed values and refreshes the Refresh command. The
        /// field is then assigned directly so the lookup uses exactly this value. History is
        /// updated before DoLocatorLookUp because it compares against _lastLookupItemLocator, which
        /// the lookup replaces. For example, with last "A" and a new "B", "A" is pushed onto
        /// BackItems, and then "B" becomes the last locator.
        /// </summary>
        public void LookupItem(string value, bool updateHistory)
        {
            this.LookupItemLocator = value;
            this._lookupItemLocator = value;
            if (updateHistory)
                UpdateLocatorSearchHistory(value);

            DoLocatorLookUp(value);
        }

        /// <summary>
        /// Re-queries every command except Refresh, which UpdateRefreshCommand handles. It also
        /// re-announces the history lists and their availability flags.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (_commandRelationships != null) _commandRelationships.RaiseCanExecuteChanged();
            if (_commandOpen != null) _commandOpen.RaiseCanExecuteChanged();
            if (_commandCopyLocation != null) _commandCopyLocation.RaiseCanExecuteChanged();
            if (_commandNewRelationshipDialog != null) _commandNewRelationshipDialog.RaiseCanExecuteChanged();
            if (_commandBack != null) _commandBack.RaiseCanExecuteChanged();
            if (_commandForward != null) _commandForward.RaiseCanExecuteChanged();
            if (_commandPaste != null) _commandPaste.RaiseCanExecuteChanged();

            this.OnPropertyChanged("IsForwardItemsAvailable");
            this.OnPropertyChanged("IsBackItemsAvailable");
            this.OnPropertyChanged("ForwardItems");
            this.OnPropertyChanged("BackwardItems");
        }

        /// <summary>
        /// Saves an integer setting through the BachelorModeService of the model.
        /// </summary>
        /// <param name="item">the name of the value to be saved</param>
        /// <param name="value">the integer value to be saved</param>
        public void SaveUserSetting(string item, int value)
        {
            if (_modelReference != null)
                _modelReference.BachelorModeService.SetValue(item, value);
        }

        /// <summary>
        /// Changes the locator text only. No lookup or history change happens until Refresh or
        /// LookupItem runs.
        /// </summary>
        public void UpdateLocator(string locator)
        {
            LookupItemLocator = locator;
        }

        /// <summary>
        /// Raises only when forced or when validity flipped. This keeps the per-tick call from
        /// SetClipboardStatus cheap. Changing "||Data|Workspaces|X" to "abc" flips validity from
        /// true to false and raises once.
        /// </summary>
        public void UpdateRefreshCommand(bool force)
        {
            if (force || _locatorPathAvailable != LookupItemLocatorIsValid())
            {
                _locatorPathAvailable = LookupItemLocatorIsValid();
                if (_commandRefresh != null) _commandRefresh.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// Moves the requested index to the activeHistoryList and moves the entries into the other list
        /// until back to the initial state
        /// </summary>
        /// <param name="index">Index to select from the forward list. Index cannot exceed the list size</param>
        internal void SelectFromHistory(int index, bool backwardItemList)
        {
            // Entries are moved one at a time from the selected list to the front of the opposing
            // list. Each skipped entry ends up in reverse order on the other stack, as if stepped
            // through one by one. With BackItems [C, B, A], current D and index 1: D, then C, go
            // to ForwardItems as [C, D]; B is popped and looked up without recording history;
            // BackItems is left as [A]. An index past the end pops an empty string from the
            // emptied list.
            ObservableCollection<string> selectedList = backwardItemList? BackItems: ForwardItems;
            ObservableCollection<string> opposingList = backwardItemList? ForwardItems: BackItems;


            if (!String.IsNullOrEmpty(_lookupItemLocator))
                AddListItem(opposingList, _lookupItemLocator);

            // Move all other items we are skipping
            for (int i = 0; i < index; i++)
            {
                string item = RemoveListItem(selectedList);
                AddListItem(opposingList, item);
            }

            string value = RemoveListItem(selectedList);

            // adjust to request the lookup
            LookupItem(value, false);
            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Inserting at index 0 and removing from index 0 in RemoveListItem makes each list a stack
        /// whose top is the most recent entry.
        /// </summary>
        private void AddListItem(ObservableCollection<string> list, string locator)
        {
            list.Insert(0, locator);
        }

        /// <summary>
        /// Each label takes the text after the last '|', e.g. "||Data|Workspaces|Alpha" gives
        /// "Alpha". A locator without '|' gives LastIndexOf -1, so the substring starts at 0 and
        /// the whole text is used. _lookupItemLocator must be non-null here.
        /// </summary>
        private void AdjustUsingAndUsedByLabels()
        {
            UsingDescription =
                String.Format("{0} - {1}", Resources.ReferenceUsing,
                              _lookupItemLocator.Substring(_lookupItemLocator.LastIndexOf("|", StringComparison.Ordinal) + 1));
            UsedByDescription =
                String.Format("{0} - {1}", Resources.ReferenceUsedBy,
                              _lookupItemLocator.Substring(_lookupItemLocator.LastIndexOf("|", StringComparison.Ordinal) + 1));
            LookupItemTitle =
                String.Format("{0} - {1}", Resources.Relationships,
                              _lookupItemLocator.Substring(_lookupItemLocator.LastIndexOf("|", StringComparison.Ordinal) + 1));

            this.OnPropertyChanged("LookupItemTitle");
            this.OnPropertyChanged("UsingDescription");
            this.OnPropertyChanged("UsedByDescription");
        }

        /// <summary>
        /// Only the two reference lists are cleared; CellDetailsForItem is left as it is.
        /// </summary>
        private void ClearCollections()
        {
            ReferencedBy.Clear();
            ReferencesUsedByThisItem.Clear();
            this.OnPropertyChanged("ReferencedBy");
            this.OnPropertyChanged("ReferencesForThisItem");
        }

        /// <summary>
        /// The lists are cleared before the model searches, so old results do not mix with items
        /// arriving through ReferencedByCollection_CollectionChanged.
        /// </summary>
        private void DoLocatorLookUp(string value)
        {
            ClearCollections();

            if (_modelReference != null)
                _modelReference.LookupReferences(value);

            _lastLookupItemLocator = value;
            AdjustUsingAndUsedByLabels();

            this.OnPropertyChanged("LookupItemReference");
            this.OnPropertyChanged("LookupItemLocator");
        }

        /// <summary>
        /// Only locators under the Workspaces or Applications branches count as valid. StartsWith
        /// here is case-sensitive.
        /// </summary>
        private bool LookupItemLocatorIsValid()
        {
            if (LookupItemLocator == null) return false;
            return (LookupItemLocator.StartsWith("||Data|Workspaces|") ||
                    LookupItemLocator.StartsWith("||Data|Applications|"));
        }

        /// <summary>
        /// Pops the newest back entry. If it matches the current locator case-insensitively, it is
        /// pushed back and nothing moves. Otherwise the current locator goes onto ForwardItems and
        /// the popped one is looked up without touching history. With BackItems [B, A] and current
        /// C: ForwardItems becomes [C], BackItems [A], and B is shown. The finally block
        /// re-announces state even on the early returns.
        /// </summary>
        private ICommand NewBackCommand()
        {
            return new DelegateCommand<object>(a =>
            {
                try
                {
                    if (BackItems.Count == 0) return;

                    // Get the previous item in the BackItems list
                    string locator = RemoveListItem(BackItems);
                    if (string.Compare(locator, _lookupItemLocator, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // if they are the same thing, return it as I am already on that item
                        AddListItem(BackItems, locator);
                        return;
                    }

                    // move the current locator to the forward list
                    AddListItem(ForwardItems, _lookupItemLocator);

                    if (!string.IsNullOrEmpty(locator))
                    {
                        LookupItem(locator, false);
                        RaiseCanExecuteChanged();
                    }
                }
                finally
                {
                    RaiseCanExecuteChanged();
                }
            });
        }

        /// <summary>
        /// Mirrors Back: pops the newest forward entry, pushes the current locator onto BackItems
        /// unless they match, then looks the entry up without recording history.
        /// </summary>
        private ICommand NewForwardCommand()
        {
            return new DelegateCommand<object>(a =>
            {
                try
                {
                    if (ForwardItems.Count == 0) return;

                    // Get item from the front
                    string locator = RemoveListItem(ForwardItems);

                    if (string.Compare(_lookupItemLocator, locator, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        AddListItem(ForwardItems, locator);
                        return;
                    }

                    // Add current item to the backward list to get back to it
                    AddListItem(BackItems, _lookupItemLocator);

                    if (!string.IsNullOrEmpty(locator))
                        LookupItem(locator, false);
                }
                finally
                {
                    RaiseCanExecuteChanged();
                }
            });
        }

        private ICommand NewPasteCommand()
        {
            // Only clipboard text beginning with "||Data" is looked up, and it is recorded in
            // history. Commands are re-queried whenever the clipboard holds text.
            return new DelegateCommand<object>(a =>
            {
                if (Clipboard.ContainsText())
                {
                    string contents = Clipboard.GetText();
                    if (contents.StartsWith("||Data"))
                        LookupItem(contents, true);

                    RaiseCanExecuteChanged();
                }
            },
                                               a =>
                                               {
                                                   // Another process may hold the clipboard open, so a failure
                                                   // simply reports Paste as unavailable.
                                                   try
                                                   {
                                                       return Clipboard.ContainsText() && Clipboard.GetText().StartsWith("||Data");
                                                   }
                                                   catch (Exception)
                                                   {
                                                       return false;
                                                   }
                                               });
        }

        /// <summary>
        /// Re-runs the lookup for the current text. If the text was edited through the setter since
        /// the last lookup, the previous locator is pushed onto BackItems. Re-running the same
        /// locator pushes nothing.
        /// </summary>
        private ICommand NewRefreshCommand()
        {
            return new DelegateCommand<object>(a =>
                                                  {
                                                      if (LookupItemLocatorIsValid())
                                                      {
                                                          LookupItem(LookupItemLocator, true);
                                                          RaiseCanExecuteChanged();
                                                      }
                                                  },
                                               a => LookupItemLocatorIsValid());
        }

        /// <summary>
        /// The command parameter is expected to be the grid; GridControlHelper decides when it is
        /// enabled.
        /// </summary>
        private ICommand NewRelationshipsCommand()
        {
            return new DelegateCommand<object>(
                a => OpenRelationShips(a, this),
                a => GridControlHelper.CanShowRelationships(a));
        }

        private void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null test
            // and the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = this._propertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Anything other than a StandardGridControl with a ReferenceItem selected is ignored. A
        /// selected item starts a lookup of its locator with history.
        /// </summary>
        private static void OpenRelationShips(object a, ItemReferenceViewModel viewModel)
        {
            StandardGridControl grid = a as StandardGridControl;
            if (grid != null && grid.SelectedItem != null)
            {
                ReferenceItem selectedReference = grid.SelectedItem as ReferenceItem;

                if (selectedReference != null)
                    viewModel.LookupItem(selectedReference.Locator, true);
            }
        }

        private void RebuildBackAndForwardLists()
        {
            // Save our current items into the two back and forward lists
            ForwardItems.Clear();
            BackItems.Clear();
            bool doAdd = false;
            int counter = 0;

            foreach (string locator in LocatorSearchHistory)
            {
                if (counter == _locatorSearchIndex)
                {
                    doAdd = true;
                    continue;
                }

                if (doAdd)
                    ForwardItems.Add(locator);
                else
                    BackItems.Insert(0, locator);
            }

            this.OnPropertyChanged("BackItems");
            this.OnPropertyChanged("ForwardItems");
            this.OnPropertyChanged("IsBackItemsAvailable");
            this.OnPropertyChanged("IsForwardItemsAvailable");
        }

        /// <summary>
        /// Only Reset and added items are acted on. Added items that are not ItemCellDetail are
        /// skipped, and a Remove action leaves CellDetailsForItem unchanged.
        /// </summary>
        private void CellDetailItemCollection_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                CellDetailsForItem.Clear();
                return;
            }

            if (e.NewItems != null)
                foreach (object newObject in e.NewItems)
                {
                    if (newObject is ItemCellDetail)
                    {
                        ItemCellDetail newItem = newObject as ItemCellDetail;
                        if (newItem != null)
                            CellDetailsForItem.Add(newItem);
                    }
                }
        }

        /// <summary>
        /// Each new ReferenceItem goes to ReferencedBy when IsReferencedBy is set, and to
        /// ReferencesUsedByThisItem otherwise. A Reset clears both lists.
        /// </summary>
        private void ReferencedByCollection_CollectionChanged(object sender,
            System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset)
            {
                ReferencedBy.Clear();
                ReferencesUsedByThisItem.Clear();
                return;
            }

            if (e.NewItems != null)
                foreach (object newObject in e.NewItems)
                    if (newObject is ReferenceItem)
                    {
                        ReferenceItem newItem = newObject as ReferenceItem;
                        if (newItem != null)
                        {
                            if (newItem.IsReferencedBy)
                                ReferencedBy.Add(newItem);
                            else
                                ReferencesUsedByThisItem.Add(newItem);
                        }
                    }
        }

        /// <summary>
        /// Removes the first item from the list, this is more an abstraction.
        /// The newest item will always be at the top of the list.
        /// </summary>
        /// <param name="list">The list to have the top removed off of</param>
        /// <returns>string value of the item removed/shifted off of the list</returns>
        private string RemoveListItem(ObservableCollection<string> list)
        {
            // An empty list yields an empty string rather than throwing. The Back and Forward
            // commands test for that before looking up.
            if (list.Count > 0)
            {
                string item = list[0];
                list.RemoveAt(0);
                return item;
            }

            return string.Empty;
        }

        /// <summary>
        /// Paste is re-queried only when availability changes. UpdateRefreshCommand(false) runs on
        /// every call, so locator edits re-enable or disable Refresh within one tick.
        /// </summary>
        private void SetClipboardStatus(bool newValue)
        {
            if (_clipboardPathAvailable != newValue)
            {
                _clipboardPathAvailable = newValue;
                if (_commandPaste != null)
                    _commandPaste.RaiseCanExecuteChanged();
            }

            UpdateRefreshCommand(false);
        }

        private void UpdateLocatorSearchHistory(string locator)
        {
            // The previous locator is pushed only when both it and the new one are non-empty and
            // they differ ignoring case. The first lookup therefore pushes nothing, and "||Data|A"
            // followed by "||data|a" pushes nothing either.
            if (!String.IsNullOrEmpty(locator) && !String.IsNullOrEmpty(this._lastLookupItemLocator) && 
                String.Compare(locator, _lastLookupItemLocator, StringComparison.OrdinalIgnoreCase) != 0)
            {
                AddListItem(BackItems, _lastLookupItemLocator);
            }

            RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Each assignment goes through a property setter, so each raises PropertyChanged for its
        /// command.
        /// </summary>
        private void WireupViewModelCommands()
        {
            OpenCommand = GridControlHelper.NewCommandOpen(this._studioModuleReference);
            CopyLocationCommand = GridControlHelper.NewCopyLocationCommand(this._studioModuleReference);
            RelationshipsCommand = NewRelationshipsCommand();
            // The dialog command is built with the application's main window and the model's
            // DataServer.
            NewRelationshipDialogCommand = GridControlHelper.NewRealtionsShipsDialogCommand(Application.Current.MainWindow, _modelReference.DataServer, this._studioModuleReference);
            BackCommand = NewBackCommand();
            ForwardCommand = NewForwardCommand();
            PasteCommand = NewPasteCommand();
            RefreshCommand = NewRefreshCommand();
        }

        private void WorkingLocatorImagePropertyChanged(object sender, EventArgs e)
        {
            this.OnPropertyChanged("LookupItemThumbnail");
        }

        //
        // Clipboard handling when pasting locators directly off the clipboard.
        //
        private void _clipboardTimer_Tick(object sender, EventArgs e)
        {
            // Ticks do nothing until Paste exists. Any exception from reading the clipboard marks
            // Paste unavailable until a later tick reads it successfully.
            if (_commandPaste != null)
            {
                try
                {
                    SetClipboardStatus(Clipboard.ContainsText() && Clipboard.GetText().StartsWith("||Data"));
                }
                catch (Exception)
                {
                    SetClipboardStatus(false);
                }
            }
        }
    }
}
