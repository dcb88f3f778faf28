using System;
using System.Windows;
using System.Windows.Controls;
using DevComponents.WpfDock;
using DevComponents.WpfRibbon;
using Daltemex.SyncManager.Properties;
using System.Windows.Threading;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Interaction logic for RibbonUserControl.xaml
    /// </summary>
    public partial class RibbonUserControl : UserControl
    {
        /// <summary>
        /// Basic ctor
        /// </summary>
        public RibbonUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Hides the panel, resizes it for the current DPI, then reveals it after a short delay, so
        /// the user does not see the panel drawn at the old height.
        /// </summary>
        private void _Ribbon_Initialized(object sender, EventArgs e)
        {
            Ribbon ribbon = sender as Ribbon;
            if (ribbon != null)
            {
                RibbonBarPanel ribbonBarPanel = null;

                // hide the ribbon while this updates
                ItemCollection ribbonTabsItems = ribbon.Items;
                // Count is never negative, so this guard does not stop the index below from
                // throwing on an empty tab list.
                if (ribbonTabsItems.Count >= 0) // always true ! but still follow best practice and do this check
                {
                    // Works only with a single data manager ribbon tab to manage. We should never have more then this anyways.
                    RibbonTab dataManagerRibbonTab = ribbonTabsItems[0] as RibbonTab;
                    if (dataManagerRibbonTab != null)
                    {
                        ribbonBarPanel = dataManagerRibbonTab.Content as RibbonBarPanel;
                        if (ribbonBarPanel != null)
                        {
                            // Hide the ribbon panel
                            ribbonBarPanel.Visibility = Visibility.Hidden;

                            // Update the panel dimension
                            ribbonBarPanel.Height = ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.Main);
                            ribbonBarPanel.InvalidateArrange();
                        }
                    }
                }

                // Timer is required because InvalidateArrange sometimes take longer then expected to trigger
                DispatcherTimer timer = new DispatcherTimer();
                // TimeSpan(long) counts 100 ns ticks, so 100 here is 10 microseconds. The
                // dispatcher fires it on the next pass rather than after a noticeable wait.
                timer.Interval = new TimeSpan(100);
                // The timer stops on its first tick, so the panel is shown once. The lambda
                // captures ribbonBarPanel, which stays null if the tab lookup failed.
                timer.Tick += (object o, EventArgs args) =>
                {
                    DispatcherTimer dt = o as DispatcherTimer;
                    if (dt != null)
                    {
                        dt.Stop();
                    }

                    if (ribbonBarPanel != null)
                    {
                        // Show the ribbon panel again
                        ribbonBarPanel.Visibility = Visibility.Visible;
                    }
                };
                timer.Start();
            }
        }
    }
}
