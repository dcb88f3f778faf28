namespace Daltemex.Presentation.Controls.ChartControls
{
    using Daltemex.Presentation.ChartElements;
    using Daltemex.Presentation.Zones;
    using System;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Daltemex.Common;

    /// <summary>
    /// Interaction logic for GaugeTypeSelector.xaml
    /// </summary>
    public partial class GaugeTypeSelector : Window
    {
        /// <summary>
        /// Remembers the non-null gauge type assigned before the window loads, so that Cancel can put
        /// it back. It is never updated by later selections.
        /// </summary>
        private GaugeType _IntialGaugeType;

        private bool _HasIntialGaugeType;

        /// <summary>
        /// Gets or sets the selected gauge type.
        /// </summary>
        /// <value>The selected gauge type.</value>
        public System.Nullable<GaugeType> SelectedGaugeType
        {
            get { return (System.Nullable<GaugeType>)GetValue(SelectedGaugeTypeProperty); }
            set { SetValue(SelectedGaugeTypeProperty, value); }
        }

        // Using a DependencyProperty as the backing store for SelectedGaugeType.  This enables animation, styling, binding, etc...
        /// <summary>
        /// SelectedGaugeTypeProperty
        /// The dependency property backing SelectedGaugeType property.
        /// </summary>
        public static readonly DependencyProperty SelectedGaugeTypeProperty =
            DependencyProperty.Register("SelectedGaugeType", typeof(System.Nullable<GaugeType>), typeof(GaugeTypeSelector),
            new UIPropertyMetadata(null, new PropertyChangedCallback(GaugeTypePropertyChanged)));

        /// <summary>
        /// Gets or sets the source property.
        /// </summary>
        /// <value>The source property.</value>
        public PropertyWrapper SourceProperty { get; set; }

        /// <summary>
        /// Constructor to init the component
        /// </summary>
        public GaugeTypeSelector()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Gauges the type property changed.
        /// </summary>
        /// <param name="d">D.</param>
        /// <param name="e">The <see cref="System.Windows.DependencyPropertyChangedEventArgs"/> instance containing the event data.</param>
        private static void GaugeTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static, so the instance comes from the dependency object. Any other
            // owner type is ignored.
            GaugeTypeSelector newGaugeTypes = d as GaugeTypeSelector;
            if (newGaugeTypes != null)
            {
                newGaugeTypes.OnSelectedGaugeTypePropertyChanged(e.OldValue, e.NewValue);
            }
        }

        #region Dialog events
        /// <summary>
        /// Handles the Loaded event of the Window control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Window chrome is adjusted only once the window is loaded, because that is when the
            // native window exists.
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
            // Selection is set up here rather than in the constructor, because the grouped
            // collection views and the ItemsSource bindings are resolved only after the visual
            // tree loads.
            EnsureUISelectionIsSetup();
        }

        /// <summary>
        /// Called when [OK button click].
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // With no selection there is nothing to roll back. Otherwise the initial value is
            // restored, and through the property callback it is also written back to
            // SourceProperty.
            if (this.SelectedGaugeType.HasValue)
            {
                this.SelectedGaugeType = _HasIntialGaugeType ? _IntialGaugeType : (GaugeType?)null;
            }
            this.DialogResult = false;
        }
        #endregion

        #region Helpers
        /// <summary>
        /// Ensures the UI selection is setup.
        /// </summary>
        private void EnsureUISelectionIsSetup()
        {
            // With no selection, or a value absent from SupportedGaugeTypes, the wrapper is null.
            // The Linear category is then shown and no gauge item is selected.
            var wrapper = this.GetGaugeTypeWrapper(this.SelectedGaugeType);

            GaugeCategory gaugeCat = GaugeCategory.LinearGaugeType;
            if (wrapper != null)
            {
                gaugeCat = wrapper.Category;
            }

            // The category must be selected and filtered before the item is selected. A wrapper
            // that is filtered out of the view cannot become the SelectedItem.
            SelectGaugeCategory(gaugeCat);
            this._SelectorGaugeType.SelectedItem = wrapper;
        }

        /// <summary>
        /// Called when [selected gauge type property changed].
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        private void OnSelectedGaugeTypePropertyChanged(object oldValue, object newValue)
        {
            // A null value clears both lists, so clearing SelectedGaugeType also empties the UI
            // selection.
            System.Nullable<GaugeType> newVal = (System.Nullable<GaugeType>)newValue;
            if (!newVal.HasValue)
            {
                this._SelectorGaugeType.SelectedItems.Clear();
                this._SelectorGaugeCategory.SelectedItems.Clear();
            }
            else if (oldValue == null && !this.IsLoaded)
            {
                this._IntialGaugeType = newVal.Value;
                this._HasIntialGaugeType = true;
            }

            // Every change is pushed to the bound property at once, not only on OK. That is why
            // Cancel has to restore the initial value explicitly.
            if (this.SourceProperty != null)
            {
                this.SourceProperty.Value = newVal;
            }
        }

        /// <summary>
        /// Gets the gauge type wrapper.
        /// </summary>
        /// <param name="gaugeType">Type of the gauge.</param>
        /// <returns></returns>
        private GaugeTypeWrapper GetGaugeTypeWrapper(GaugeType? gaugeType)
        {
            GaugeTypeWrapper wrapper = null;
            if (gaugeType.HasValue)
            {
                // Matches on GaugeKind and returns the first match. If a kind is listed more than
                // once, only its first wrapper is ever selected.
                wrapper = GaugeTypeWrapper.SupportedGaugeTypes.Where(w => w.GaugeKind == gaugeType).FirstOrDefault();
            }
            return wrapper;
        }
        #endregion

        #region Events
        /// <summary>
        /// Handles the SelectionChanged event of the _SelectorGaugeType control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnGaugeTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection events raised while the window is still loading are ignored. This keeps
            // the initial binding setup from overwriting SelectedGaugeType.
            if (!this.IsLoaded)
            {
                return;
            }

            GaugeTypeWrapper selectedWrapper = this._SelectorGaugeType.SelectedItem as GaugeTypeWrapper;

            // OK is disabled whenever nothing is selected, for example after a category change
            // filters the current item out. DialogResult therefore only becomes true with a real
            // choice.
            if (selectedWrapper == null)
            {
                this.OKButton.IsEnabled = false;
                return;
            }

            BringGaugeGroupIntoView(selectedWrapper);
            SelectedGaugeType = selectedWrapper.GaugeKind;
            this.OKButton.IsEnabled = true;
        }

        /// <summary>
        /// Handles the SelectionChanged event of the _SelectorGaugeCategory control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.Controls.SelectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnGaugeCategorySelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skipped before the category list is loaded. Initial category selection runs through
            // SelectGaugeCategory, which applies the filter itself.
            if (_SelectorGaugeCategory.IsLoaded)
            {
                OnSelectGaugeCategory(_SelectorGaugeCategory.SelectedItem as CollectionViewGroup);
            }
        }
        #endregion

        #region Helper
        /// <summary>
        /// Selects the gauge category.
        /// </summary>
        /// <param name="gaugeCat">The gauge cat.</param>
        private void SelectGaugeCategory(GaugeCategory gaugeCat)
        {
            CollectionViewGroup matchedGroup = null;
            // The scan does not stop at the first hit, so if group names repeat, the last match
            // wins. Group names are compared as GaugeCategory values, because the view groups by
            // the Category property.
            foreach (var item in this._SelectorGaugeCategory.ItemsSource)
            {
                CollectionViewGroup group = item as CollectionViewGroup;
                if (group != null)
                {
                    if (group.Name is GaugeCategory && (GaugeCategory)group.Name == gaugeCat)
                    {
                        matchedGroup = group;
                    }
                }
            }

            if (matchedGroup != null)
            {
                _SelectorGaugeCategory.ScrollIntoView(matchedGroup);
                _SelectorGaugeCategory.SelectedItem = matchedGroup;
            }
            // The filter is applied even if no group matched. The gauge list then shows only items
            // of that category, and may be empty.
            ApplyFilterForCategory(gaugeCat);
        }

        /// <summary>
        /// Scrolls the gauge list so that the group header of the selected wrapper's GaugeGroup is
        /// visible. It does not change the selection.
        /// </summary>
        private void BringGaugeGroupIntoView(GaugeTypeWrapper selectedWrapper)
        {
            if (selectedWrapper == null)
            {
                return;
            }

            // Ensure that GroupType from the selected wrapper to be shown
            // First need to find the desired group
            ListCollectionView itemsView = this._SelectorGaugeType.ItemsSource as ListCollectionView;
            CollectionViewGroup matchedGroup = null;

            // Assumes ItemsSource is the ListCollectionView produced by GaugeTypesView. If it were
            // anything else, itemsView would be null here.
            foreach (var item in itemsView.Groups)
            {
                CollectionViewGroup group = item as CollectionViewGroup;
                if (group != null)
                {
                    if (group.Name is GaugeGroupType && (GaugeGroupType)group.Name == selectedWrapper.GaugeGroup)
                    {
                        matchedGroup = group;
                    }
                }
            }

            if (matchedGroup != null)
            {
                _SelectorGaugeType.ScrollIntoView(matchedGroup);
            }
        }

        /// <summary>
        /// Called when [select gauge category].
        /// </summary>
        /// <param name="selectedGroup">The selected group.</param>
        private void OnSelectGaugeCategory(CollectionViewGroup selectedGroup)
        {
            if (selectedGroup != null && this.IsLoaded)
            {
                // The cast relies on the category list being grouped by the Category property, so
                // each group Name is a GaugeCategory.
                GaugeCategory category = (GaugeCategory)selectedGroup.Name;
                ApplyFilterForCategory(category);
            }
        }

        /// <summary>
        /// Applies the filter for category.
        /// </summary>
        /// <param name="category">The category.</param>
        private void ApplyFilterForCategory(GaugeCategory category)
        {
            ListCollectionView itemsView = this._SelectorGaugeType.ItemsSource as ListCollectionView;
            if (itemsView != null)
            {
                // Replaces any earlier filter, so only one category is shown at a time. Items that
                // are not GaugeTypeWrapper are always hidden.
                itemsView.Filter = d => d is GaugeTypeWrapper && (d as GaugeTypeWrapper).Category == category;
            }
        }
        /// <summary>
        /// Handles the Loaded event of the _SelectorGaugeType control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void _SelectorGaugeType_Loaded(object sender, RoutedEventArgs e)
        {
            CollectionViewGroup group = _SelectorGaugeCategory.SelectedItem as CollectionViewGroup;
            // When a gauge type is already set, Window_Loaded has set up the category, so this
            // handler does nothing. Otherwise the currently selected category's filter is applied.
            if (this.SelectedGaugeType.HasValue)
            {
                return;
            }
            OnSelectGaugeCategory(group);
        }

        #endregion
    }
}
