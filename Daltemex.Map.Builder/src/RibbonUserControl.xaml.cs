/*
 * Keeps a designer ribbon in step with an IDesignerManager. The constructor that takes a manager
 * subscribes to its state and property events, and both handlers call UpdateButtondCheckStatus to
 * copy the active designer's state onto the buttons. The interest-point, path and begin-test
 * buttons form a group in which UpdateCheckStatus checks at most one. On initialization, the first
 * tab's panel is hidden and resized for DPI, then shown again on the first tick of a short
 * dispatcher timer.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevComponents.WpfRibbon;
using System.ComponentModel;
using System.Windows.Threading;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.MapBuilder
{
    public partial class RibbonUserControl : UserControl
    {
        /// <summary>
        /// Without a manager, Manager stays null and UpdateButtondCheckStatus does nothing.
        /// </summary>
        public RibbonUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// BuildGroup must come after InitializeComponent, because the group is filled from the
        /// named buttons that InitializeComponent assigns.
        /// </summary>
        internal RibbonUserControl(IDesignerManager manager)
        {
            Manager = manager;
            Manager.DesignStateChanged += new EventHandler(Manager_DesignStateChanged);
            Manager.PropertyChanged += new PropertyChangedEventHandler(Manager_PropertyChanged);
            InitializeComponent();
            BuildGroup();
        }

        private void _Ribbon_Initialized(object sender, EventArgs e)
        {
            Ribbon rb = sender as Ribbon;
            if (rb != null)
            {
                RibbonBarPanel panel = null;
                ItemCollection iCol = rb.Items;

                // Only the first tab is inspected. If the ribbon has no tabs, or the first tab's
                // content isn't a RibbonBarPanel, panel stays null and the timer has nothing to
                // show.
                if (iCol.Count > 0)
                {
                    RibbonTab rib = iCol[0] as RibbonTab;
                    if (rib != null)
                    {
                        panel = rib.Content as RibbonBarPanel;
                        if (panel != null)
                        {
                            panel.Visibility = System.Windows.Visibility.Hidden;

                            panel.Height = ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.Small);
                            panel.InvalidateArrange();
                        }
                    }
                }
                //This is a hack to make Ribbon render properly on the initial display
                DispatcherTimer timer = new DispatcherTimer();
                // new TimeSpan(100) is 100 ticks, or 10 microseconds, so the tick waits only for
                // the dispatcher to reach it.
                timer.Interval = new TimeSpan(100);
                timer.Tick += (object o, EventArgs args) =>
                {
                    // The timer stops itself on its first tick, so the panel is made visible once.
                    DispatcherTimer dt = o as DispatcherTimer;
                    if (dt != null)
                        dt.Stop();

                    if (panel != null)
                        panel.Visibility = System.Windows.Visibility.Visible;
                };
                timer.Start();
            }
        }

        void Manager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            // Only these two property names are handled, and any other change is ignored.
            if (e.PropertyName == "ActiveDesigner")
                UpdateButtondCheckStatus();
            if (e.PropertyName == "IsDataWindowVisible")
                _RibbonButtonTgDataView.IsChecked = Manager.IsDataWindowVisible;
        }
        
        void Manager_DesignStateChanged(object sender, EventArgs e)
        {
            UpdateButtondCheckStatus();
        }


        private void BuildGroup()
        {
            // The null check makes repeated calls harmless. Order doesn't matter, because
            // UpdateCheckStatus compares every member.
            if (_ButtonGroup == null)
            {
                _ButtonGroup = new List<ButtonDropDown>();
                _ButtonGroup.Add(_RibbonButtonInterestPoints);
                _ButtonGroup.Add(_RibbonButtonPointsAndConnect);
                _ButtonGroup.Add(_RibbonButtonBeginTest);
            }
        }

        private void UpdateButtondCheckStatus()
        {
            if (Manager != null && Manager.ActiveDesigner != null)
            {
                _RibbonButtonTgNameDestPoints.IsChecked = Manager.ActiveDesigner.ShowNamesForDestinationPoints;
                // TestMode only disables the begin-test button and leaves the group's checks as
                // they were. SelectMode passes null, so all three group buttons are unchecked.
                switch (Manager.ActiveDesigner.State)
                {

                    case DesignerState.AddInterestPointsAndLink:
                        UpdateCheckStatus(_RibbonButtonInterestPoints);
                        break;
                    case DesignerState.AddPathPointsAndLink:
                        UpdateCheckStatus(_RibbonButtonPointsAndConnect);
                        break;
                    case DesignerState.TestMode:
                        _RibbonButtonBeginTest.IsEnabled = false;
                        break;
                    case DesignerState.SelectMode:
                        UpdateCheckStatus(null);
                        break;
                }

                // Every state except TestMode re-enables the begin-test button, so it is disabled
                // only while the designer is testing.
                if (Manager.ActiveDesigner.State != DesignerState.TestMode)
                    _RibbonButtonBeginTest.IsEnabled = true;
            }
        }

        /// <summary>
        /// For example, passing _RibbonButtonPointsAndConnect checks it and unchecks the
        /// interest-point and begin-test buttons, while passing null unchecks all three.
        /// _ButtonGroup must already be built.
        /// </summary>
        private void UpdateCheckStatus(ButtonDropDown button)
        {
            foreach (ButtonDropDown b in _ButtonGroup)
            {
                if (b.Equals(button))
                {
                    b.IsChecked = true;
                    continue;
                }
                b.IsChecked = false;
            }
        }

        /// <summary>
        /// Tracks a single checked button through _CurrentCheckedButton, separately from
        /// _ButtonGroup. The previous button is unchecked first, and button must not be null.
        /// </summary>
        private void SetCheckedRibbonButton(ButtonDropDown button)
        {
            if (_CurrentCheckedButton != null)
            {
                _CurrentCheckedButton.IsChecked = false;
            }
            _CurrentCheckedButton = button;
            button.IsChecked = true;
        }

        /// <summary>
        /// Clears the remembered button, so a later SetCheckedRibbonButton has nothing to uncheck.
        /// </summary>
        private void SetUncheckedRibbonButton()
        {
            if(_CurrentCheckedButton != null)
            {
                _CurrentCheckedButton.IsChecked = false;
                _CurrentCheckedButton = null;
            }
                
        }

        /// values needed on operations ///
        public IDesignerManager Manager { get; private set; }
        private ButtonDropDown _CurrentCheckedButton;
        private List<ButtonDropDown> _ButtonGroup;


        #region Event Handlers

        private void _RibbonButtonTgNameDestPoints_Click(object sender, RoutedEventArgs e)
        {
            // The check state is flipped by hand here. UpdateButtondCheckStatus later overwrites
            // it from ShowNamesForDestinationPoints.
            _RibbonButtonTgNameDestPoints.IsChecked = !_RibbonButtonTgNameDestPoints.IsChecked;
        }


        private void _RibbonButtonBeginTest_Click(object sender, RoutedEventArgs e)
        {
            _RibbonButtonBeginTest.IsChecked = true;
        }
        #endregion


        /// <summary>
        /// Marking the event handled stops the routed Click from bubbling further up the element
        /// tree.
        /// </summary>
        private void OnInterestPointsClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Same as OnInterestPointsClick, for the paths button.
        /// </summary>
        private void OnPathsClick(object sender, RoutedEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Ending the test only unchecks the begin-test button, while its enabled state still
        /// follows the designer state.
        /// </summary>
        private void _RibbonButtonEndTest_Click(object sender, RoutedEventArgs e)
        {
            _RibbonButtonBeginTest.IsChecked = false;
        }
    }
}
