/*
 * Hides the first ribbon tab's bar panel once the ribbon sender is initialized, sets its height to
 * the standard ribbon bar height from ImageDpiHelper, and makes it visible again from a dispatcher
 * timer. The timer's lambda captures the panel found during the lookup, so the panel is only
 * restored if that lookup succeeded.
 */
using System;







using System.Windows;

using System.Windows.Controls;







using System.Windows.Threading;

using DevComponents.WpfRibbon;

using Daltemex.Moxie.ImageResources;



namespace Daltemex.DataManager {
    public partial class RibbonUserControl : UserControl {

        

        public RibbonUserControl() {

            InitializeComponent();

        }



        #region Ribbon Events

        private void _Ribbon_Initialized(object sender, EventArgs e) {

            // A sender that is not a Ribbon makes the handler do nothing.
            Ribbon ribbon = sender as Ribbon;

            if (ribbon != null) {

                // Declared outside the lookup so the timer lambda can capture it; it stays null
                // unless the first item is a tab whose content is a RibbonBarPanel.
                RibbonBarPanel rbp = null;

                ItemCollection children = ribbon.Items;

                int count = children.Count;

                if (count >= 0) {

                    RibbonTab rt = children[0] as RibbonTab;

                    if (rt != null) {

                        rbp = rt.Content as RibbonBarPanel;

                        if (rbp != null) {

                            rbp.Visibility = Visibility.Hidden;

                            rbp.Height = ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.Standard);

                            rbp.InvalidateArrange();

                        }

                    }

                }

                // A control with its visibility set to Visible on initialization will not always display properly

                // set visibility to Hidden, and then restore it to Visible via a timer

                DispatcherTimer timer = new DispatcherTimer();

                // This is 100 ticks, which is ten microseconds.
                timer.Interval = new TimeSpan(100);

                timer.Tick += (object o, EventArgs args) => {

                    DispatcherTimer dt = o as DispatcherTimer;

                    if (dt != null) {

                        // Stopping on the first tick makes the timer fire only once.
                        dt.Stop();

                    }

                    if (rbp != null) {

                        rbp.Visibility = Visibility.Visible;

                    }

                };

                timer.Start();

            }

        }

        #endregion // Ribbon Events

    }

}
