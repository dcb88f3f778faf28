/*
 * One group's id, name and upload flag for a permission list.
 */
namespace Daltemex.QuickLink.WebSite.Areas.DefineMessages.Models
{
    public class PermissionListModel
    {
        public long GroupId { get; set; }
        public string Name { get; set; }
        public bool CanUpload { get; set; }
    }
}
