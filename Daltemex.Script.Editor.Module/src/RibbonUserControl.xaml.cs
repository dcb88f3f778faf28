/*
 * Ribbon host that, on initialization, sets the first tab's RibbonBarPanel to a DPI-dependent
 * height while the panel is hidden. It then shows the panel again when a short DispatcherTimer
 * ticks. The timer uses the default Background dispatcher priority, below layout and render, so
 * the panel reappears after the resize has been laid out.
 */
using System;
using DevComponents.WpfRibbon;
using Daltemex.Moxie.ImageResources;

using System.Windows;
using System.Windows.Threading;
using System.Windows.Controls;

namespace Daltemex.Script.Editor.Module
{
    public partial class RibbonUserControl : UserControl
    {
        public RibbonUserControl()
        {
            InitializeComponent();
        }

        private void _Ribbon_Initialized(object sender, System.EventArgs e)
        {
            // Make sure ribbon bar is initially the right size.
            var Ribbon = sender as DevComponents.WpfRibbon.Ribbon;
            if (Ribbon != null)
            {
                RibbonBarPanel ribbonBarPanel = null;

                var Items = Ribbon.Items;
                // Only the first tab is considered. If it is missing or its content is not a
                // RibbonBarPanel, nothing is hidden or resized.
                if (Items.Count > 0)
                {
                    var tab = Items[0] as RibbonTab;
                    if (tab != null)
                    {
                        ribbonBarPanel = tab.Content as RibbonBarPanel;

                        if (ribbonBarPanel != null)
                        {
                            // First hide the panel temporarily so we don't see it resize.
                            ribbonBarPanel.Visibility = System.Windows.Visibility.Hidden;

                            // The height comes from ImageDpiHelper for the Ribbon section, and
                            // InvalidateArrange asks for a new arrange pass at that height.
                            ribbonBarPanel.Height = ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.Ribbon);
                            ribbonBarPanel.InvalidateArrange();
                        }
                    }

                }

                // 2nd, make visible after tiny delay.
                var timer = new DispatcherTimer() { Interval = new System.TimeSpan(100) }; // Tiny delay.
                // TimeSpan(100) is 100 ticks, or 0.01 ms, so the tick comes at the dispatcher's
                // next Background-priority chance rather than after a visible wait.
                timer.Tick += new System.EventHandler((object o, System.EventArgs args) =>
                {
                    var dt = o as DispatcherTimer;
                    if (dt != null)
                    {
                        // Stopping on the first tick means the handler runs only once.
                        dt.Stop();
                    }

                    // When no panel was found, the timer still fires once and does nothing.
                    if (ribbonBarPanel != null)
                    {
                        ribbonBarPanel.Visibility = System.Windows.Visibility.Visible;
                    }
                });
                timer.Start();
            }
        }
    }
}
