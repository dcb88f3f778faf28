/*
 * Reads RSS feeds and keeps the news feed setting. The stored setting supplies the link and title,
 * the feed service fetches the content, and a saved link goes to the application settings and then
 * to the audit log. GetNewsRssFeed and SaveNewsRssFeed both read the current setting first through
 * GetNewsRssFeedSetting. Any feed can also be fetched directly by its link, without a title.
 */
using System;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.BusinessLogic.Interfaces;
using Daltemex.QuickLink.DataAccess.Interfaces;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Rss.Interfaces;

namespace Daltemex.QuickLink.BusinessLogic
{
    /// <summary>
    /// The feeds of the home page: the news feed named in the settings, and any feed by its address.
    /// </summary>
    public class RssFeedManager : IRssFeedManager
    {
        private readonly ILogService _logService;
        private readonly IAuditLogWriter _auditLog;
        private readonly IRssFeedService _rssFeedService;
        private readonly IApplicationSettingRepository _applicationSettingRepository;

        public RssFeedManager(ILogService logService, IAuditLogWriter auditLog, IRssFeedService rssFeedService, IApplicationSettingRepository applicationSettingRepository)
        {
            if (logService == null) throw new ArgumentNullException("logService");
            if (auditLog == null) throw new ArgumentNullException("auditLog");
            if (rssFeedService == null) throw new ArgumentNullException("rssFeedService");
            if (applicationSettingRepository == null) throw new ArgumentNullException("applicationSettingRepository");

            _logService = logService;
            _auditLog = auditLog;
            _rssFeedService = rssFeedService;
            _applicationSettingRepository = applicationSettingRepository;
        }

        /// <summary>An empty feed, under the stored title, while no link is stored.</summary>
        public RssFeed GetNewsRssFeed()
        {
            var setting = GetNewsRssFeedSetting();
            // When a link is stored, the stored title is passed to the feed service along with it.
            return setting.FeedLink == null ? setting : _rssFeedService.GetRssFeed(setting.FeedLink, setting.FeedTitle);
        }

        public RssFeed GetRssFeed(Uri feedLink)
        {
            // No title is passed here, unlike the news feed, so the feed service gets null for it.
            return _rssFeedService.GetRssFeed(feedLink, null);
        }

        public RssFeed GetNewsRssFeedSetting()
        {
            return _applicationSettingRepository.GetNewsRssFeed();
        }

        public bool SaveNewsRssFeed(RssFeed rssFeed, IRequestContext context)
        {
            if (rssFeed == null) throw new ArgumentNullException("rssFeed");
            if (context == null) throw new ArgumentNullException("context");
            // Only absolute links are accepted. A relative link such as "feed.xml" throws before
            // the setting is read or saved.
            if (rssFeed.FeedLink == null || !rssFeed.FeedLink.IsAbsoluteUri) throw new ArgumentException("The feed must have an absolute link.", "rssFeed");

            // The old setting is read before the save so that the audit entry can record the
            // previous link next to the new one.
            var previous = GetNewsRssFeedSetting();
            // A failed save returns false and writes no audit entry.
            if (!_applicationSettingRepository.SaveNewsRssFeed(rssFeed))
            {
                return false;
            }

            // Only the link is audited, under the Options section. The entry is written on every
            // successful save, so a change of title alone still logs equal old and new links. A
            // previous setting with no link is recorded as null.
            _auditLog.Write(context.UserName, AuditLogActionPerformed.Update, AuditLogSection.Options, "RSS", "FeedLink",
                previous.FeedLink == null ? null : previous.FeedLink.ToString(), rssFeed.FeedLink.ToString());
            return true;
        }
    }
}
