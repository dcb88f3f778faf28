using System;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Controls;
using DevComponents.WpfRibbon;
using Daltemex.Moxie.ImageResources;
using Daltemex.SystemManager.Common.Services;
using Daltemex.SystemManager.Properties;
using System.Windows.Threading;

namespace Daltemex.SystemManager
{
    /// <summary>
    /// The ribbon "page" for the System Manager module.
    /// </summary>
    public partial class ModuleRibbonLayout : Page
    {
        public ModuleRibbonLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Change the Copy Alternative button to use the PlayerID.
        /// </summary>
        public void SetPlayerView()
        {
            // Only the button label changes; its other settings stay as they are.
            this.CopyAlternativeButton.Header = Properties.Resources.PlayerID;
        }

        /// <summary>
        /// Change the Copy Alternative button to use the Locator.
        /// </summary>
        public void SetSystemManagerView()
        {
            this.CopyAlternativeButton.Header = Properties.Resources.Locator;
        }

        private void _Ribbon_Initialized(object sender, EventArgs e)
        {
            if (sender is Ribbon ribbon)
            {
                /* This has to be hidden in the beginning cause otherwise the height is not being applied
                 * because the ribbon height is based on the already calculated ribbon tab header. */
                RibbonBarPanel bar = null;
                var items = ribbon.Items;
                if (items.Count >= 0 && items[0] is RibbonTab firstTab)
                {
                    // Only a RibbonBarPanel as the first tab's content is resized; any other
                    // content leaves bar null and untouched.
                    bar = firstTab.Content as RibbonBarPanel;
                    if (bar != null)
                    {
                        bar.Visibility = System.Windows.Visibility.Hidden;
                        // Applied while the bar is hidden so the ribbon measures against this
                        // DPI-based height, not the earlier tab header size.
                        bar.Height = ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.RibbonBar);
                        bar.InvalidateArrange();
                    }
                }

                // TimeSpan(long) counts 100-nanosecond ticks, so 100 ticks is 10 microseconds; the
                // bar reappears on the first dispatcher tick after layout has run with the new
                // height.
                var timer = new DispatcherTimer() { Interval = new TimeSpan(100)};
                timer.Tick += (o, args) =>
                {
                    if (o is DispatcherTimer t)
                    {
                        // Stopping on the first tick makes the timer run only once, so visibility
                        // is restored a single time.
                        t.Stop();
                    }

                    if (bar != null)
                    {
                        bar.Visibility = System.Windows.Visibility.Visible;
                    }
                };
                timer.Start();
            }
        }
    }
}
