/*
 * A ListView whose GridView columns sort the items when their headers are clicked. OnInitialized
 * loads three header templates from a resource dictionary, hooks the click handler and applies the
 * default column's ascending sort. The header handler picks the direction and swaps the arrow
 * templates. Sort stores the property name and direction in the shared ListViewComparer and
 * installs it as CustomSort on the default collection view. OnItemsSourceChanged reapplies the
 * last sort whenever new items arrive. All values are compared as strings.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.ComponentModel;
using System.Windows.Media.Animation;
using System.Linq;

namespace Daltemex.Controls
{
    public class SortableListView : ListView
    {
        #region Inner Classes

        /// <summary>
        /// Sorts by the string form of one named property, read through TypeDescriptor so that any
        /// object exposing that property can be compared.
        /// </summary>
        public class ListViewComparer : IComparer
        {
            /// <summary>
            /// SortableListView sets this to Ascending before use, and Sort overwrites it on every
            /// call.
            /// </summary>
            private ListSortDirection _SortDirection = ListSortDirection.Descending;
            private string _SortBy;

            public ListSortDirection SortDirection
            {
                get { return this._SortDirection; }
                set { this._SortDirection = value; }
            }

            public string SortBy
            {
                get { return this._SortBy; }
                set { this._SortBy = value; }
            }

            int IComparer.Compare(object x, object y)
            {
                // With no property chosen, every pair counts as equal.
                if (string.IsNullOrEmpty(this._SortBy))
                {
                    return 0;
                }

                // Null items, a missing property and null or empty values all return 0, so such
                // items count as equal to anything they meet.
                if (x == null || y == null)
                    return 0;

                // Get the properties of the objects being compared.
                PropertyDescriptorCollection properties1 = TypeDescriptor.GetProperties(x);
                PropertyDescriptorCollection properties2 = TypeDescriptor.GetProperties(y);

                // The PropertyDescriptorCollection indexer returns null for an unknown name, which
                // the check below catches.
                PropertyDescriptor property1 = properties1[ this._SortBy];
                if (property1 == null)
                {
                    return 0;
                }
                PropertyDescriptor property2 = properties2[ this._SortBy];
                if (property2 == null)
                {
                    return 0;
                }

                // Numbers are compared as text with the current culture's string rules. For
                // example, 10 and 9 become "10" and "9", and "10" comes first in ascending order
                // because '1' sorts before '9'.
                string strProperty1Value = Convert.ToString(property1.GetValue(x));
                string strProperty2Value = Convert.ToString(property2.GetValue(y));

                if (string.IsNullOrEmpty(strProperty1Value) || string.IsNullOrEmpty(strProperty2Value))
                    return 0;

                // Ascending is 0 in ListSortDirection, so ascending multiplies by 1 and
                // descending by -1. For "a" against "b", CompareTo gives -1, ascending yields -1 and
                // descending yields 1.
                return ((this._SortDirection == ListSortDirection.Ascending ? 1 : -1)*  strProperty1Value.CompareTo(strProperty2Value));
            }
        }
        #endregion

        #region Dependency Properties

        /// <summary>
        /// The three template properties are only checked for being empty; the templates actually
        /// applied are the ones loaded from the resource dictionary under fixed keys. Setting one
        /// of these properties to an empty string makes header clicks give that header state no
        /// template.
        /// </summary>
        public static readonly DependencyProperty ColumnHeaderSortedAscendingTemplateProperty =
            DependencyProperty.Register("ColumnHeaderSortedAscendingTemplate",
            typeof(string), typeof(SortableListView),
            new UIPropertyMetadata("HeaderTemplateArrowUp"));

        public static readonly DependencyProperty ColumnHeaderSortedDescendingTemplateProperty =
         DependencyProperty.Register("ColumnHeaderSortedDescendingTemplate",
         typeof(string), typeof(SortableListView),
         new UIPropertyMetadata("HeaderTemplateArrowDown"));

        public static readonly DependencyProperty ColumnHeaderNotSortedTemplateProperty =
         DependencyProperty.Register("ColumnHeaderNotSortedTemplate",
         typeof(string), typeof(SortableListView),
         new UIPropertyMetadata("HeaderTemplateTransparent"));

        public string ColumnHeaderSortedAscendingTemplate
        {
            get { return (string)this.GetValue(ColumnHeaderSortedAscendingTemplateProperty); }
            set { this.SetValue(ColumnHeaderSortedAscendingTemplateProperty, value); }
        }

        public string ColumnHeaderSortedDescendingTemplate
        {
            get { return (string)this.GetValue(ColumnHeaderSortedDescendingTemplateProperty); }
            set { this.SetValue(ColumnHeaderSortedDescendingTemplateProperty, value); }
        }

        public string ColumnHeaderNotSortedTemplate
        {
            get { return (string)this.GetValue(ColumnHeaderNotSortedTemplateProperty); }
            set { this.SetValue(ColumnHeaderNotSortedTemplateProperty, value); }
        }
        #endregion

        #region Private Fields

        /// <summary>
        /// The column whose header shows the current sort. Clicking it again flips the direction;
        /// clicking another column starts over at ascending.
        /// </summary>
        private SortGridViewColumn  _LastSortedOnColumn = null;

        /// <summary>
        /// Every Sort call sets this, even when there are no items yet, and the next click on the
        /// same column reads it to toggle the direction.
        /// </summary>
        private ListSortDirection _LastDirection = ListSortDirection.Ascending;

        private DataTemplate _HeaderTemplateArrowUp;

        private DataTemplate _HeaderTemplateArrowDown;

        private DataTemplate _HeaderTemplateTransparent;

        /// <summary>
        /// OnInitialized creates this when View is a GridView, and Sort and OnItemsSourceChanged
        /// use it afterwards.
        /// </summary>
        public ListViewComparer ViewComparer = null;

        /// <summary>
        /// The collection view that last received the comparer, kept so the sort can be removed
        /// when ItemsSource is cleared.
        /// </summary>
        private ListCollectionView _View;
        #endregion

        protected override void OnInitialized(EventArgs e)
        {
            #region Load Column Header Templates from XAML resource

            // The pack URI points at a XAML resource dictionary compiled into the
            // Daltemex.Controls assembly. A missing key leaves the matching template field null.
            ResourceDictionary dict = Application.LoadComponent(new Uri("/Daltemex.Controls;Component/SortableGridResources.xaml", UriKind.Relative)) as ResourceDictionary;

            if (dict.Contains("HeaderTemplateArrowUp"))
            {
                this._HeaderTemplateArrowUp = dict["HeaderTemplateArrowUp"] as DataTemplate;
            }
            if (dict.Contains("HeaderTemplateArrowDown"))
            {
                this._HeaderTemplateArrowDown = dict["HeaderTemplateArrowDown"] as DataTemplate;
            }
            if (dict.Contains("HeaderTemplateTransparent"))
            {
                this._HeaderTemplateTransparent = dict["HeaderTemplateTransparent"] as DataTemplate;
            }

            #endregion

            // Header clicks bubble up as ButtonBase.Click routed events, so one handler on the
            // list catches clicks on every column header.
            this.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(this.GridViewColumnHeaderClickedHandler));
            GridView view = this.View as GridView;
            if (view != null)
            {
                SortGridViewColumn sortColumn = null;
                //Find the column with the SortProperty specified (the property that the GridView should sort on).
                //This Grid can have any number of columns, but one of them should specify the the Column indicating what property to sort on.
                foreach (var item in view.Columns)
                {
                    // After the loop, sortColumn is the first SortGridViewColumn marked
                    // IsDefaultSortColumn, or null. A non-default match is reset so it is not
                    // mistaken for the result.
                    sortColumn = item as SortGridViewColumn;
                    if (sortColumn != null)
                    {
                        if (sortColumn.IsDefaultSortColumn)
                        {
                            break;
                        }
                        sortColumn = null;
                    }
                }
                // The comparer is created even when no column is the default, so a later header
                // click can still sort.
                this.ViewComparer = new ListViewComparer();
                this.ViewComparer.SortDirection = ListSortDirection.Ascending;
                if (sortColumn != null)
                {
                    _LastSortedOnColumn = sortColumn;
                    // If ItemsSource is still null, this call only records the direction. Because
                    // _LastSortedOnColumn is already set, OnItemsSourceChanged applies the sort
                    // once items arrive.
                    Sort(sortColumn.SortPropertyName, ListSortDirection.Ascending);

                    if (!string.IsNullOrEmpty(this.ColumnHeaderSortedAscendingTemplate))
                    {
                        sortColumn.HeaderTemplate = this._HeaderTemplateArrowUp;
                    }
                    // Selects the first item in the sorted order.
                    this.SelectedIndex = 0;
                }
            }

            base.OnInitialized(e);
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);

            if (newValue != null)
            {
                // The default view is shared by every control bound to the same source, so the
                // custom sort shows there too.
                this._View = CollectionViewSource.GetDefaultView(this.ItemsSource) as ListCollectionView;
                if (this._View != null)
                {
                    this._View.CustomSort = this.ViewComparer;
                }
                // Reapplies the column and direction of the last sort to the new items; Sort
                // installs the comparer again and refreshes the view.
                if (_LastSortedOnColumn != null)
                {
                    this.Sort(_LastSortedOnColumn.SortPropertyName, ViewComparer.SortDirection);
                }
            }
            else
            {
                if (this._View != null)
                {
                    // Detaches the comparer so the old source's default view no longer carries
                    // this list's custom sort.
                    this._View.CustomSort = null;
                    this._View = null;
                }
            }
        }

        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {
            // Clicks from other buttons inside the list also arrive here. Only column headers pass
            // this check, and the padding header that fills the space to the right of the last
            // column is skipped.
            GridViewColumnHeader headerClicked = e.OriginalSource as GridViewColumnHeader;
            if (headerClicked != null &&
                headerClicked.Role != GridViewColumnHeaderRole.Padding)
            {
                SortGridViewColumn clickedGridViewColumn = headerClicked.Column as SortGridViewColumn;
                // Plain GridViewColumns and columns without a SortPropertyName do not sort.
                if (clickedGridViewColumn != null && !string.IsNullOrEmpty(clickedGridViewColumn.SortPropertyName))
                {
                    ListSortDirection direction;
                    // newSort marks a switch to another column. The switch is detected by property
                    // name, ignoring case, so two columns that share a property name count as the
                    // same. Example sequence: a first click on Name sorts ascending, a second
                    // click on Name gives descending, a third gives ascending again, and a click
                    // on Age then sorts Age ascending.
                    bool newSort = false;
                    //Determine if a new column is being sorted, as that will set back the direction in which to sort (ASC).
                    if (this._LastSortedOnColumn == null ||
                        string.IsNullOrEmpty(this._LastSortedOnColumn.SortPropertyName) ||
                        ! string.Equals(clickedGridViewColumn.SortPropertyName,
                                        this._LastSortedOnColumn.SortPropertyName,
                                        StringComparison.InvariantCultureIgnoreCase))
                    {
                        newSort = true;
                        direction = ListSortDirection.Ascending;
                    }
                    else
                    {
                        if (this._LastDirection == ListSortDirection.Ascending)
                        {
                            direction = ListSortDirection.Descending;
                        }
                        else
                        {
                            direction = ListSortDirection.Ascending;
                        }
                    }

                    string sortPropertyName = clickedGridViewColumn.SortPropertyName;

                    //Sort the data.
                    Sort(sortPropertyName, direction);

                    // The clicked header gets the arrow that matches the new direction, or no
                    // template if the matching template property is empty.
                    if (direction == ListSortDirection.Ascending)
                    {
                        if (!string.IsNullOrEmpty(this.ColumnHeaderSortedAscendingTemplate))
                        {
                            clickedGridViewColumn.HeaderTemplate = this._HeaderTemplateArrowUp;
                        }
                        else
                        {
                            clickedGridViewColumn.HeaderTemplate = null;
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(this.ColumnHeaderSortedDescendingTemplate))
                        {
                            clickedGridViewColumn.HeaderTemplate = this._HeaderTemplateArrowDown;
                        }
                        else
                        {
                            clickedGridViewColumn.HeaderTemplate = null;
                        }
                    }

                    //Remove arrow from previously sorted header
                    if (newSort && this._LastSortedOnColumn != null)
                    {
                        // The previous header loses its arrow only when the sorted column changed.
                        // On a repeat click it is the same column, which was already updated
                        // above.
                        if (!string.IsNullOrEmpty(this.ColumnHeaderNotSortedTemplate))
                        {
                            this._LastSortedOnColumn.HeaderTemplate = this._HeaderTemplateTransparent;
                        }
                        else
                        {
                            this._LastSortedOnColumn.HeaderTemplate = null;
                        }
                    }

                    // Remembered so the next click can compare property names and so new items are
                    // sorted the same way.
                    _LastSortedOnColumn = clickedGridViewColumn;
                }
            }
        }

        /// <summary>
        /// Records the direction. When there are items, it also updates the shared comparer, sets
        /// it on the default view and refreshes, which re-sorts the view with the new property and
        /// direction.
        /// </summary>
        private void Sort(string sortBy, ListSortDirection direction)
        {
            this._LastDirection = direction;
            if (this.ItemsSource != null)
            {
                // The view holds this same comparer object, so these two fields decide the order
                // on the next refresh.
                ViewComparer.SortDirection = direction;
                ViewComparer.SortBy = sortBy;

                // The view is null if the default view is not a ListCollectionView, and is then
                // left unsorted.
                ListCollectionView dataView = CollectionViewSource.GetDefaultView(this.ItemsSource) as ListCollectionView;
                // CustomSort is given the ViewComparer that holds the property name and direction.
                if (dataView != null)
                {
                    dataView.CustomSort = this.ViewComparer;
                    dataView.Refresh();
                }
            }

        }
    }
}
