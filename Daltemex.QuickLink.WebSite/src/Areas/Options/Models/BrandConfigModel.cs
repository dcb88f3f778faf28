namespace Daltemex.QuickLink.WebSite.Areas.Options.Models
{
    using System.ComponentModel.DataAnnotations;
    using System.Web;

    using Daltemex.QuickLink.DataObjects;
    using Daltemex.QuickLink.Resources;

    /// <summary>
    /// Represents branding logo configurations in appsetting
    /// </summary>
    public class BrandConfigModel
    {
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
