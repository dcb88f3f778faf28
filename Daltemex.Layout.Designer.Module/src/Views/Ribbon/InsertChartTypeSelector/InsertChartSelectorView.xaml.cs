/*
 * Code-behind for a ribbon control that lets the user pick a chart sub-type. When the selector's
 * selection changes, it stores the picked ChartTypeWrapper, exposes it through SelectedChartType
 * and raises ChartTypeChanged with empty event args.
 */
using Daltemex.Controls.Commands;
using Daltemex.Presentation.ChartElements;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Presentation.Design.Views.Ribbon.InsertChartTypeSelector
{
    // Interaction logic for InsertChartSelectorView.xaml

    public partial class InsertChartSelectorView : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Explicit accessors forward subscriptions to the private _ChartTypeChanged event, which
        /// is the field raised in OnChartTypeSelectionChanged.
        /// </summary>
        public event EventHandler ChartTypeChanged
        {
            add { _ChartTypeChanged += value; }
            remove { _ChartTypeChanged -= value; }
        }

        public ChartTypeWrapper SelectedChartType
        {
            get { return _SelectedChartType; }
        }

        public InsertChartSelectorView()
        {
            InitializeComponent();
        }

        private void _SelectorChartSubType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Keyboard focus is cleared from the control before the selection is recorded.
            Keyboard.Focus(null);

            // The "as" cast yields null when nothing is selected or the item is not a
            // ChartTypeWrapper. That null is still stored and the event still fires.
            ChartTypeWrapper chartType = _SelectorChartSubType.SelectedItem as ChartTypeWrapper;

            _SelectedChartType = chartType;

            OnChartTypeSelectionChanged();
        }

        private void OnChartTypeSelectionChanged()
        {
            // With no subscribers the delegate is null, so it is checked before invoking.
            if (_ChartTypeChanged != null)
            {
                _ChartTypeChanged(this, EventArgs.Empty);
            }
        }

        private event EventHandler _ChartTypeChanged;
        private ChartTypeWrapper _SelectedChartType;
    }
}
