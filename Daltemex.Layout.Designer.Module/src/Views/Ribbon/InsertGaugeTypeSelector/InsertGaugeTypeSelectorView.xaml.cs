/*
 * Code-behind for a ribbon gauge picker. On a selection change, it writes the chosen gauge kind
 * into the ElementFactory held in DataContext. It then raises the ribbon drop-down's Checked
 * routed event, or Unchecked when there is no factory or no gauge selected. A _processing flag
 * makes the handler ignore SelectionChanged events raised while it is still running.
 */
using Daltemex.Controls.Commands;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Zones;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Presentation.Design.Views.Ribbon.InsertGaugeTypeSelector
{
    public partial class InsertGaugeTypeSelectorView : System.Windows.Controls.UserControl
    {
        public InsertGaugeTypeSelectorView()
        {
            InitializeComponent();
        }

        public GaugeTypeWrapper SelectedGaugeType
        {
            get { return _SelectedGaugeType; }
        }

        private void _SelectorGaugeType_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Reentrancy guard: the assignment to SelectedItem below can raise SelectionChanged
            // again, and this return skips that nested call.
            if (_processing)
                return;

            try
            {
                _processing = true;

                Keyboard.Focus(null);

                ElementFactory factory = this.DataContext as ElementFactory;
                // The selected item is captured before the factory update and the Checked event.
                // It is written back afterwards, so the selector ends on the item it had when the
                // handler began.
                object selectedItem = _SelectorGaugeType.SelectedItem;
                GaugeTypeWrapper gaugeType = _SelectorGaugeType.SelectedItem as GaugeTypeWrapper;

                _SelectedGaugeType = gaugeType;

                if (factory != null && gaugeType != null)
                {
                    factory.SetValue(GaugeZone.GaugeKindProperty, gaugeType.GaugeKind);
                    this.RaiseEvent(new RoutedEventArgs(DevComponents.WpfRibbon.ButtonDropDown.CheckedEvent));
                    _SelectorGaugeType.SelectedItem = selectedItem;
                }
                else
                {
                    // Reached when DataContext is not an ElementFactory or the selection is not a
                    // GaugeTypeWrapper. _SelectedGaugeType has already been set, possibly to null.
                    this.RaiseEvent(new RoutedEventArgs(DevComponents.WpfRibbon.ButtonDropDown.UncheckedEvent));
                }
            }
            finally
            {
                // The finally block clears the guard even if SetValue or an event handler throws,
                // so later selections are still processed.
                _processing = false;
            }
        }


        GaugeTypeWrapper _SelectedGaugeType;
        bool _processing;
    }
}
