/*
 * Shows a list of CheckableItem entries as a check-box dropdown with an extra All entry at the top
 * that selects or clears every item. Assigning ItemsSource rebuilds the internal list, All first
 * and then the caller's own item objects so selections change them in place, and hands it to the
 * inner dropdown. Each check-box click keeps All consistent with the other items, refreshes the
 * button text and tooltip through SetText and raises SelectionsChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interaction logic for MultiSelectDropdown.xaml
    /// </summary>
    public partial class MultiSelectDropdown : UserControl
    {
        #region Fields and Properties

        public event EventHandler SelectionsChanged
        {
            add { _selectionsChanged += value; }
            remove { _selectionsChanged -= value; }
        }
        private event EventHandler _selectionsChanged;

        public static readonly DependencyProperty DefaultTextProperty =
            DependencyProperty.Register("DefaultText", typeof(string), typeof(MultiSelectDropdown),
                                       new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Only assigning a different list runs OnItemsSourceChanged; adding to or removing from
        /// the current list, or assigning the same instance again, leaves the dropdown as it was.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(List<CheckableItem>),
                                        typeof(MultiSelectDropdown),
                                        new FrameworkPropertyMetadata(null, OnItemsSourceChanged));

        public static readonly DependencyProperty TextProperty =
             DependencyProperty.Register("Text", typeof(string), typeof(MultiSelectDropdown),
             new UIPropertyMetadata(string.Empty));

        private string AllSelectText = Daltemex.Controls.Properties.Resources.FilterAll;

        /// <summary>
        /// All entry at index 0 whenever items exist, followed by the ItemsSource items; SetText
        /// and CheckBox_Click rely on that order.
        /// </summary>
        private List<CheckableItem> _filterList;

        /// <summary>
        /// Item count at which the control is disabled and shows the All text; checked only when
        /// ItemsSource is assigned, and with the default 0 an empty list disables it.
        /// </summary>
        public int EmptyCount { get; set; }

        public string FiltersString { get; set; }

        public bool IsDropDownOpen
        {
            get { return _multiSelectDropdown.IsDropDownOpen; }
        }

        public List<CheckableItem> ItemsSource
        {
            get { return (List<CheckableItem>)GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public string Text
        {
            get { return string.Format(" {0}", GetValue(TextProperty) as string); }
            set { this.SetValue(TextProperty, value); }
        }
        #endregion Fields and Properties

        #region Constructors

        public MultiSelectDropdown()
        {
            InitializeComponent();
            EmptyCount = 0;
            _filterList = new List<CheckableItem>();
            // This All entry is replaced straight away: the assignment below runs
            // OnItemsSourceChanged, which clears the list and, for an empty source, leaves it
            // empty and disables the control.
            _filterList.Add(new CheckableItem(AllSelectText));

            ItemsSource = new List<CheckableItem>();
            SetText();
            
            
        }
        #endregion Constructors

        #region Methods

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            var check = (CheckBox)sender;
            
            // The All entry is recognised by its displayed text, not by its position.
            if (string.Compare(check.Content.ToString(), AllSelectText, StringComparison.OrdinalIgnoreCase) == 0)
            {
                // An indeterminate three-state check box counts as selected.
                bool isSelected = true;
                if (check.IsChecked != null)
                {
                    if (check.IsChecked != null) isSelected = (bool)check.IsChecked;
                }
                foreach (CheckableItem item in _filterList)
                {
                    item.IsSelected = isSelected;
                }
            }
            else
            {
                int selectedCount = 0;
                foreach(CheckableItem item in _filterList)
                {
                    if (item.IsSelected && item.Name != AllSelectText)
                    { 
                        selectedCount++;
                    }
                }
                // All is ticked only when every real item is selected: with All plus 3 items the
                // list holds 4, so 3 selected items tick All and 2 clear it.
                if (selectedCount == _filterList.Count-1)
                    _filterList.FirstOrDefault(i => i.Name == AllSelectText).IsSelected = true;
                else
                    _filterList.FirstOrDefault(i => i.Name == AllSelectText).IsSelected = false;
            }
            
            SetText();

            if (_selectionsChanged != null)
            {
                _selectionsChanged(this, new EventArgs());
            }
        }

        private void DisplayInControl()
        {
            IsEnabled = true;

            if (ItemsSource != null)
            {
                // Only a non-null source clears the list; with null the previous entries remain.
                _filterList.Clear();

                // Add ALL item to the front of the list and set to to selected if all other items are selected.
                if (ItemsSource.Count > 0)
                {
                    bool allItemsAreSelected = ItemsSource.All(f => f.IsSelected == true);
                    _filterList.Add(new CheckableItem(AllSelectText, allItemsAreSelected));
                }

                foreach (var item in ItemsSource)
                {
                    _filterList.Add(item);
                }

                // The list instance never changes, so the inner ItemsSource is set to null first
                // to make it rebuild its items.
                _multiSelectDropdown.ItemsSource = null;
                _multiSelectDropdown.ItemsSource = _filterList;
            }

            SetText();

            // Runs after SetText, so a null source or one of EmptyCount items always ends disabled
            // with the All text.
            if (ItemsSource == null || ItemsSource.Count == EmptyCount)
            {
                IsEnabled = false;
                UpdateToggeButtonText(AllSelectText);
            }
        }

        private static void OnItemsSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MultiSelectDropdown multiSelectDropdown = (MultiSelectDropdown)d;

            multiSelectDropdown.DisplayInControl();
        }

        private void SetText()
        {
            FiltersString = string.Empty;
            // An empty list or a ticked All entry at index 0 both display All.
            if (_filterList.Count==0 || _filterList[0].IsSelected)
            {
                UpdateToggeButtonText(AllSelectText);
                ToolTip = Daltemex.Controls.Properties.Resources.FilterAllDescription;
            }
            else if (_filterList.Any(f => f.IsSelected))
            {
                UpdateToggeButtonText(Daltemex.Controls.Properties.Resources.FilterVarious);
                StringBuilder sb = new StringBuilder();

                foreach (CheckableItem item in _filterList)
                {
                    if (item.IsSelected)
                        sb.AppendLine(item.Name);
                }
                // AppendLine ends every name with a newline; cutting at the last one gives names A
                // and C on two lines with no trailing break, and Any above ensures lastIndex is
                // never negative.
                var filterString = sb.ToString();
                var lastIndex = filterString.LastIndexOf(Environment.NewLine);
                filterString = filterString.Substring(0, lastIndex);
                ToolTip = filterString;
            }
            else
            {
                UpdateToggeButtonText(Daltemex.Controls.Properties.Resources.FilterNone);
                ToolTip = Daltemex.Controls.Properties.Resources.FilterNoneDescription;
            }
        }

        private void UpdateToggeButtonText(string text)
        {
            // Stores the text with a single leading space.
            Text = string.Format(" {0}", text);
        }

        #endregion Methods
    }
}
