/*
 * Upload form model for a display image in a given library; model validation fails when no file is
 * posted.
 */
using System.Web;
using System.ComponentModel.DataAnnotations;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages.Models
{
    public class DisplayImageModel
    {
        public LibraryType Library { get; set; }

        [Required]
        public HttpPostedFileBase DisplayImageUpload { get; set; }
    }
}
