namespace Daltemex.QuickLink.WebSite.Areas.Options.Models
{
    using System.ComponentModel.DataAnnotations;

    using Daltemex.QuickLink.Resources;

    /// <summary>
    /// Represents RSS feed configurations in appsetting
    /// </summary>
    public class RssConfigModel
    {
        /// <summary>
        /// FEED title in xml element
        /// </summary>
        [Display(ResourceType = typeof(RssFeedResource), Name = "FeedTitleLabel")]
        public string FeedTitle { get; set; }

        /// <summary>
        /// URI to the RSS FEED
        /// </summary>
        [Display(ResourceType = typeof(RssFeedResource), Name = "FeedLinkLabel")]
        [Required(ErrorMessageResourceType = typeof(RssFeedResource), ErrorMessageResourceName = "ValidationFeedLinkRequired")]
        public string FeedLink { get; set; }
    }
}
