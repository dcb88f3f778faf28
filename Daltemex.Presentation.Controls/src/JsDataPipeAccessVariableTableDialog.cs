using System.Collections.ObjectModel;
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Controls;
namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Represents a dialog for displaying and modifying the back-end-variables.
    /// </summary>
    /// <remarks>
    /// The dialog content does not currently support data binding to a collection of variables.
    /// Instead, to get the results, fill the <see cref="DataPipeAccessVariables"/> collection then read the
    /// <see cref="DataPipeAccessVariables"/> collection after the dialog is closed.
    /// </remarks>
    public partial class JsDataPipeAccessVariableTableDialog : Window
    {
        #region Fields

        /// <summary>
        /// Stores the data pipe access ranges in an observable collection.
        /// </summary>
        private ObservableCollection<DataPipeAccessVariable> _dataPipeAccessVariables = new ObservableCollection<DataPipeAccessVariable>();

        /// <summary>
        /// A converter for a value reference.
        /// </summary>
        private readonly ValueReferenceConverter _Converter;

        #endregion

        #region Properties

        /// <summary>
        /// Gets an observable collection of data pipe variables, that can be data bound in the UI to view or modify or submit the data pipe variables.
        /// </summary>
        public ObservableCollection<DataPipeAccessVariable> DataPipeAccessVariables
        {
            // The same collection instance is bound to the list, so callers fill it before showing
            // and read it after closing.
            get { return _dataPipeAccessVariables; }
        }

        /// <summary>
        /// A colllection of Interfaces that are a bundle of the XAML view codbehind's manager collections .
        /// </summary>
        /// <value>Manager interfaces.</value>
        public IDialogManager Dialogs { get; set; }

        /// <summary>
        /// The server associated with the reference.
        /// </summary>
        public LocalBackboneServer Server
        {
            get { return _Converter.Server; }
            // Value text entered by the user is resolved against this server; with no server,
            // converting back yields null.
            set { _Converter.Server = value; }
        }

        /// <summary>
        /// Gets or sets if the data keeps in sync for a both directions or if it is set from server to client only
        /// </summary>
        public bool TwoWay
        {
            get { return _twoWay; }
            set
            {
                _twoWay = value;
                // The list control's Name is overwritten with "True" or "False" to carry the flag.
                _VariableList.Name = value.ToString();
            }
        }

        #endregion

        #region Constructor

        private bool _twoWay;

        /// <summary>
        /// Initializes a new instance of the JsVariableTableDialog.xaml class.
        /// </summary>
        public JsDataPipeAccessVariableTableDialog()
        {
            // prepare converter and resource
            _Converter = new ValueReferenceConverter();
            // The converter must be in Resources before InitializeComponent, because the item
            // template finds it as a StaticResource.
            Resources.Add("ValueReferenceConverter", _Converter);

            // load controls
            InitializeComponent();

            // bind the collection of data pipe access variable
            _VariableList.ItemsSource = _dataPipeAccessVariables;
        }
        #endregion

        #region Event Handlers

        protected override void OnActivated(EventArgs e)
        {           
            base.OnActivated(e);
            // Run on every activation so the minimise and maximise buttons stay removed.
            WindowHelper.RemoveMinMax(this);            
        }

        /// <summary>
        /// Adds a new data pipe variable to the collection in the dialog.
        /// </summary>
        /// <param name="sender">Specifies the object where the event handler is attached.</param>
        /// <param name="e">Provides values for the routed event data.</param>
        private void AddButton_Click(object sender, RoutedEventArgs e)
        {
            DataPipeAccessVariable DataPipeAccessVariable = new DataPipeAccessVariable()
            {
                Name = GetNextVariableName(),
                Access = AccessMode.ReadWrite,
            };

            _dataPipeAccessVariables.Add(DataPipeAccessVariable);
        }

        /// <summary>
        /// The content-edit click event handler.
        /// </summary>
        /// <param name="sender">Specifies the object where the event handler is attached.</param>
        /// <param name="e">Provides values for the routed event data.</param>
        private void ExtendedEdit_EditContentClick(object sender, RoutedEventArgs e)
        {
            ExtendedEdit editControl = sender as ExtendedEdit;
            if (editControl != null)
            {
                var currentValue = editControl.Content as IDataReference;

                // filter predicate
                Predicate<IDataReference> predicate = (DataReference) =>
                {
                    if (DataReference != null)
                    {
                        var source = DataReference.GetDataItem() as BackboneData;
                        if (source != null)
                        {
                            return source.DataType != (BackboneDataType.DataSheetDataType);
                        }
                    }

                    return false;
                };

                IDataReference reference;

                // Dialogs must be set before this is clicked, or this line throws.
                if (Dialogs.SelectData(currentValue, predicate, out reference, false))
                {
                    editControl.Content = reference;
                }
            }
        }

        /// <summary>
        /// Removes the selected data pipe variable from the collection in the dialog.
        /// </summary>
        /// <param name="sender">Specifies the object where the event handler is attached.</param>
        /// <param name="e">Provides values for the routed event data.</param>
        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            int index = _VariableList.SelectedIndex;
            if (index >= 0)
            {
                // Removes by selected index, which matches the collection order since the list is
                // bound straight to it.
                _dataPipeAccessVariables.RemoveAt(index);
            }
        }

        #endregion

        #region Private Helpers

        /// <summary>
        /// Gets a suitable next variable name for a new variable.
        /// </summary>
        /// <returns>Suitable next variable name for a new variable.</returns>
        private string GetNextVariableName()
        {
            // Picks one above the highest number already used; with Variable1 and Variable4 the
            // next is Variable5, and with none it is Variable1.
            int identifyingNumber = 1;
            int value;

            foreach (DataPipeAccessVariable DataPipeAccessVariable in _dataPipeAccessVariables)
            {
                // Names not of the form Variable plus a number, such as VariableX, are ignored; a
                // null name would throw here.
                if (DataPipeAccessVariable.Name.StartsWith("Variable")
                    && int.TryParse(DataPipeAccessVariable.Name.Substring("Variable".Length), out value))
                {
                    // The numbers need not be in order, so every entry is compared.
                    if (value >= identifyingNumber)
                    {
                        identifyingNumber = value + 1;
                    }
                }
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}{1}", "Variable", identifyingNumber);
        }

        /// <summary>
        /// Select the list item when it receives keyboard focus (e.g. when tabbed to).
        /// </summary>
        /// <param name="sender">Specifies the object where the event handler is attached.</param>
        /// <param name="e">Provides values for the dependency property changed event data.</param>
        private void ListBoxItem_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Border border = sender as Border;
            if (border != null)
            {
                ListBoxItem item = border.TemplatedParent as ListBoxItem;
                if (item != null)
                {
                    // Selecting the row when focus moves into it keeps Remove pointing at the row
                    // the user is typing in.
                    if (item.IsKeyboardFocusWithin)
                    {
                        item.IsSelected = true;
                    }
                }
            }
        }

        /// <summary>
        /// Accepts changes and closes the data pipe variables dialog.
        /// </summary>
        /// <param name="sender">Specifies the object where the event handler is attached.</param>
        /// <param name="e">Provides values for the routed event data.</param>
        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Updates the remove button enabled status when the selection changes.
        /// </summary>
        /// <param name="sender">Specifies the object where the event handler is attached.</param>
        /// <param name="e">Provides values for the selection changed event data.</param>
        private void _VariableList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
                        
            if (_VariableList.SelectedIndex != -1)
            {               
                ListBoxItem listBoxItem = _VariableList.ItemContainerGenerator.ContainerFromIndex(
                    _VariableList.SelectedIndex) as ListBoxItem;

                if (listBoxItem != null)
                {
                    // When the row itself or nothing inside it has focus, focus moves on into its
                    // first editor, so keyboard selection lands in the name box.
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

        /// <summary>
        /// Coverts a value reference to and from a string.
        /// </summary>
        private class ValueReferenceConverter : IValueConverter
        {
            /// <summary>
            /// Gets or sets the back-end server.
            /// </summary>
            public LocalBackboneServer Server { get; set; }

            #region IValueConverter Members

            /// <summary>
            /// Converts, or translates, a value.
            /// </summary>
            /// <param name="value">A value in the context of some binding.</param>
            /// <param name="targetType">The type of the object with which the value is associated.</param>
            /// <param name="parameter">An optional parameter.</param>
            /// <param name="culture">The culture to use in the converter.</param>
            /// <returns>
            /// A value as produced by the concrete implementation.
            /// </returns>
            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Null shows as an empty string.
                if (value == null) return string.Empty;
                return value.ToString();
            }

            /// <summary>
            /// Converts, or translates, a converted value back to its unconverted form.
            /// </summary>
            /// <param name="value">A value that is produced by the binding target.</param>
            /// <param name="targetType">The type to convert to.</param>
            /// <param name="parameter">An optional parameter to be used in the converter logic.</param>
            /// <param name="culture">The culture to be used in the converter.</param>
            /// <returns>
            /// A value as produced by the concrete implementation.
            /// </returns>
            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                string expression = value as string;
                LocalBackboneServer server = Server;

                // An empty expression or no server gives null, clearing the reference.
                if (string.IsNullOrEmpty(expression) || server == null)
                {
                    return null;
                }

                // The text before the first bar is matched against the computer name and the next
                // part against the application name, both ignoring case.
                string[] parts = expression.Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                // Fewer than two parts cannot name a data server, so null is returned.
                if (parts.Length < 2)
                {
                    return null;
                }

                var identifiers = server.DataServers.Where(
                    (s) => string.Compare(s.ComputerName, parts[0], StringComparison.OrdinalIgnoreCase) == 0
                    && string.Compare(s.ApplicationName, parts[1], StringComparison.OrdinalIgnoreCase) == 0)
                    .ToList();

                // Only the first matching server is used; the loop returns on its first pass.
                foreach (var identifier in identifiers)
                {
                    var connection = server.Connect(identifier);
                    // The whole expression, bars included, is passed on to be resolved.
                    var pointer = connection.ResolvePointer(expression);

                    return new ValueReference(connection, pointer);
                }

                return null;
            }
            #endregion
        }
    }
}
