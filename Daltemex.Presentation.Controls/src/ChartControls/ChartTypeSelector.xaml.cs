/*
 * Backs a modal dialog for choosing a chart type from a grouped list of sub-types, with a second
 * list of the groups. The SelectedChartType dependency property is the single value that both
 * lists and SourceProperty follow, and its change callback pushes each new value into the lists
 * and into SourceProperty. Picking a sub-type sets that property and highlights the sub-type's
 * group. Picking a group selects the group's first sub-type. Selection is ignored until the window
 * is loaded, so Window_Loaded applies any value that was set earlier, and Cancel restores the
 * first value the property received.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Daltemex.Common;
using Daltemex.Presentation.ChartElements;

namespace Daltemex.Presentation.Controls.ChartControls
{
    /// <summary>
    /// Interaction logic for ChartTypeSelector.xaml
    /// </summary>
    public partial class ChartTypeSelector : Window
    {
        /// <summary>
        /// Defaults to null, so the dialog starts with no chart type until a caller or the list
        /// supplies one; every change runs ChartTypeElementPropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SelectedChartTypeProperty = DependencyProperty.Register(
    "SelectedChartType", typeof(ChartType?), typeof(ChartTypeSelector), new UIPropertyMetadata(null, ChartTypeElementPropertyChanged));

        /// <summary>
        /// Value that Cancel restores: the first non-null SelectedChartType, or
        /// ClusteredColumnChart when none was ever set.
        /// </summary>
        ChartType _IntialChartType;
        public ChartType? SelectedChartType
        {
            get
            {
                return GetValue(SelectedChartTypeProperty) as ChartType?;
            }
            set
            {
                SetValue(SelectedChartTypeProperty, value);
            }
        }

        public PropertyWrapper SourceProperty { get; set; }


        public ChartTypeSelector()
        {
            InitializeComponent();
            _IntialChartType = ChartType.ClusteredColumnChart;
        }

        /// <summary>
        /// Returns the name of the chart type selected in the sub-type list, or "Line" when that
        /// list is missing or has no ChartTypeWrapper selected.
        /// </summary>
        private string GetSelectedChartType()
        {
            ChartType valSelected = ChartType.Line;
            if (_SelectorChartSubType != null)
            {
                ChartTypeWrapper selectedItem = _SelectorChartSubType.SelectedItem as ChartTypeWrapper;
                if (selectedItem != null)
                    return selectedItem.NativeChartType.ToString();
            }

            return valSelected.ToString();
        }

        /// <summary>
        /// Example: a caller sets PieChart before ShowDialog, so the old value is null and PieChart
        /// becomes the initial type, SelectChartType returns early because the window isn't loaded,
        /// and SourceProperty gets PieChart; if the user then picks Line and cancels, the property
        /// and SourceProperty both go back to PieChart.
        /// </summary>
        private static void ChartTypeElementPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ChartTypeSelector chartTypeSelector = d as ChartTypeSelector;


            ChartType? charttype = (ChartType?)e.NewValue;
            // Clearing the property to null leaves the lists, the initial value and SourceProperty
            // unchanged.
            if (charttype == null)
            {
                return;
            }

            if (e.OldValue == null)
                chartTypeSelector._IntialChartType = charttype.Value;

            // This selects the matching sub-type. The resulting sub-type selection event sets the
            // property to the same value, and WPF runs no change callback for an equal value, so
            // the two handlers don't loop.
            chartTypeSelector.SelectChartType(charttype.Value.ToString());
            if (chartTypeSelector.SourceProperty != null)
                chartTypeSelector.SourceProperty.Value = charttype.Value;
            

        }

        /// <summary>
        /// Selecting a group in the group list hands the group object to
        /// SelectGroup(CollectionViewGroup), which may change the sub-type selection.
        /// </summary>
        private void OnChartTypeGroupSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectGroup(_SelectorChartTypeGroup.SelectedItem as CollectionViewGroup);

        }

        private void OnChartSubTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Events raised while the list is first populated are ignored, so they can't overwrite
            // a value set before loading.
            if (!IsLoaded)
                return;

            ChartTypeWrapper chartTypeWrapper = _SelectorChartSubType.SelectedItem as ChartTypeWrapper;
            ListCollectionView charttypeView = _SelectorChartSubType.ItemsSource as ListCollectionView;

            if (chartTypeWrapper == null)
                return;

            // Setting the property runs the change callback, which also updates SourceProperty.
            SelectedChartType = chartTypeWrapper.NativeChartType;
            CollectionViewGroup groupselected = null;
            // The groups come from the sub-type list's grouped view and are matched by their Name,
            // a ChartGroupType. The last match wins. Selecting the group raises the
            // group-selection event, but SelectGroup then keeps the current sub-type because it
            // already belongs to that group.
            foreach (object group in charttypeView.Groups)
            {
                CollectionViewGroup cvg = group as CollectionViewGroup;
                if (cvg != null && cvg.Name is ChartGroupType && (ChartGroupType)cvg.Name == chartTypeWrapper.ChartGroupType)
                    groupselected = cvg;
            }
            if (groupselected != null)
            {
                _SelectorChartTypeGroup.ScrollIntoView(groupselected);
                _SelectorChartTypeGroup.SelectedItem = groupselected;
            }
        }

        /// <summary>
        /// Looks up the group with this ChartGroupType in the sub-type view, then scrolls to it and
        /// selects it in the group list. The selection takes hold only if the group list holds
        /// these same group objects.
        /// </summary>
        private void SelectGroup(ChartGroupType groupN)
        {
            ListCollectionView chartTypeView = _SelectorChartSubType.ItemsSource as ListCollectionView;
            CollectionViewGroup collectionViewGroup = null;

            foreach (object group in chartTypeView.Groups)
            {
                CollectionViewGroup cvg = group as CollectionViewGroup;
                if (cvg != null && cvg.Name is ChartGroupType && (ChartGroupType)cvg.Name == groupN)
                    collectionViewGroup = cvg;
            }
            if (collectionViewGroup != null)
            {
                _SelectorChartTypeGroup.ScrollIntoView(collectionViewGroup);
                _SelectorChartTypeGroup.SelectedItem = collectionViewGroup;

            }
        }



        /// <summary>
        /// Scrolls the sub-type list to the group. It replaces the sub-type selection with the
        /// group's first item only when the current selection is in a different group, so
        /// re-selecting the active group keeps the user's sub-type.
        /// </summary>
        private void SelectGroup(CollectionViewGroup selectedGroup)
        {
            if (selectedGroup != null && IsLoaded)
            {
                _SelectorChartSubType.ScrollIntoView(selectedGroup);
                ChartTypeWrapper firstItemToSelect = selectedGroup.Items[0] as ChartTypeWrapper;
                ChartTypeWrapper currentSelectedType = _SelectorChartSubType.SelectedItem as ChartTypeWrapper;

                bool updateState = true;
                if (currentSelectedType != null && firstItemToSelect != null && firstItemToSelect.ChartGroupType == currentSelectedType.ChartGroupType)
                    updateState = false;

                if (firstItemToSelect != null)
                {
                    if (updateState)
                        _SelectorChartSubType.SelectedItem = firstItemToSelect;
                }
            }
        }

        /// <summary>
        /// Takes an enum name rather than a value. A name that doesn't parse falls back to Line,
        /// and a type missing from SupportedChartTypes changes nothing.
        /// </summary>
        private void SelectChartType(String chartTypeString)
        {
            if (!IsLoaded)
                return;

            ChartType ch = ChartType.Line;
            try
            {
                ch = (ChartType)Enum.Parse(typeof(ChartType), chartTypeString);
            }
            catch
            {
            }

            var supportedType = ChartTypeWrapper.SupportedChartTypes.Where(w => w.NativeChartType == ch).FirstOrDefault();
            if (supportedType != null)
            {
                // Selects the sub-type first and then its group, so the group event sees a
                // matching selection and doesn't reset it to the group's first item.
                _SelectorChartSubType.SelectedItem = supportedType;
                SelectGroup(supportedType.ChartGroupType);
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);
            WindowHelper.SetModalDialogWithNoIconSyle(this);
            
    
            // A value assigned before loading was skipped by SelectChartType, so it is applied
            // here. With no value set, the list's current selection becomes the value.
            if (SelectedChartType != null)
            {
                SelectChartType(SelectedChartType.Value.ToString());
            }
            else
            {
                ChartTypeWrapper charttypew = _SelectorChartSubType.SelectedItem as ChartTypeWrapper;
                if (charttypew != null)
                    SelectedChartType = charttypew.NativeChartType;
            }
        }

        private void OKButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void CancelButtonClick(object sender, RoutedEventArgs e)
        {
            // Assigning the initial type runs the change callback, which also writes it back to
            // SourceProperty, so a cancelled dialog undoes the user's changes.
            SelectedChartType = _IntialChartType;
            DialogResult = false;
        }
    }
}
