/*
 * Form model for adding content to a zone, either an uploaded file or a library file selected
 * according to Source, plus name, description and metadata fields. Display names and the
 * missing-file error text come from ZoneModelResource. The fields under the internal-use comment
 * carry the stored item's id, file name, MIME type, approval state and metadata.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Resources;
using Foolproof;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages.Models
{
    public class ContentModel
    {
        public long ZoneId { get; set; }
        public int Source { get; set; }

        [Display(Name = "FileUpload", ResourceType = typeof(ZoneModelResource))]
        public HttpPostedFileBase FileUpload { get; set; }

        [Display(Name = "FileUploadName", ResourceType = typeof(ZoneModelResource))]
        public string FileUploadName { get; set; }
        
        /// <summary>
        /// Source is an int, so the enum is cast for the comparison; LibraryFileName is required
        /// only when Source equals MediaLibrary.
        /// </summary>
        [Display(Name = "FileUploadLibrary", ResourceType = typeof (ZoneModelResource))]
        [RequiredIf("Source", (int)MediaModelSource.MediaLibrary, ErrorMessageResourceName = "ErrorFileUploadMissing", ErrorMessageResourceType = typeof(ZoneModelResource))]
        public string LibraryFileName { get; set; }

        [Display(Name = "Description", ResourceType = typeof(ZoneModelResource))]
        public string Description { get; set; }

        public MetadataField[] MetadataCollection { get; set; }

        public System.Guid UploadKey { get; set; }

        // Internal use
        public long ContentItemId { get; set; }
        public string FileName { get; set; }
        public string MimeType { get; set; }
        public PendingApproval PendingApproval { get; set; }
        public IEnumerable<MetadataField> MetadataFieldXmlCollection { get; set; }
    }
}
