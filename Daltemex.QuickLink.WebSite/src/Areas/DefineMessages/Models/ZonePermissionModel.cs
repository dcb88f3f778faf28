/*
 * One group's permission row on a zone: its name, id, level, and upload, approve and delete flags.
 */
namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages.Models
{
    public class ZonePermissionModel
    {
        public string GroupName { get; set; }
        public long GroupId { get; set; }
        public int GroupLevel { get; set; }
        public bool CanUpload { get; set; }
        public bool CanApprove { get; set; }
        public bool Delete { get; set; }
    }
}
