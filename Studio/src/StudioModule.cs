/*
 * Implements the Studio add-in module. Init builds the welcome page and its view model, fills the
 * getting-started tree and the recent items, and publishes the page, ribbon, version and icons
 * through Properties. It also hooks the focus, feed and culture events. Each time the module gains
 * focus the news feed is refreshed, and the feed's Refreshed event either rebuilds the documents
 * for the modern and classic views or puts failure documents in their place. A UI culture change
 * reruns DoLocalization, which rebuilds the getting-started tree from the new culture's resources.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Infralution.Localization.Wpf;
using Daltemex.Module;
using Daltemex.Moxie.ImageResources;
using Daltemex.Studio.Properties;
using Daltemex.Studio.RSS;
using Daltemex.Studio.Services;

namespace Daltemex.Studio
{
    public class StudioModule : AddInBase
    {
        #region Members

        /// <summary>
        /// _Feed drives the refreshes and is the sender checked when Refreshed fires; _FeedClassic
        /// only supplies the classic view's document.
        /// </summary>
        private INewsFeed _Feed;
        private INewsFeed _FeedClassic;
        /// <summary>
        /// True only after a refresh produced a document; while it is false, the next focus shows
        /// the updating placeholder first.
        /// </summary>
        private bool _LastNewsFeedSucceeded;

        private NewsService _NewsService;
        private StudioRibbonUserControl _RibbonContent;
        private StudioPage _studioPage;
        private StudioPageViewModel _StudioPageViewModel;

        /// <summary>
        /// Document type requested from both feeds on every update.
        /// </summary>
        private FeedDocumentType _FeedType = FeedDocumentType.Headlines;
        private Guid _StudioGuid = new Guid("ACA5E816-1F78-4b08-AC9D-62CD5E8CB838");
        #endregion Members

        #region Properties

        public FrameworkElement RibbonContent
        {
            get
            {
                // The ribbon control is built once on first read, and later reads reuse it.
                if (_RibbonContent == null)
                {
                    _RibbonContent = new StudioRibbonUserControl();
                    // _studioPage must already exist at this point, so Init creates the page
                    // before reading this property; both ribbon views route their commands to the
                    // page's tab control.
                    _RibbonContent._ClassicView.CommandTarget = _studioPage._StudioTabControl;
                    _RibbonContent._ModernView.CommandTarget = _studioPage._StudioTabControl;
                }
                return Helper.GetUserControlContent(_RibbonContent);
            }
        }

        #endregion Properties

        #region methods

        public override void Init()
        {
            base.Init();

            Properties.Name = "Studio";

            // The page and view model are set up first because RibbonContent and DoLocalization
            // both read them.
            _studioPage = new StudioPage(this);
            _StudioPageViewModel = _studioPage.Model;

            _StudioPageViewModel.GettingStartedItems = BuildGettingStartedSection();
            _StudioPageViewModel.RecentItems = Profile.Current.RecentItems;

            Properties.MainContent = _studioPage;
            Properties.RibbonContent = RibbonContent;
            Properties.Version = App.Version.ToString();

            Properties.LargeIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/Studio_Large");
            Properties.SmallIcon = ImageDpiHelper.GetImageResourse("Common/ModuleImages/Studio_Small");

            Properties.GotFocus += Properties_GotFocus;

            var newsService = new NewsService();

            // Both fields take the same NewsAndAnnouncements feed of one service, so it is handled
            // once; each refresh builds a document for each view from it.
            _Feed = newsService.NewsAndAnnouncements;
            _Feed.Refreshed += NewsAndAnnouncements_Loaded;
            _FeedClassic = newsService.NewsAndAnnouncements;

            DoLocalization();
            // DoLocalization has just run for the starting culture and runs again through this
            // handler on each UI culture change.
            CultureManager.UICultureChanged += CultureManager_UICultureChanged;
            _studioPage.Focus();
        }

        private static IEnumerable BuildGettingStartedSection()
        {
            // Seven top-level entries; entry 1 is a parent with an empty link whose six children
            // carry help links.
            TreeViewItem[] PMList = new TreeViewItem[7];
            //Whats new
            PMList[0] = CreateItem(Resources.WhatsNewInMoxie, Resources.WhatNewInThisVersion, "http:whatsnew");

            TreeViewItem howToList = CreateItem(Resources.HowDoI, Resources.HowToCommonTasks, string.Empty);

            howToList.Items.Add(CreateItem(Resources.AddingContent, Resources.HowToCommonTasks, "help:Layout Designer:14657:CHM"));
            howToList.Items.Add(CreateItem(Resources.AddingContentToYourTimeDrivenPlaylist, Resources.HowToCommonTasks, "help:Playlist Builder:24991:CHM"));
            howToList.Items.Add(CreateItem(Resources.AddingContentToYourDataDrivenPlaylist, Resources.HowToCommonTasks, "help:Playlist Builder:24983:CHM"));
            howToList.Items.Add(CreateItem(Resources.AssigningContentToYourPlayer, Resources.HowToCommonTasks, "help:Player Manager:18541:CHM"));
            howToList.Items.Add(CreateItem(Resources.ManagingResourcesInDataServer, Resources.HowToCommonTasks, "help:Data Manager:18457:CHM"));
            howToList.Items.Add(CreateItem(Resources.CreatingANewSchedule, Resources.HowToCommonTasks, "help:Schedule Builder:37986:CHM"));
            PMList[1] = howToList;

            PMList[2] = CreateItem(Resources.DownloadSampleWorkspace, Resources.SampleWorkSpacesHelp, "http:sampleworkspaces");

            PMList[3] = CreateItem(Resources.VideoSamples, Resources.VideoSamplesHelp, "http:videosamples");
            PMList[4] = CreateItem(Resources.DaltemexForums, Resources.GoToTheDaltemexForums, "http:forums");
            PMList[5] = CreateItem(Resources.KnowledgeBase, Resources.GoToTheDaltemexKnowledgeBase, "http:knowledgebase");
            PMList[6] = CreateItem(Resources.IdeasPortal, Resources.GotoTheIdeasPortal, "http:Ideas");

            return PMList;
        }

        private static TreeViewItem CreateItem(string name, string description, string link)
        {
            // The link string is kept in Tag and read back by the click handler.
            var newItem = new TreeViewItem {Header = name, Tag = link, Background = Brushes.Transparent};
            if (!string.IsNullOrEmpty(description))
            {
                newItem.ToolTip = new ToolTip {Content = description};
            }
            else
            {
                newItem.ToolTip = null;
            }
            newItem.PreviewMouseLeftButtonDown += newItem_MouseLeftButtonDown;
            return newItem;
        }

        private void CultureManager_UICultureChanged(object sender, EventArgs e)
        {
            DoLocalization();
        }

        private void DoLocalization()
        {
            Properties.ModuleNameLocalized = Resources.Studio;
            Properties.Description = Resources.WelcomePage;
            HostExtras.LanguageChanged(Properties.Name);
            // Building new items lets the headers pick up the current culture's resource strings;
            // this needs _StudioPageViewModel, which Init sets before calling here.
            _StudioPageViewModel.GettingStartedItems = BuildGettingStartedSection();
        }

        private static void newItem_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = sender as TreeViewItem;
            // PreviewMouseLeftButtonDown tunnels from the outer item to the inner one, so a click
            // on a child also reaches its parent with the child as Source; the Source check makes
            // only the clicked item respond.
            if (item != null && e.Source == item)
            {
                var link = item.Tag as string;
                if (!string.IsNullOrEmpty(link))
                {
                    DataService ds = App.ServiceManager.GetDataService();
                    if (ds != null)
                    {
                        // The link is passed unchanged to the data service, and nothing happens if
                        // no service is available.
                        ds.Open(link);
                    }
                }
                else
                {
                    // An item with no link, such as the how-do-I parent, toggles open or closed
                    // instead, and the event is marked handled.
                    item.IsExpanded = !item.IsExpanded;
                    e.Handled = true;
                }
            }
        }

        private void NewsAndAnnouncements_Loaded(object sender, EventArgs e)
        {
            // Only refreshes raised by _Feed update the view model.
            if (_Feed == sender)
            {
                UpdateModelRssFeedDocument();
            }
        }

        private void Properties_GotFocus(object sender, ModuleEventArgs e)
        {
            if (!_LastNewsFeedSucceeded)
            {
                // When the last update did not succeed, both views show the updating placeholder
                // until the feed reports back; on the first focus, for example, the flag is still
                // false.
                _StudioPageViewModel.RSSFeedDocument = StudioPageViewModel.GetUpdatingNewsFlowDocument();
                _StudioPageViewModel.RSSFeedDocumentClassic = StudioPageViewModel.GetUpdatingNewsFlowDocument();
            }
            // Refresh runs on every focus, and its result is picked up by the Refreshed handler.
            _Feed.Refresh();
        }

        private void UpdateModelRssFeedDocument()
        {
            // Reset first so that a null document or an exception leaves the flag false, and the
            // next focus shows the placeholder again.
            _LastNewsFeedSucceeded = false;
            try
            {
                FlowDocument doc = _Feed.GetFeed(_FeedType);
                FlowDocument clasDoc = _FeedClassic.GetFeed(_FeedType);

                // When the main document is null the views keep what they had, but the feed date
                // below is still updated.
                if (doc != null)
                {
                    //Need to force a change even if UI is closed
                    _StudioPageViewModel.RSSFeedDocument = null;
                    _StudioPageViewModel.RSSFeedDocumentClassic = null;
                    _StudioPageViewModel.RSSFeedDocument = doc;
                    _StudioPageViewModel.RSSFeedDocumentClassic = clasDoc;
                    _LastNewsFeedSucceeded = true;
                }
                _StudioPageViewModel.RSSFeedDate = _Feed.FeedDate;
            }
            catch (Exception)
            {
                // Any exception while fetching replaces both views with the failure document.
                _StudioPageViewModel.RSSFeedDocument = StudioPageViewModel.GetFailedNewsFlowDocument();
                _StudioPageViewModel.RSSFeedDocumentClassic = StudioPageViewModel.GetFailedNewsFlowDocument();
                _LastNewsFeedSucceeded = false;
            }
        }

        #endregion methods
    }
}
