using System;
using System.Windows.Controls;
using DevComponents.WpfRibbon;
using Daltemex.Common.Common;
using Daltemex.Moxie.ImageResources;
using System.Windows.Threading;
using System.Linq;

namespace Daltemex.Player.Manager
{
    /// <summary>
    /// Interaction logic for ModuleRibbonLayout.xaml
    /// </summary>
    public partial class ModuleRibbonLayout : Page
    {
        public ModuleRibbonLayout()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs once, when the ribbon is initialized.
        /// </summary>
        private void _Ribbon_Initialized(object sender, EventArgs e)
        {
            //Some sanity check 
            var ribbon = sender as Ribbon;
            if (ribbon == null)
            {
                return;
            }

            //Panel which holds the Ribbon tab from Moxie - which has page commands
            RibbonBarPanel modulePanel = null;

            //Going to hide the first elements as there is a blank rendering. 
            var ribbonItemCollection = ribbon.Items;

            if (ribbonItemCollection.Count > 0)
            {
                //First one is the Ribbon tab from the modules - which just has the page selection buttons
                //Second one is the Ribbon tab from Moxie - which has page commands
                //The panel of the first tab is hidden here and shown again after a short delay.
                if (ribbonItemCollection[0] is RibbonTab tab)
                {
                    // The first tab's content must be a RibbonBarPanel, or nothing is hidden and
                    // the timer below has no panel to show.
                    modulePanel = tab.Content as RibbonBarPanel;
                    if (modulePanel != null)
                    {
                        // Hidden, unlike Collapsed, keeps the panel's layout space, so the ribbon
                        // does not shift when it reappears.
                        modulePanel.Visibility = System.Windows.Visibility.Hidden;
                        // A fixed height from the DPI helper reserves the command bar's space
                        // while the panel is hidden.
                        modulePanel.Height = ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.PageCommandBar);
                        modulePanel.InvalidateArrange();
                    }
                }

                //Show the panel again after a short delay.
                var dt = new DispatcherTimer();
                //delay
                dt.Interval = new TimeSpan(100);
                // The handler stops its own timer, so the panel is shown only once.
                dt.Tick += (object o, EventArgs args) =>
                {
                    var timer = o as DispatcherTimer;
                    if (timer != null)
                    {
                        timer.Stop();
                    }
                    if(modulePanel != null)
                    {
                        modulePanel.Visibility = System.Windows.Visibility.Visible;
                    }
                };
                dt.Start();
            }
        }
    }
}
