/*
 * Code-behind for the web zone type selector, which passes the list's selection changes on through
 * its own SelectionChanged event so owners can then read CurrentSelection. The event is raised for
 * every change of the list, with no checks.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector
{
    /// <summary>
    /// Interaction logic for WebZoneTypeSelectorView.xaml
    /// </summary>
    public sealed partial class WebZoneTypeSelectorView : UserControl
    {
        #region Events

        public event EventHandler SelectionChanged;

        #endregion

        #region Properties

        public WebZoneTypeWrapper CurrentSelection
        {
            // Null when nothing is selected or when the selected item is not a WebZoneTypeWrapper.
            get { return _selectorWebZoneType.SelectedItem as WebZoneTypeWrapper; }
        }

        #endregion

        #region Constructor

        public WebZoneTypeSelectorView()
        {
            InitializeComponent();
        }

        #endregion

        #region Public Methods

        public void ResetSelection()
        {
            // Clearing SelectedItem empties the selection, so CurrentSelection returns null
            // afterwards.
            _selectorWebZoneType.SelectedItem = null;
        }

        #region Event Handlers

        private void _selectorWebZoneTypeSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            OnSelectionChanged();
        }

        #endregion
        #endregion

        #region Private Methods

        private void OnSelectionChanged()
        {
            // Copying the delegate to a local before the null check means a handler removed
            // between the check and the call cannot leave a null to invoke.
            EventHandler handler = SelectionChanged;

            if (handler != null)
            {
                handler(this, System.EventArgs.Empty);
            }
        }

        #endregion
    }
}
