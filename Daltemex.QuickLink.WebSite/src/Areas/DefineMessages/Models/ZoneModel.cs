/*
 * Carries the fields of a zone form between view and controller, with validation rules declared as
 * attributes whose messages come from ZoneModelResource. Several rules depend on other properties
 * through Foolproof: a ZoneType of 0 makes both folder fields required, a ZoneType of 1 makes
 * CellRange required and checks Sheet against a pattern, and an Id of 0 makes ImageName required.
 * Permission lists, folder lists and cell definitions travel alongside the edited values.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Foolproof;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Resources;

namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages.Models
{
    public class ZoneModel
    {
        /// <summary>
        /// Both approval flags start true, so a new model opts in to approval; without this they
        /// would take the bool default of false.
        /// </summary>
        public ZoneModel()
        {
            RequiresApproval = true;
            AllEditorsApprove = true;
        }

        public long Id { get; set; }
       
        public long LayoutId { get; set; }
       
        public long ZoneTypeDetailId { get; set; }

        /// <summary>
        /// Required only while Id is 0, which is the default of a long that has not been set; once
        /// Id holds any other value, an empty image name passes.
        /// </summary>
        [Display(Name = "FileUploadLibrary", ResourceType = typeof(ZoneModelResource))]
        [RequiredIf("Id", 0, ErrorMessageResourceName = "ErrorImageNotSpecified", ErrorMessageResourceType = typeof(ZoneModelResource))]
        public string ImageName { get; set; }
        
        [StringLength(50, ErrorMessageResourceName = "ValidationNameMaxLength", ErrorMessageResourceType = typeof(ZoneModelResource))]
        [Display(Name = "Name", ResourceType = typeof(ZoneModelResource))]
        [Required(ErrorMessageResourceName = "ErrorRequiredTextbox", ErrorMessageResourceType = typeof (ZoneModelResource))]
        public string Name { get; set; }

        [Display(Name = "Description", ResourceType = typeof(ZoneModelResource))]
        public string Description { get; set; }

        [Required(ErrorMessageResourceName = "ErrorRequiredListBox", ErrorMessageResourceType = typeof (ZoneModelResource))]
        [Display(Name = "ZoneType", ResourceType = typeof(ZoneModelResource))]
        public int ZoneType { get; set; }

        /// <summary>
        /// Required only when ZoneType equals 0; for other zone types this value may be left empty.
        /// </summary>
        [Display(Name = "DestinationFolder", ResourceType = typeof(ZoneModelResource))]
        [RequiredIf("ZoneType", 0, ErrorMessageResourceName = "ErrorDestinationFolderMissing", ErrorMessageResourceType = typeof(ZoneModelResource))]
        public string DestinationFolder { get; set; }
        
        /// <summary>
        /// Shares the ZoneType 0 condition with DestinationFolder, so the two folders are demanded
        /// together.
        /// </summary>
        [RequiredIf("ZoneType", 0, ErrorMessageResourceName = "ErrorLibraryFolderMissing", ErrorMessageResourceType = typeof(ZoneModelResource))]
        [Display(Name = "LibraryFolder", ResourceType = typeof(ZoneModelResource))]
        public string LibraryFolder { get; set; }

        public IEnumerable<string> Metadata { get; set; }
        
        /// <summary>
        /// Checked only when ZoneType is 1: the pattern accepts one to three digits with no leading
        /// zero, so 7 and 120 pass while 0 fails.
        /// </summary>
        [Display(Name = "Sheet", ResourceType = typeof(ZoneModelResource))]
        [RegularExpressionIf("^([1-9][0-9]{0,2}|20)$", "ZoneType", 1,  ErrorMessageResourceName = "ValidationSheetRangeError", ErrorMessageResourceType = typeof(ZoneModelResource))]
        public int Sheet { get; set; }

        /// <summary>
        /// Required only when ZoneType is 1, the same condition that switches on the Sheet check.
        /// </summary>
        [RequiredIf("ZoneType", 1, ErrorMessageResourceName = "ErrorCellRangeRequired", ErrorMessageResourceType = typeof(ZoneModelResource))]
        public string CellRange { get; set; }

        [Display(Name = "RequiresApproval", ResourceType = typeof(ZoneModelResource))]
        public bool RequiresApproval { get; set; }

        [Display(Name = "AllEditorsApprove", ResourceType = typeof(ZoneModelResource))]
        public bool AllEditorsApprove { get; set; }

        /// <summary>
        /// Holds one entry per named cell, each with its own row, column, data type and a name of
        /// at most 50 characters.
        /// </summary>
        public IList<ZoneDataPipeModel> ZoneDataPipeModel { get; set; }

        public IEnumerable<PermissionListModel>  EditorPermissions { get; set; }

        public IEnumerable<PermissionListModel> ContributorPermissions { get; set; }
        
        public IEnumerable<MediaFolder> SyncFolderCollection { get; set; }
        
        public IEnumerable<MediaFolder> LibraryFolderCollection { get; set; }
       
        public string RelativeCurrentMediaLibrary { get; set; }
       
        public string RelativeCurrentSyncFolder { get; set; }
    }
}
