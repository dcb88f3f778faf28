/*
 * Wires the studio ribbon's help-area buttons and the ribbon's first-show layout. The options
 * button is bound to a shared command; the other buttons get click handlers that ask
 * App.ServiceManager for a data service and pass it a fixed key to open, doing nothing when no
 * service is returned. When the ribbon initializes, its first tab's content panel is hidden and
 * resized, then a DispatcherTimer makes it visible again after the ribbon has arranged itself.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevComponents.WpfRibbon;
using Daltemex.Moxie.ImageResources;
using Daltemex.Studio.Services;

namespace Daltemex.Studio
{
    public partial class StudioRibbonUserControl
    {
        /// <summary>
        /// Set by InitializeModerViewStyle; stays null if the dictionary or the style key is not
        /// found, and the ribbon's style is then left unchanged.
        /// </summary>
        private Style _ribbonStyle;

        public StudioRibbonUserControl()
        {
            InitializeComponent();

            // Options goes through a command, so its enabled state and action come from whatever
            // command bindings handle StudioCommands.Options.
            StudioOptionsButton.Command = StudioCommands.Options;
            KnowledgeBaseButton.Click += KnowledgeBaseButtonClick;
            DaltemexHomePageButton.Click += DaltemexHomePageButtonClick;
            AboutButton.Click += AboutButtonClick;
            ContactUsButton.Click += ContactUsButtonOnClick;
            InstructionalVideoButton.Click += InstructionalVideoButtonClick;
            ELearningButton.Click += ELearningButtonClick;
            SampleContentButton.Click += SampleContentButtonClick;
        }

        #region Ribbon Header Events
        void AboutButtonClick(object sender, EventArgs e)
        {
            // Runs the routed Help command with a fixed parameter and no explicit target, so the
            // handling binding decides what opens.
            ApplicationCommands.Help.Execute("0:CHM", null);
        }

        private void ContactUsButtonOnClick(object sender, RoutedEventArgs routedEventArgs)
        {
            // Each link handler follows this pattern: a null data service turns the click into a
            // no-op.
            var ds = App.ServiceManager.GetDataService();
            if (ds != null) ds.Open("http:contactus");
        }

        private void ELearningButtonClick(object sender, RoutedEventArgs e)
        {
            var ds = App.ServiceManager.GetDataService();
            if (ds != null) ds.Open("http:elearning");
        }

        private void InitializeModerViewStyle()
        {
            // The as-cast yields null rather than throwing if the loaded component is not a
            // ResourceDictionary.
            var resourceDictionary = Application.LoadComponent(new Uri("/Studio;Component/SimplifiedUi/ModernLookAndFeel.xaml", UriKind.Relative)) as ResourceDictionary;

            if (resourceDictionary != null)
            {
                _ribbonStyle = resourceDictionary["ModernViewStlye"] as Style;

                if (_ribbonStyle != null)
                {
                    _Ribbon.Style = _ribbonStyle;
                }
            }
        }

        private void InstructionalVideoButtonClick(object sender, RoutedEventArgs e)
        {
            var ds = App.ServiceManager.GetDataService();
            if (ds != null) ds.Open("http:videosamples");
        }
        void KnowledgeBaseButtonClick(object sender, EventArgs e)
        {
            var ds = App.ServiceManager.GetDataService();
            if (ds == null) return;
            string url = "http:knowledgebase";
            ds.Open(url);
        }
        void DaltemexHomePageButtonClick(object sender, EventArgs e)
        {
            var ds = App.ServiceManager.GetDataService();
            if (ds == null) return;
            string url = "http:daltemex";
            ds.Open(url);
        }

        private void SampleContentButtonClick(object sender, RoutedEventArgs e)
        {
            var ds = App.ServiceManager.GetDataService();
            if (ds != null) ds.Open("http:sampleworkspaces");
        }

        #endregion


        /// <summary>
        /// When our ribbon initalizes, force our ribbon panel to show and make sure it expands to at least fill up the ribbon header space
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _Ribbon_Initialized(object sender, EventArgs e)
        {
            var ribbon = sender as Ribbon;
            if (ribbon != null)
            {
                RibbonBarPanel pnlContent = null;

                ItemCollection col = ribbon.Items;
                if (col.Count >= 0)
                {
                    // Only the first tab is used, and only when its Content is a RibbonBarPanel
                    // does the hide-and-resize step run.
                    var t = col[0] as RibbonTab;
                    if (t != null)
                    {
                        // Store this here two for use below
                        pnlContent = t.Content as RibbonBarPanel;
                        if (pnlContent != null)
                        {
                            // Hidden, not Collapsed, keeps the panel in layout, so the height set
                            // next still reserves the header space while it is invisible.
                            pnlContent.Visibility = Visibility.Hidden;
                            // The height comes from the DPI helper's large-section value so the
                            // panel fills the ribbon header at the current scale.
                            pnlContent.Height = ImageDpiHelper.RibbonBarHeight(ImageDpiHelper.RibbonSection.Large);
                            pnlContent.InvalidateArrange();
                        }
                    }
                }


                // The following is used to show the previously hidden ribbon panel -- to show the panel initially, the settings above need to get applied first - -
                // which is the reason for the delay
                var timer = new System.Windows.Threading.DispatcherTimer()
                                {
                                    Interval = new TimeSpan(100)
                                };

                // This will have to be called in a timer event because the ribbon has to re-arrang its internals first -- if we change the settings here, they don't show

                timer.Tick += ((o, args) =>
                {
                    // Stopping the timer on its first tick makes the reveal run exactly once.
                    var t = o as System.Windows.Threading.DispatcherTimer;
                    if (t != null)
                    {
                        t.Stop();
                    }

                    // pnlContent is captured from the enclosing method; if no panel was found, the
                    // tick only stops the timer.
                    if (pnlContent != null)
                    {
                        pnlContent.Visibility = Visibility.Visible;
                    }
                });

                timer.Start();
            }
        }
    }
}
