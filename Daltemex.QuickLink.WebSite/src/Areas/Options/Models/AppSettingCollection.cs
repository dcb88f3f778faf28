namespace Daltemex.QuickLink.WebSite.Areas.Options.Models
{
    using System.Web;

    using Daltemex.QuickLink.DataObjects;

    /// <summary>
    /// Represents configurations in appsetting
    /// </summary>
    public class AppSettingCollection
    {
        /// <summary>
        /// DataPipe config
        /// </summary>
        public DataPipeConfig DataPipeConfig { get; set; }

        /// <summary>
        /// Smtp config
        /// </summary>
        public SmtpConfig SmtpConfig { get; set; }

        /// <summary>
        /// RssFeed Config
        /// </summary>
        public RssConfigModel RssFeed { get; set; }

        /// <summary>
        /// Brand Config
        /// </summary>
        public Branding Branding { get; set; }

        /// <summary>
        /// logo upload
        /// </summary>
        public HttpPostedFileBase BrandingLogoUpload { get; set; }
    }
}
