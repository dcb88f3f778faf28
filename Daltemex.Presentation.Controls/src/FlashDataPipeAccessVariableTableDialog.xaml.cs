/*
 * Dialog for editing a list of data pipe access variables, each added with a generated unique name
 * and removed by list selection. A private converter, registered as a resource before the XAML
 * loads, shows value references as text and turns typed text back into a ValueReference by finding
 * a data server on the Server assigned through the dialog. Data references can also be picked
 * through the Dialogs service, which excludes datasheets. Selection and focus handlers keep the
 * selected row and the Remove button consistent with where keyboard focus is.
 */
namespace Daltemex.Presentation.Controls
{
    using Daltemex.Common;
    using Daltemex.Controls;
    using Daltemex.Data;
    using Daltemex.Presentation.Data;
    using Presentation;
    using System;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for FlashDataPipeAccessVariableTableDialog.xaml
    /// </summary>
    public partial class FlashDataPipeAccessVariableTableDialog : Window
    {
        #region Fields

        /// <summary>
        /// Bound as the list's ItemsSource in the constructor, so the add and remove handlers
        /// update the list through collection notifications.
        /// </summary>
        private ObservableCollection<DataPipeAccessVariable> _dataPipeAccessVariables = new ObservableCollection<DataPipeAccessVariable>();

        #endregion

        #region Properties

        public ObservableCollection<DataPipeAccessVariable> DataPipeAccessVariables
        {
            get { return _dataPipeAccessVariables; }
        }

        public IDialogManager Dialogs { get; set; }

        /// <summary>
        /// Stored on the converter, not on the dialog; until it is set, ConvertBack returns null
        /// for every input.
        /// </summary>
        public LocalBackboneServer Server
        {
            get { return _Converter.Server; }
            set { _Converter.Server = value; }
        }

        #endregion

        #region Converter

        private class ValueReferenceConverter : IValueConverter
        {
            /// <summary>
            /// <see cref="IValueConverter.Convert"/>
            /// </summary>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                if (value == null)
                {
                    // A missing reference is shown as empty text.
                    return string.Empty;
                }
                return value.ToString();
            }

            /// <summary>
            /// <see cref="IValueConverter.ConvertBack"/>
            /// </summary>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                var strValue = value as string;
                var local = Server;
                if (string.IsNullOrEmpty(strValue) || local == null)
                {
                    return null;
                }
                // The text is read as "computer|application|…". Text with fewer than two non-empty
                // parts has no match.
                var pair = strValue.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                // Empty parts are dropped, so "A||B" still yields the two parts A and B, while
                // "A|" yields one and fails.
                if (pair.Length < 2)
                {
                    return null;
                }
                // Computer and application names are both matched ordinally, ignoring case.
                var targetServers = local.DataServers.Where(s => string.Compare(s.ComputerName, pair[0], StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(s.ApplicationName, pair[1], StringComparison.OrdinalIgnoreCase) == 0);
                foreach (var serverId in targetServers)
                {
                    // Only the first matching server is used, because the loop returns on its
                    // first pass; the whole text, not just the part after the names, is passed to
                    // ResolvePointer.
                    var connection = local.Connect(serverId);
                    var ptr = connection.ResolvePointer(strValue);
                    return new ValueReference(connection, ptr);
                }
                // Reached when no data server matches the two names.
                return null;
            }

            public LocalBackboneServer Server { get; set; }
        }

        private readonly ValueReferenceConverter _Converter;

        #endregion

        #region Constructor

        public FlashDataPipeAccessVariableTableDialog()
        {
            _Converter = new ValueReferenceConverter();
            // Added before InitializeComponent so the markup can find this key while it loads.
            Resources.Add("ValueReferenceConverter", _Converter);

            InitializeComponent();

            _VariableList.ItemsSource = _dataPipeAccessVariables;
        }

        #endregion

        #region Event handlers

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            // Don't try to resize the dialog.
            WindowHelper.RemoveMinMax(this);
        }

        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            // New variables start with read-write access.
            var newVariable = new DataPipeAccessVariable { Name = GetNextVariableName(), Access = AccessMode.ReadWrite };
            _dataPipeAccessVariables.Add(newVariable);
        }

        private void ExtendedEdit_EditContentClick(object sender, RoutedEventArgs e)
        {
            var eeButton = sender as ExtendedEdit;
            if (eeButton != null)
            {
                var selectedDataReference = eeButton.Content as IDataReference;
                // Accepts only references whose data item is BackboneData and not a datasheet;
                // null references and any other kind of item are rejected.
                Predicate<IDataReference> filter = delegate (IDataReference reference)
                {
                    if (reference != null)
                    {
                        if (reference.GetDataItem() is BackboneData dataItem)
                        {
                            // Filter out Datasheets, as we don't support them in this manner. We do support them in other
                            // areas but that's beyond the scope of what is within this solution at this point in time.
                            return dataItem.DataType != BackboneDataType.DataSheetDataType;
                        }
                    }
                    return false;
                };
                // The button's content changes only when the selection dialog reports success.
                if (Dialogs.SelectData(selectedDataReference, filter, out selectedDataReference, true))
                {
                    eeButton.Content = selectedDataReference;
                }
            }
        }

        /// <summary>
        /// Returns one more than the highest numeric suffix found, so gaps are not reused: with
        /// Variable1, Variable3 and Other, the result is Variable4.
        /// </summary>
        private string GetNextVariableName()
        {
            var seed = 1;
            foreach (var variable in _dataPipeAccessVariables)
            {
                // A bare "Variable" leaves an empty suffix that fails to parse and is ignored;
                // "Variable03" counts as 3.
                if (variable.Name.StartsWith("Variable") && int.TryParse(variable.Name.Substring("Variable".Length), out var suffix) && suffix >= seed)
                {
                    seed = suffix + 1;
                }
            }
            return string.Format("{0}{1}", "Variable", seed);
        }

        private void ListBoxItem_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (sender is Border binding)
            {
                // Selects the row whose templated Border gains keyboard focus, so clicking into an
                // editor inside a row also selects that row.
                if (binding.TemplatedParent is ListBoxItem listBoxItem && listBoxItem.IsKeyboardFocusWithin)
                {
                    listBoxItem.IsSelected = true;
                }
            }
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            // SelectedIndex indexes straight into the bound collection; -1 means no selection and
            // removes nothing.
            var selectedIndex = _VariableList.SelectedIndex;
            if (selectedIndex >= 0)
            {
                _dataPipeAccessVariables.RemoveAt(selectedIndex);
            }
        }

        private void _VariableList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_VariableList.SelectedIndex != -1)
            {
                if (_VariableList.ItemContainerGenerator.ContainerFromIndex(_VariableList.SelectedIndex) is ListBoxItem listBoxItem)
                {
                    // When the row container itself has focus, or focus is outside the row, moving
                    // focus to the next element places it inside the selected row.
                    if (!listBoxItem.IsKeyboardFocusWithin || listBoxItem.IsKeyboardFocused)
                    {
                        listBoxItem.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                    }
                }
                // Remove is enabled only while a row is selected.
                _RemoveButton.IsEnabled = true;
            }
            else
            {
                _RemoveButton.IsEnabled = false;
            }
        }
        #endregion
    }
}
