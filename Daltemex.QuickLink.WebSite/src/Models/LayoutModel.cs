/*
 * Form model for adding and editing a layout; MVC checks its validation attributes during model
 * binding, and the layout controller reads ModelState to act on the result.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using Foolproof;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.WebSite.Models
{
    public class LayoutModel
    {
        public long Id { get; set; }

        /// <summary>
        /// Name is required and limited to 50 characters, with messages taken from
        /// LayoutModelResource.
        /// </summary>
        [StringLengthAttribute(50, ErrorMessageResourceName = "ValidationNameMaxLength", ErrorMessageResourceType = typeof(LayoutModelResource))]
        [Display(Name = "Name", ResourceType = typeof(LayoutModelResource))]
        [Required(ErrorMessageResourceName = "ValidationNameRequired", ErrorMessageResourceType = typeof(LayoutModelResource))]
        public string Name { get; set; }

        /// <summary>
        /// No validation is attached to the posted file; the controller's Add action works from
        /// ImageName instead.
        /// </summary>
        [Display(Name = "FileUpload", ResourceType = typeof(LayoutModelResource))]
        public HttpPostedFileBase FileUpload { get; set; }

        [Display(Name = "FileUpload", ResourceType = typeof(LayoutModelResource))]
        [RequiredIf("Id", 0, ErrorMessage = "An image is required")]
        public string ImageName { get; set; }

        [Display(Name = "Description", ResourceType = typeof(LayoutModelResource))]
        [StringLengthAttribute(255, ErrorMessageResourceName = "ValidationDescriptionMaxLength", ErrorMessageResourceType = typeof(LayoutModelResource))]
        [DataType(DataType.MultilineText)]
        public string Description { get; set; }

    }
}
