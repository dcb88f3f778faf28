/*
 * Code-behind for a modal WPF dialog that shows a property panel (`_PropertyPanel`) and lets the
 * user edit metadata fields as `MetadataFieldItem` entries. Adding, removing, copying and pasting
 * are wired as routed commands whose CanExecute handlers read the window's state. `_Metadata` acts
 * as the switch that turns add and remove on or off. Fields are never taken out of the list
 * directly: removal sets `DeleteField`, and adding either revives an existing item or appends a
 * new one, so callers commit changes by reading the item flags. Copy and paste move selected
 * fields through the clipboard as an XML string under the "MetadataFieldItems" format, and OK
 * closes the dialog only when the optional `OKValidationFilter` accepts the properties view.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml.Linq;
using Daltemex.Common;
using Daltemex.Controls.Resource;
using Daltemex.Data;
using ControlResources = Daltemex.Controls.Properties.Resources;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interaction logic for PropertyWindow.xaml
    /// </summary>
    public partial class PropertyWindow : Window
    {
        #region Private data

        // When copy/paste, metadata the user has copied can't be pasted.
        private Boolean _LocalCopy;

        /// <summary>
        /// Read by callers only; nothing in this class consults it when enabling the copy or paste
        /// commands.
        /// </summary>
        private bool _CopyPasteVisible = true;
        private bool _OkEnabled = true;
        /// <summary>
        /// Non-null means metadata modifications are enabled; both the add and remove CanExecute
        /// handlers test it.
        /// </summary>
        private IEnumerable<MetaDataDictionary> _Metadata;
        private MetaDataStorage _MetadataStorage;
        private bool _SupportsTransactions = true;

        /// <summary>
        /// Optional gate run by OK_Click against `Properties`; when null, OK always closes with a
        /// true DialogResult.
        /// </summary>
        private Predicate<CollectionView> _OKValidationFilter;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// The trailing `true` prohibits animation of this property; the default template is
        /// replaced from window resources in the constructors.
        /// </summary>
        public static readonly DependencyProperty GroupDescriptionTemplateProperty =
            DependencyProperty.Register("GroupDescriptionTemplate", typeof (DataTemplate), typeof (PropertyWindow),
                new UIPropertyMetadata(null, null, null, true));

        /// <summary>
        /// Shares the PropertyPanel's registered property through AddOwner, so both types use the
        /// same property identity.
        /// </summary>
        public static readonly DependencyProperty GroupTemplateProperty =
            PropertyPanel.GroupTemplateProperty.AddOwner(typeof (PropertyWindow));

        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate", typeof (DataTemplate), typeof (PropertyWindow),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty HeaderTemplateSelectorProperty =
            DependencyProperty.Register("HeaderTemplateSelector", typeof (DataTemplateSelector), typeof (PropertyWindow),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty PropertiesProperty =
            DependencyProperty.Register("Properties", typeof (CollectionView), typeof (PropertyWindow),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty PropertyTemplateProperty =
            DependencyProperty.Register("PropertyTemplate", typeof (DataTemplate), typeof (PropertyWindow),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty PropertyTemplateSelectorProperty =
            DependencyProperty.Register("PropertyTemplateSelector", typeof (DataTemplateSelector), typeof (PropertyWindow),
                new UIPropertyMetadata(null));

        public static readonly DependencyProperty SelectedGroupNameProperty =
            DependencyProperty.Register("SelectedGroupName", typeof (object), typeof (PropertyWindow),
                new UIPropertyMetadata(null));
        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Binds only add and remove here; copy and paste are bound only by the constructor taking
        /// a context list.
        /// </summary>
        public PropertyWindow()
        {
            InitializeComponent();

            GroupDescriptionTemplate = Resources["DefaultGroupDescriptionTemplate"] as DataTemplate;
            // Copies the current value once, which is normally the null default; it does not
            // create a binding.
            _PropertyPanel.SelectedGroupName = SelectedGroupName;

            CommandBindings.Add(new CommandBinding(PropertyCommands.AddProperty, ExecuteAddProperty,
                CanExecuteAddProperty));
            CommandBindings.Add(new CommandBinding(PropertyCommands.RemoveProperty, ExecuteRemoveProperty,
                CanExecuteRemoveProperty));
        }

        public PropertyWindow(Boolean hasClosedButtonOnly)
            : this(string.Empty, hasClosedButtonOnly)
        {

        }

        /// <summary>
        /// A null or empty context becomes an empty list, which leaves the window title unchanged.
        /// </summary>
        public PropertyWindow(string propertyWindowContext, Boolean hasClosedButtonOnly)
            : this((string.IsNullOrEmpty(propertyWindowContext)
                    ? new string[0]
                    : (new string[] { propertyWindowContext })),
                hasClosedButtonOnly)
        {
        }

        public PropertyWindow(System.Collections.Generic.IEnumerable<string> propertyWindowContext,
            Boolean hasClosedButtonOnly)
        {
            InitializeComponent();

            GroupDescriptionTemplate = Resources["DefaultGroupDescriptionTemplate"] as DataTemplate;
            _PropertyPanel.SelectedGroupName = SelectedGroupName;

            // A close-only window hides OK and never binds add or remove, so those commands stay
            // unavailable in it.
            if (hasClosedButtonOnly)
            {
                OKButton.Visibility = Visibility.Collapsed;
                CancelButton.Content = "Close";
            }
            else
            {
                CommandBindings.Add(new CommandBinding(PropertyCommands.AddProperty, ExecuteAddProperty,
                    CanExecuteAddProperty));
                CommandBindings.Add(new CommandBinding(PropertyCommands.RemoveProperty, ExecuteRemoveProperty,
                    CanExecuteRemoveProperty));
            }

            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ExecuteCopy, CanExecuteCopy));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ExecutePaste, CanExecutePaste));

            // Builds the title as the resource title, ": ", then the contexts joined by ", ". For
            // contexts ["A", "B"], the result is "<title>: A, B".
            if (propertyWindowContext.Count() > 0)
            {
                StringBuilder titleText = new StringBuilder(Daltemex.Controls.Resource.PropertyWindow.PropertyWindow_Title);
                titleText.Append(": ");
                titleText.Append(propertyWindowContext.First());
                foreach (string s in propertyWindowContext.Skip(1))
                {
                    // The length is already above zero after the first context is appended, so
                    // every later context is preceded by ", ".
                    if (titleText.Length > 0)
                    {
                        titleText.Append(", ");
                    }
                    titleText.Append(s);
                }
                this.Title = titleText.ToString();
            }
        }

        #endregion

        #region Events

        public event EventHandler SelectedGroupChanged;

        #endregion

        #region Properties

        public Boolean CopyPasteVisible
        {
            get { return (_CopyPasteVisible); }
            set { _CopyPasteVisible = value; }
        }

        public DataTemplate GroupDescriptionTemplate
        {
            get { return ((DataTemplate)GetValue(GroupDescriptionTemplateProperty)); }
            set { SetValue(GroupDescriptionTemplateProperty, value); }
        }

        public DataTemplate GroupTemplate
        {
            get { return ((DataTemplate)GetValue(GroupTemplateProperty)); }
            set { SetValue(GroupTemplateProperty, value); }
        }

        public DataTemplate HeaderTemplate
        {
            get { return ((DataTemplate)GetValue(HeaderTemplateProperty)); }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        public DataTemplateSelector HeaderTemplateSelector
        {
            get { return ((DataTemplateSelector)GetValue(HeaderTemplateSelectorProperty)); }
            set { SetValue(HeaderTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Writes straight to the button as well as the field, so the change shows immediately
        /// without a binding.
        /// </summary>
        public Boolean OkButtonEnabled
        {
            get { return _OkEnabled; }
            set
            {
                _OkEnabled = value;
                OKButton.IsEnabled = _OkEnabled;
            }
        }

        /// <summary>
        /// Predicate returning true when the current properties may be accepted; see OK_Click.
        /// </summary>
        public Predicate<CollectionView> OKValidationFilter
        {
            get { return _OKValidationFilter; }
            set { _OKValidationFilter = value; }
        }

        public CollectionView Properties
        {
            get { return ((CollectionView)GetValue(PropertiesProperty)); }
            set { SetValue(PropertiesProperty, value); }
        }

        public DataTemplate PropertyTemplate
        {
            get { return ((DataTemplate)GetValue(PropertyTemplateProperty)); }
            set { SetValue(PropertyTemplateProperty, value); }
        }

        public DataTemplateSelector PropertyTemplateSelector
        {
            get { return ((DataTemplateSelector)GetValue(PropertyTemplateSelectorProperty)); }
            set { SetValue(PropertyTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Passes straight through to the panel; this window keeps no copy.
        /// </summary>
        protected Object SelectedGroup
        {
            get { return (_PropertyPanel.SelectedGroup); }
        }

        public Object SelectedGroupName
        {
            get { return (GetValue(SelectedGroupNameProperty)); }
            set { SetValue(SelectedGroupNameProperty, value); }
        }

        public IList SelectedItems
        {
            get { return (_PropertyPanel.SelectedItems); }
        }

        public SelectionMode SelectionMode
        {
            get { return (_PropertyPanel.SelectionMode); }
            set { _PropertyPanel.SelectionMode = value; }
        }

        /// <summary>
        /// OnSupportsTransactionsChanged runs only on an actual change, so setting the current
        /// value does not touch the buttons.
        /// </summary>
        public Boolean SupportsTransactions
        {
            get { return (_SupportsTransactions); }
            set
            {
                if (value != _SupportsTransactions)
                {
                    _SupportsTransactions = value;
                    OnSupportsTransactionsChanged();
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Clearing `_Metadata` and forcing a requery makes the add and remove commands report as
        /// unavailable right away.
        /// </summary>
        public void DisableMetadataModifications()
        {
            _Metadata = null;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// The storage is kept even after DisableMetadataModifications, which clears only
        /// `_Metadata`.
        /// </summary>
        public void EnableMetadataModifications(IEnumerable<MetaDataDictionary> metadata,
            MetaDataStorage metaDataStorage)
        {
            _Metadata = metadata;
            _MetadataStorage = metaDataStorage;
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Opens the field chooser with the fields already present pre-selected. On OK, each chosen
        /// field is either revived or appended to `properties`. Callers pass the list underlying
        /// the view, so changes show up in the panel.
        /// </summary>
        public static void ShowMetadataFieldChooserDialog(Window owner, IList<PropertyItem> properties,
                                                          IEnumerable<MetaDataDictionary> sourceDictionary,
                                                          MetaDataStorage metaDataStorage)
        {
            FieldChooserWindow window = FieldChooser.GetMetadataSelectorWindow(metaDataStorage);
            window.Owner = owner;
            window.CopyPasteVisible = false;

            // Fields marked for deletion count as absent, so the chooser shows them unselected and
            // choosing them again revives them.
            IEnumerable<String> currentMetadataFields = from m in properties.OfType<MetadataFieldItem>() 
                                                        where m.DeleteField == false 
                                                        select m.Name;

            // Pre-selects chooser entries whose field name matches a live metadata field; entries
            // with no field are skipped.
            window.SelectedFields = (from m in window.Properties.OfType<SelectorFieldWrapper>()
                                     select new { metadata = m.Field }
                                        into a where (a.metadata != null && currentMetadataFields.Contains(a.metadata.Name as String))
                                        select a.metadata).ToList();

            // Disables the pre-selected entries.
            foreach (SelectorFieldWrapper meta in window.Properties.OfType<SelectorFieldWrapper>().Where(f => f.IsSelected))
            {
                meta.IsEnabled = false;
            }

            var result = window.ShowDialog();

            if (result.HasValue && result.Value)
            {

                // This query is deferred, so each lookup below re-enumerates `properties` and also
                // sees items appended earlier in the loop.
                var fields = (from m in properties.OfType<MetadataFieldItem>()
                              select m).Distinct();

                foreach (var item in window.SelectedFields)
                {
                    // Chosen entries whose Name is not a string are ignored.
                    if (item.Name as string != null)
                    {
                        String fieldName = (String)item.Name;

                        MetadataFieldItem fi = (from n in fields
                                                where n.Name == fieldName
                                                select n).FirstOrDefault();

                        // An existing item, including one marked deleted, is reused and flagged
                        // modified rather than duplicated.
                        if (fi != null)
                        {
                            fi.IsModified = true;
                            fi.DeleteField = false;

                        }
                        else
                        {
                            // New fields are built from the caller's source dictionary and storage
                            // and marked UpdateOnCommit, unlike pasted fields, which set it to
                            // false.
                            MetadataFieldItem newField = new MetadataFieldItem(sourceDictionary,
                                                                               fieldName,
                                                                               metaDataStorage);

                            newField.IsModified = true;
                            newField.UpdateOnCommit = true;
                            properties.Add(newField);
                        }
                    }
                }

                // Clears every focus flag first so that only one item ends up focused.
                foreach (MetadataFieldItem m in properties.OfType<MetadataFieldItem>().Where(m => m.IsFocused))
                {
                    m.IsFocused = false;
                }

                // Focus goes to the first string-format metadata item, the same rule Window_Loaded
                // applies on load.
                MetadataFieldItem strField = properties.OfType<MetadataFieldItem>().Where(m => m.IsStringFormat).FirstOrDefault();
                if (strField != null) strField.IsFocused = true;
            }
        }

        /// <summary>
        /// Converts the Property panel into an xml structure.
        /// </summary>
        public XElement ToXML(String xmlTag)
        {
            // Each selected item becomes a child named after the field, with its value in a Value
            // attribute. A field "Author" with value "X" gives <MetadataFieldItems><Author
            // Value="X" /></MetadataFieldItems>, which is the shape ExecutePaste reads back.
            XElement newElement = new XElement(xmlTag);
            foreach (object o in _PropertyPanel.SelectedPropertyItems)
            {
                MetadataFieldItem item = o as MetadataFieldItem;
                newElement.Add(new XElement(item.Name, new XAttribute("Value", item.Value.ToString())));
            }
            return (newElement);
        }

        #endregion

        #region Command handlers

        /// <summary>
        /// Add is available exactly while metadata modifications are enabled.
        /// </summary>
        private void CanExecuteAddProperty(Object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (_Metadata != null);
        }

        private void CanExecuteCopy(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is allowed only while the metadata group is selected and at least one property
            // item is selected.
            e.CanExecute = _PropertyPanel.SelectedGroupName.ToString().Equals(ControlResources.MoxieCommon_Metadata) &&
                           (_PropertyPanel.SelectedPropertyItems.Count > 0);
        }

        private void CanExecutePaste(Object sender, CanExecuteRoutedEventArgs e)
        {
            try
            {
                // Reading the clipboard can throw, so any failure simply disables Paste.
                e.CanExecute = _PropertyPanel.SelectedGroupName.ToString().Equals(ControlResources.MoxieCommon_Metadata) && Clipboard.ContainsData("MetadataFieldItems") && Clipboard.ContainsData("MetadataFieldItems") && !_LocalCopy;
            }
            catch (Exception)
            {
                e.CanExecute = false;
            }
           
        }

        private void CanExecuteRemoveProperty(Object sender, CanExecuteRoutedEventArgs e)
        {
            // Needs metadata enabled and at least one MetadataFieldItem among the panel's selected
            // items.
            e.CanExecute = (_Metadata != null) &&
                           SelectedItems.OfType<MetadataFieldItem>().FirstOrDefault() != null;
        }

        private void ExecuteAddProperty(Object sender, ExecutedRoutedEventArgs e)
        {
            // Assumes `Properties` is a ListCollectionView over an IList<PropertyItem>, so new
            // fields can be appended to the source list.
            ListCollectionView listView = Properties as ListCollectionView;
            IList<PropertyItem> properties = listView.SourceCollection as IList<PropertyItem>;

            ShowMetadataFieldChooserDialog(this, properties, _Metadata, _MetadataStorage);            
        }

        private void ExecuteCopy(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Any exception in this block, including from ToXML, ends the copy silently.
                Clipboard.Clear();
                String xml = ToXML("MetadataFieldItems").ToString();
                Clipboard.SetData("MetadataFieldItems", xml);
                // Marks the clipboard content as coming from this window, which makes
                // CanExecutePaste refuse it.
                _LocalCopy = true;
            }
            catch
            {
                // Clipboard may be locked if there are remote connections like an RDP session in the first clipboard operation.
                System.Threading.Thread.Sleep(50);
                return;  
            }
        }

        private void ExecutePaste(Object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // Reads back the XML that ExecuteCopy wrote.
                XElement pasteItemStructure = XElement.Parse((string) Clipboard.GetData("MetadataFieldItems"));

                if (pasteItemStructure != null)
                {
                    ListCollectionView listView = Properties as ListCollectionView;
                    IList<PropertyItem> properties = listView.SourceCollection as IList<PropertyItem>;
                    // Deferred query, so fields appended during this paste are found by later
                    // lookups of the same name.
                    var fields = (from m in properties.OfType<MetadataFieldItem>() select m).Distinct();

                    foreach (var field in pasteItemStructure.Elements())
                    {
                        String fieldName = field.Name.LocalName;

                        // Only the first attribute is read, which is the Value attribute in the
                        // shape ToXML writes.
                        object value = field.FirstAttribute.Value;

                        bool tempBoolResult = false;
                        // bool.TryParse ignores case, so "True" or "false" become booleans; any
                        // other text stays a string.
                        if (bool.TryParse(field.FirstAttribute.Value, out tempBoolResult))
                        {
                            value = tempBoolResult;
                        }

                        MetadataFieldItem fi = (from n in fields
                                                where n.Name == fieldName
                                                select n).FirstOrDefault();

                        if (fi != null)
                        {
                            // An existing field is overwritten only after the user answers Yes;
                            // answering No leaves it as it was.
                            MessageBoxResult result = MessageBox.Show("\"" + fieldName + "\"" + ControlResources.OverwriteFieldMessage,
                                                    ControlResources.OverwriteField, MessageBoxButton.YesNo,
                                                    MessageBoxImage.Exclamation);

                            if (result == MessageBoxResult.Yes)
                            {
                                fi.IsModified = true;
                                fi.DeleteField = false;
                                // Pasted values are set directly, so UpdateOnCommit is false for
                                // both reused and new items.
                                fi.UpdateOnCommit = false;
                                fi.Value = value;
                            }
                        }
                        else
                        {
                            // New items use the metadata and storage given to
                            // EnableMetadataModifications.
                            MetadataFieldItem newField = new MetadataFieldItem(_Metadata,
                                                                               fieldName,
                                                                               _MetadataStorage);

                            newField.IsModified = true;
                            newField.UpdateOnCommit = false;
                            newField.Value = value;
                            properties.Add(newField);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Nothing is removed from the list; items are only marked with DeleteField, and
        /// non-metadata selections are ignored.
        /// </summary>
        private void ExecuteRemoveProperty(Object sender, ExecutedRoutedEventArgs e)
        {
            // The command binding is registered on the window, so the sender is expected to be
            // this window.
            PropertyWindow me = sender as PropertyWindow;

            foreach (Object o in me.SelectedItems)
            {
                MetadataFieldItem item = o as MetadataFieldItem;
                if (item != null)
                {
                    item.DeleteField = true;
                }
            }
            // Clearing the selection afterwards makes CanExecuteRemoveProperty report false until
            // something new is selected.
            me.SelectedItems.Clear();
        }

        #endregion

        #region Event handlers

        private void OK_Click(Object sender, RoutedEventArgs e)
        {
            // Taking focus lets an editor whose binding updates on LostFocus push its value before
            // validation reads `Properties`.
            OKButton.Focus();

            Boolean validated = true;
            if (OKValidationFilter != null)
            {
                validated = OKValidationFilter(Properties);
            }

            // A failed validation leaves the dialog open with no message shown from here.
            if (validated)
            {
                DialogResult = true;
                Close();
            }
        }

        /// <summary>
        /// Raised whenever the panel reports a group change, through
        /// PropertyPanelSelectedGroupChanged.
        /// </summary>
        protected virtual void OnSelectedGroupChanged()
        {
            EventHandler handler = SelectedGroupChanged;
            handler?.Invoke(this, EventArgs.Empty);
        }

        private void OnSupportsTransactionsChanged()
        {
            // Without transactions, edits have nothing to confirm, so OK is hidden and the cancel
            // button is relabelled Close.
            if (SupportsTransactions)
            {
                OKButton.Visibility = Visibility.Visible;
                CancelButton.Content = Localized.GetCommonString(Localized.MoxieCommon.Cancel);
            }
            else
            {
                OKButton.Visibility = Visibility.Collapsed;
                CancelButton.Content = Localized.GetCommonString(Localized.MoxieCommon.Close);
            }
        }

        private void PropertyPanelSelectedGroupChanged(Object sender, EventArgs e)
        {
            OnSelectedGroupChanged();
        }

        private void Window_Loaded(Object sender, RoutedEventArgs e)
        {
            // Styling is applied on Loaded, once the window exists.
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);

            // Skips the focus step quietly when the view or its source list has a different type.
            ListCollectionView listView = Properties as ListCollectionView;

            if (listView != null)
            {
                IList<PropertyItem> properties = listView.SourceCollection as IList<PropertyItem>;

                if(properties != null)
                {
                    //  Set focus to string metadata in PropertyWindow if it exist
                    MetadataFieldItem strField = properties.OfType<MetadataFieldItem>().Where(m => m.IsStringFormat).FirstOrDefault();
                    if(strField != null)    strField.IsFocused = true;
                }

            }
        }

        #endregion
    }
}
