/*
 * Downloads an RSS document from a fixed address and turns the cached copy into WPF FlowDocuments
 * of headlines or full articles. Refresh starts an asynchronous WebClient read, throttled by the
 * time of the last successful load. The completion handler parses the stream on a background task,
 * then posts OnRefreshed to the dispatcher captured at construction, which stores the document and
 * raises Refreshed. GetFeed and its two builders read only that cached document, so they return
 * null until a load has succeeded, and each call resets FeedName, FeedDescription and FeedDate
 * from the channel.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Daltemex.Studio.Services;
using System.Xml.Linq;
using System.Windows.Threading;
using Daltemex.Threading;
using Daltemex.Controls;
using Daltemex.Backbone;
using Daltemex.Backbone.Managers;

namespace Daltemex.Studio.RSS
{
    public sealed class NewsFeed : INewsFeed
    {
        private const String DocFont = "Segoe UI";
        /// <summary>
        /// Default item cap used by GetFeed(type); only sections actually added to the document
        /// count toward it.
        /// </summary>
        private const int MaxItems = 25;
        /// <summary>
        /// Minimum age of the last successful load before Refresh downloads again; a load that
        /// finished 4 minutes ago makes Refresh do nothing.
        /// </summary>
        private const int MinutesBetweenQueries = 10;
        private const String ResourceLocation = "/Daltemex.Controls;Component/Themes/Brushes.generic.xaml";
        /// <summary>
        /// Delay handed to the timeout action scheduled in Refresh; that action clears _isQuerying
        /// and cancels the client's current read.
        /// </summary>
        private const int TimeoutMinutes = 3;

        private static readonly Brush _headerBrush;

        #region Field Declarations

        /// <summary>
        /// Dispatcher of the constructing thread; OnRefreshed is posted to it, so Refreshed is
        /// raised on that thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;
        /// <summary>
        /// One client per feed, reused by every Refresh; its OpenReadCompleted handler is attached
        /// once in the constructor.
        /// </summary>
        private readonly WebClient _downloadClient;
        /// <summary>
        /// Set from the moment a read completes until its background parse ends, or until the
        /// timeout action runs; Refresh returns at once while it is true.
        /// </summary>
        private bool _isQuerying;
        /// <summary>
        /// Most recently parsed RSS document; replaced only in OnRefreshed and read by both
        /// document builders.
        /// </summary>
        private XDocument _lastFeed;
        /// <summary>
        /// Time of the last successful parse, written on the background task; while null, Refresh
        /// always downloads.
        /// </summary>
        private DateTime? _lastQueryDateTime;

        #endregion

        #region Constructor

        /// <summary>
        /// Loads the shared brush dictionary once per process; if it or the "DaltemexBlue" entry is
        /// missing, headings fall back to a null brush.
        /// </summary>
        static NewsFeed()
        {
            var dictionary = Application.LoadComponent(new Uri(ResourceLocation, UriKind.Relative)) as ResourceDictionary;
            if (dictionary != null)
            {
                _headerBrush = dictionary["DaltemexBlue"] as Brush;   
            }
        }

        /// <summary>
        /// Refreshed handlers run on the thread that calls this constructor. FeedDate holds the
        /// construction time until a builder reads the channel's date.
        /// </summary>
        public NewsFeed(Uri address)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            Address = address;
            _downloadClient = new WebClient();
            _downloadClient.OpenReadCompleted += _DownloadClient_OpenReadCompleted;
            FeedDate = DateTime.Now;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the document address
        /// </summary>
        public Uri Address { get; private set; }

        /// <summary>
        /// Gets the feed date
        /// </summary>
        public DateTime FeedDate { get; private set; }

        /// <summary>
        /// Gets the feed description from the last <see cref="Refreshed"/>
        /// </summary>
        public String FeedDescription { get; private set; }

        /// <summary>
        /// Gets the feed name from the last <see cref="Refreshed"/>
        /// </summary>
        public String FeedName { get; private set; }

        #endregion
        
        #region Public Methods

        /// <summary>
        /// Gets the specified news feed document
        /// </summary>
        /// <param name="type">Determines the feed details to include in the <see cref="FlowDocument"/></param>
        /// <returns><see cref="FlowDocument"/></returns>
        public FlowDocument GetFeed(FeedDocumentType type)
        {
            return GetFeed(type, MaxItems);
        }

        /// <summary>
        /// Gets the specified news feed document
        /// </summary>
        /// <param name="type">Determines the feed details to include in the <see cref="FlowDocument"/></param>
        /// <param name="maxItems">Restricts the amount of items in the document</param>
        /// <returns><see cref="FlowDocument"/></returns>
        /// <exception cref="InvalidOperationException"><see cref="Address"/> has not been set.</exception>
        public FlowDocument GetFeed(FeedDocumentType type, int maxItems)
        {
            // Address has a private setter, so it can only be null if the constructor received
            // null.
            if (Address == null) throw new InvalidOperationException("Address has not been set.");
            if (type == FeedDocumentType.FullArticle)
            {                                
                return GetFullArticleFeed(maxItems);
            }
            else if (type == FeedDocumentType.Headlines)
            {
                return GetHeadlineFeed(maxItems);
            }
            // Any type other than FullArticle or Headlines yields null rather than an exception.
            return null;
        }

        /// <summary>
        /// Gets the FlowDocument of the newsfeed 
        /// </summary>
        /// <param name="maxItems">The max amount of headlines to show</param>
        /// <returns>FlowDocument - this flowdoc has full articles</returns>
        public FlowDocument GetFullArticleFeed(int maxItems)
        {
            // Null until the first successful refresh; a document without an rss root or a channel
            // element also yields null.
            if (_lastFeed != null)
            {
                var rootElement = _lastFeed.Element("rss");
                if (rootElement != null)
                {
                    var channelElements = rootElement.Element("channel");
                    if (channelElements != null)
                    {
                        // Reading the channel updates the feed properties on every call. A channel
                        // without a title throws NullReferenceException here, unwrapped, unlike
                        // the headline builder.
                        var feedItem = ParseElement(channelElements);
                        FeedName = feedItem.Title;
                        FeedDescription = feedItem.Description;
                        FeedDate = feedItem.PublishDate;
                        var doc = GetNewFlowDocument();
                        var feedItemCount = 0;
                        foreach (var item in channelElements.Elements("item"))
                        {
                            // With 40 items and maxItems 25, the first 25 in document order are
                            // rendered; a zero or negative cap gives an empty document.
                            if (feedItemCount >= maxItems)
                            {
                                break;
                            }
                            // An item without a title throws out of this method, and the partly
                            // built document is abandoned.
                            NewsItem newsItem = ParseElement(item);
                            Block messageSection = CreateArticleSection(newsItem);
                            // CreateArticleSection always returns a section, so every parsed item
                            // counts toward the cap.
                            if (messageSection != null)
                            {
                                doc.Blocks.Add(messageSection);
                                feedItemCount++;
                            }                               
                        }
                        return doc;
                    }
                }
            }            
            return null;
        }

        /// <summary>
        /// Gets the flowdocument of the last refreshed RSS
        /// </summary>
        /// <returns>FlowDocument</returns>
        public FlowDocument GetHeadlineFeed(int maxItems)
        {
            if (_lastFeed != null)
            {
                var rootElement = _lastFeed.Element("rss");
                if (rootElement != null)
                {
                    var channelElements = rootElement.Element("channel");
                    if (channelElements != null)
                    {
                        NewsItem feedItem = null;
                        // A channel parse failure is replaced by a plain Exception with a fixed
                        // message, dropping the original type and stack. Item parse failures below
                        // are not wrapped.
                        try
                        {
                            // Channel parsing throws when title is absent,
                            // because ParseElement reads .Value without a null check.
                            feedItem = ParseElement(channelElements);
                        }
                        catch (Exception)
                        {
                            throw new Exception("Failed to Parse RSS Feed");
                        }
                        FeedName = feedItem.Title;
                        FeedDescription = feedItem.Description;
                        FeedDate = feedItem.PublishDate;
                        var doc = GetNewFlowDocument();
                        int feedItemCount = 0;
                        foreach (var item in channelElements.Elements("item"))
                        {
                            if (feedItemCount >= maxItems)
                            {
                                break;
                            }
                            NewsItem newsItem = ParseElement(item);
                            // Headline sections carry only the title and date, not the description
                            // body.
                            Block messageSection = CreateHeadlineSection(newsItem);
                            if (messageSection != null)
                            {
                                doc.Blocks.Add(messageSection);
                                feedItemCount++;
                            }
                        }
                        return doc;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Asynchronously updates live feed
        /// </summary>
        /// <exception cref="WebException" />
        public void Refresh()
        {
            // The flag is set only after a read completes, so it does not block calls while the
            // download itself is still pending.
            if (_isQuerying) return;
            // Downloads only when no load has succeeded yet or the last success is more than ten
            // minutes old. The time is written only after a successful parse, so after a failed
            // read the next call downloads again.
            if (!_lastQueryDateTime.HasValue || _lastQueryDateTime.Value < (DateTime.Now.AddMinutes(-NewsFeed.MinutesBetweenQueries)))
            {
                // A WebClient runs one asynchronous operation at a time, so any read still pending
                // on the shared client is cancelled before the new one starts.
                _downloadClient.CancelAsync();
                _downloadClient.OpenReadAsync(Address);
				// Timeout action: clears the flag so it cannot block Refresh indefinitely, and
				// cancels whatever read the client has in progress when it runs.
				Action action = () =>
				             	{
				             		_isQuerying = false;
				             		_downloadClient.CancelAsync();
				             	};
				// Each qualifying Refresh schedules another timeout action, passing the
				// TimeoutMinutes span at Normal priority.
				DispatcherThreadOperation.DelayedBeginInvoke(TimeSpan.FromMinutes(TimeoutMinutes), action, DispatcherPriority.Normal, new object[0]);
            }
        }  


        #endregion
     
        #region Private Methods
        /// <summary>
        /// Wraps one styled Run in a zero-margin paragraph, so heading and date lines stack without
        /// FlowDocument's default paragraph spacing.
        /// </summary>
        private Paragraph BuildParagraph(string text, double fontSize, FontWeight fontWeight, Brush foreground)
        {
            var heading = new Paragraph(new Run() { Text = text, FontSize = fontSize, FontWeight = fontWeight, Foreground = foreground });
            heading.Margin = new Thickness(0);
            return heading;
        }

        /// <summary>
        /// Like BuildParagraph, but the text is a Hyperlink whose clicks go to
        /// hLink_RequestNavigate.
        /// </summary>
        private Paragraph BuildParagraphLink(string text, double fontSize, FontWeight fontWeight, Brush foreground, Uri link)
        {            
            var hLink = new Hyperlink(new Run(text));
            hLink.NavigateUri = link;
            hLink.FontSize = fontSize;
            hLink.FontWeight = fontWeight;
            hLink.Foreground = foreground;
            hLink.RequestNavigate +=new System.Windows.Navigation.RequestNavigateEventHandler(hLink_RequestNavigate);
            return new Paragraph(hLink) { Margin = new Thickness(0) };
        }

        /// <summary>
        /// Builds one item block: a title heading, a 10pt date line, then the description converted
        /// by RSSHtmlParser.Parse. The section's 10-unit bottom margin spaces successive items.
        /// </summary>
        private Block CreateArticleSection(NewsItem newsItem)
        {
            var messageSection = new Section()
            {
                Margin = new Thickness(0, 0, 0, 10)
            };

            //Add Header
            Uri rssLink = RSSHtmlParser.GetReadMoreLink(newsItem.Description);
            // Link preference: the href of the description's read-more anchor, else the item's
            // link if it parses as an absolute URI, else none. An empty link fails TryCreate and
            // leaves rssLink null.
            if (rssLink == null)
            {
                Uri.TryCreate(newsItem.Link, UriKind.Absolute, out rssLink);
            }

            // Without a usable link, the title is plain bold text in the header brush.
            if (rssLink == null)
            {
                messageSection.Blocks.Add(BuildParagraph(newsItem.Title, 14, FontWeights.Bold, _headerBrush));
            }
            else
            {
                messageSection.Blocks.Add(BuildParagraphLink(newsItem.Title, 14, FontWeights.Bold, _headerBrush, rssLink)); 
            }

            //Add Date
            messageSection.Blocks.Add(BuildParagraph(NewsService.GetFormattedDate(newsItem.PublishDate), 10, FontWeights.Normal, System.Windows.Media.Brushes.Black) );
                       
            //Add Contents            
            var rssText = RSSHtmlParser.Parse(newsItem.Description);            
            // Parse removes the read-more anchor from the body, and the title already carries that
            // link; the 10-unit top gap separates the body from the date line.
            rssText.Margin = new Thickness(0, 10, 0, 0);
            messageSection.Blocks.Add(rssText);

            return messageSection;
        }

        /// <summary>
        /// Same title and date lines as CreateArticleSection, without the description body.
        /// </summary>
        private Block CreateHeadlineSection(NewsItem newsItem)
        {
            var messageSection = new Section()
            {
                Margin = new Thickness(0, 0, 0, 10)
            };

            //Add Header
            Uri rssLink = RSSHtmlParser.GetReadMoreLink(newsItem.Description);
            if (rssLink == null)
            {
                Uri.TryCreate(newsItem.Link, UriKind.Absolute, out rssLink);
            }

            if (rssLink == null)
            {
                messageSection.Blocks.Add(BuildParagraph(newsItem.Title, 14, FontWeights.Bold, _headerBrush));
            }
            else
            {
                messageSection.Blocks.Add(BuildParagraphLink(newsItem.Title, 14, FontWeights.Bold, _headerBrush, rssLink));
            }

            //Add Date
            messageSection.Blocks.Add(BuildParagraph(NewsService.GetFormattedDate(newsItem.PublishDate), 10, FontWeights.Normal, System.Windows.Media.Brushes.Black));

            return messageSection;
        }

        /// <summary>
        /// Each builder call gets a new document in Segoe UI with 10-unit page padding.
        /// </summary>
        private static FlowDocument GetNewFlowDocument()
        {
            return new FlowDocument()
                   {
                       FontFamily = new FontFamily(DocFont),
                       PagePadding = new Thickness(10)
                   };
        }

        /// <summary>
        /// The clicked URI goes to the data service's Open; when GetDataService returns null,
        /// nothing opens here.
        /// </summary>
        private void hLink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            var service = App.ServiceManager.GetDataService();
            if (service != null)
            {
                service.Open(e.Uri);
            }
        }
        
        /// <summary>
        /// Runs on the captured dispatcher. The cache is replaced before Refreshed is raised, so
        /// handlers that call GetFeed see the new document. Copying the delegate first avoids
        /// calling null if the last handler unsubscribes between the check and the call.
        /// </summary>
        private void OnRefreshed(XDocument document)
        {
            _lastFeed = document;
            EventHandler handler = Refreshed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Converts an item or channel element to a NewsItem; title must exist or this throws
        /// NullReferenceException, while a missing description or link becomes an empty string.
        /// </summary>
        private static NewsItem ParseElement(XElement element)
        {
            var publishDate = DateTime.Now;
            // A missing or unparseable pubDate falls back to the current local time.
            if(element.Element("pubDate") != null)
            {
                // AssumeUniversal treats a date without an offset as UTC, and ToLocalTime below
                // converts it. DateTime.Now already has local kind, so ToLocalTime leaves the
                // fallback unchanged.
                if (!DateTime.TryParse(element.Element("pubDate").Value, null, System.Globalization.DateTimeStyles.AssumeUniversal, out publishDate))
                {
                    publishDate = DateTime.Now;
                }
            }            
            // Only the title is cleaned. The description stays raw markup for RSSHtmlParser, and
            // the link is checked later with Uri.TryCreate.
            return new NewsItem{
                Title = RSSHtmlParser.CleanString(element.Element("title").Value),
                Description = (string)element.Element("description") ?? String.Empty,
                Link = (string)element.Element("link") ?? String.Empty,
                PublishDate = publishDate.ToLocalTime()
            };
        }
        #endregion
        #region Event Handlers

        /// <summary>
        /// Called when a feed has been refreshed
        /// </summary>
        public event EventHandler Refreshed;
        
        /// <summary>
        /// WebClient raises this on the synchronization context captured when the read began.
        /// Cancelled, failed or empty reads are dropped silently, keeping the previous cache and
        /// timestamp.
        /// </summary>
        private void _DownloadClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            // This is checked first because reading Result on a failed or cancelled read throws.
            if (e.Cancelled || e.Error != null) return;
            if (e.Result == null) return;
            try
            {
                // Set before the task starts, so Refresh ignores calls while the stream is being
                // parsed.
                _isQuerying = true;
                // Loads the XML off the calling thread. The stream is disposed after loading, and
                // any load failure leaves document null.
                Action action = () =>
                 {
                     XDocument document = null;
                     try
                     {
                         using(Stream resultStream = e.Result)
                         {
                             document = XDocument.Load(
                                 resultStream);
                         }
                         
                         // Stamped only after a successful load, which starts the ten-minute
                         // throttle.
                         _lastQueryDateTime = DateTime.Now;
                     }
                     catch (Exception)
                     {
                     }
                     finally
                     {
                         _isQuerying = false;
                     }
                     // After a parse failure Refreshed is not raised and the cached feed is kept.
                     if (document == null) return;
                     // Posted at Background priority to the constructor's dispatcher, so _lastFeed
                     // and Refreshed are only touched on that thread.
                     _dispatcher.BeginInvoke(new Action<XDocument>(OnRefreshed), DispatcherPriority.Background, document);
                 };


                // Constructing a Task and calling Start queues the parse to the default task
                // scheduler.
                System.Threading.Tasks.Task t = new System.Threading.Tasks.Task(action);
                t.Start();
            }
            catch (Exception exception)
            {
                // Exceptions the helper classifies as security or critical are rethrown; all
                // others raised while starting the task are dropped.
                if (ExceptionUtils.IsSecurityOrCriticalException(exception))
                {
                    throw;
                }
            }
        }

        #endregion

    }
}
