/*
 * Lets the user build a list of filter rows plus a result limit, and converts them to and from an
 * XML string. Rows are FilterLine controls held both in the list box and in _Lines. Each row's add
 * and remove buttons call back into AddRow and RemoveRow, which also resize the window so that up
 * to ten rows show without scrolling. Setting FilterXML parses the XML and rebuilds the rows, and
 * pressing OK writes the rows back into FilterXML before closing.
 */
namespace Daltemex.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Daltemex.LogViewer.FilterParser;
    using Daltemex.Controls.Resource;
    using System.Windows.Controls;

    public partial class FilterDialog : Window
    {
 



        #region Initilization

        private List<FilterField> _Fields;
        private List<string> _UsedFields;
        private List<FilterLine> _Lines;
        SpinEdit SpinEditLimit;
        FilterField _defaultValue;

        /// <summary>
        /// Beyond this many rows the list box stops growing and scrolls instead; _ScrollBarShift is
        /// the extra width added for that scrollbar.
        /// </summary>
        private int _MaxItems = 10;
        private int _ScrollBarShift = 18;
        private int _MinItems = 1;
        /// <summary>
        /// Shown when the dialog opens, and restored when loaded XML holds no filters.
        /// </summary>
        private int _DefaultLimit = 5000;
        public FilterDialog(List<FilterField> fields, FilterField defaultValue)
        {
            _Lines = new List<FilterLine>();
            _defaultValue = defaultValue;
            // InitializeComponent must run before the spin editor and first row are added to the
            // XAML containers.
            InitializeComponent();
            SpinEditLimit = new SpinEdit();
            SpinEditLimit.Minimum = 1;
            SpinEditLimit.Value = _DefaultLimit;
            SpinEditHolder.Children.Add(SpinEditLimit);
            _Fields = fields;
            _UsedFields = new List<string>();
            AddRow(null);

            // A single remaining row cannot be removed, so its remove button starts disabled.
            if (_ListBoxFilters.Items.Count == 1) { (_ListBoxFilters.Items[0] as FilterLine)._ButtonRemoveRow.IsEnabled = false; }
        }
        #endregion

        #region Definition
        /// <summary>
        /// Get/Set XML defining current filters
        /// </summary>
        public string FilterXML
        {
            get { return _FilterXML; }

            set
            {
                _FilterXML = value;
                // Assigning this replaces the current rows at once, so setting it before showing
                // the dialog pre-fills the filters.
                PopulateFilters(_FilterXML);
            }
        }
        private string _FilterXML = string.Empty;
        #endregion

        #region Events
        private void temp_RemoveRowClicked(object sender, RoutedEventArgs e)
        {
            RemoveRow(sender as FilterLine);
        }

        private void temp_AddRowClicked(object sender, RoutedEventArgs e)
        {
            AddRow(sender as FilterLine);
        }

        private void _ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void _ButtonOK_Click(object sender, RoutedEventArgs e)
        {
            // FilterXML is rebuilt here, so the caller should read it only after ShowDialog
            // returns true.
            MakeXML();
            DialogResult = true;
        }
        #endregion

        #region Methods
        private int UniqueValues(List<FilterField> list)
        {
            List<string> temp = new List<string>();

            foreach (FilterField ff in list)
            {
                temp.Add(ff.DisplayString);
            }

            // j advances only when nothing was removed, because RemoveAt shifts the next item into
            // slot j. Matching ignores case, so "Level", "level", "Source" gives a count of 2.
            for (int i = 0; i < temp.Count; i++)
            {
                for (int j = i + 1; j < temp.Count;)
                {
                    if (temp[i].ToLower() == temp[j].ToLower())
                    {
                        temp.RemoveAt(j);
                    }
                    else
                    {
                        j++;
                    }
                }
            }

            return temp.Count;
        }
        private FilterLine AddRow(FilterLine sender)
        {
            // A row is added only while the used count differs from the number of distinct display
            // names; otherwise callers receive null.
            if (_UsedFields.Count != UniqueValues(_Fields))
            {
                FilterLine temp;

                temp = new FilterLine(_Fields, _defaultValue);
                _Lines.Add(temp);
                temp.AddRowClicked += new RoutedEventHandler(temp_AddRowClicked);
                temp.RemoveRowClicked += new RoutedEventHandler(temp_RemoveRowClicked);

                if (sender == null)
                {
                    _ListBoxFilters.Items.Add(temp);
                }
                else
                {
                    // A row added from another row's add button is inserted directly below that
                    // row.
                    _ListBoxFilters.Items.Insert(_ListBoxFilters.Items.IndexOf(sender) + 1, temp);
                }
                if (_ListBoxFilters.Items.Count <= _MaxItems)
                {
                    // The window grows by the same amount as the list box, which is one row height
                    // plus 4 for spacing. This happens only while there are at most ten rows.
                    double adjust = _ListBoxFilters.Height;
                    _ListBoxFilters.Height += temp.Height + 4;
                    this.Height += _ListBoxFilters.Height - adjust;
                }

                // The eleventh row brings in a scrollbar, so the width increases once.
                if (_ListBoxFilters.Items.Count == _MaxItems + 1)
                {
                    this.Width += _ScrollBarShift;
                }

                // Once a second row exists, the first row can be removed again.
                if (_ListBoxFilters.Items.Count == _MinItems + 1)
                {
                    (_ListBoxFilters.Items[0] as FilterLine)._ButtonRemoveRow.IsEnabled = true;
                }

                if (_ListBoxFilters.Items.Count == _MinItems)
                {
                    (_ListBoxFilters.Items[0] as FilterLine)._ButtonRemoveRow.IsEnabled = false;
                }
                return temp;
            }
            return null;
        }

        private void RemoveRow(FilterLine sender)
        {
            _ListBoxFilters.Items.Remove(sender);

            if (_ListBoxFilters.Items.Count == _MinItems)
            {
                (_ListBoxFilters.Items[0] as FilterLine)._ButtonRemoveRow.IsEnabled = false;
            }

            // This mirrors AddRow. Going from 11 rows to 10 leaves the height unchanged, but the
            // width shrinks because the scrollbar disappears.
            if (_ListBoxFilters.Items.Count < _MaxItems)
            {
                double adjust = _ListBoxFilters.Height;
                _ListBoxFilters.Height -= sender.Height + 4;
                this.Height -= adjust - _ListBoxFilters.Height;
            }

            if (_ListBoxFilters.Items.Count == _MaxItems)
            {
                this.Width -= _ScrollBarShift;
            }

            _Lines.Remove(sender);
        }


        private void MakeXML()
        {
            _FilterXML = string.Empty;
            // The limit becomes an attribute of the root element, and each row appends its own XML
            // fragment in list order.
            _FilterXML += string.Format("<Filters Limit='{0}'>\r\n",SpinEditLimit.Value.ToString());
            for (int ii = 0; ii < _ListBoxFilters.Items.Count; ii++)
            {
                _FilterXML += (_ListBoxFilters.Items[ii] as FilterLine).GenerateXml();
            }
            _FilterXML += string.Format("</Filters>\r\n", SpinEditLimit.Value.ToString());
        }

        private void PopulateFilters(string xml)
        {
            FilterXMLParser parser = new FilterXMLParser();
            parser.Load(xml);
            SpinEditLimit.Value=parser.GetLimit();
            List<Filter> filters = parser.GetFilters();

            if (filters.Count > 0)
            {
                //Remove the initial filter row, there is always 1
                RemoveRow(_ListBoxFilters.Items[0] as FilterLine);

                //Add all the filters
                foreach (Filter temp in filters)
                {
                    // Rows are appended with a null sender, so their order matches the order of
                    // the filters in the XML.
                    FilterLine filterLine = AddRow(null);
                    filterLine.LoadFilter(temp);
                }
            }
            else
            {
                // When there are no filters, the limit just read from the XML is replaced by the
                // default.
                SpinEditLimit.Value = _DefaultLimit;
            }
        }
        #endregion
    }
}
