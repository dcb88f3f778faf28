/*
 * One cell row for the text editor: mapping id, friendly name, data type and its label, location,
 * live value, and any pending value with its approval.
 */
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.WebSite.Areas.EditMessages.Models
{
    public class TextModel
    {
        public long Id { get; set; }
        public string Name { get; set; }
        public CellDataType CellDataType { get; set; }
        public string DataTypeDisplay { get; set; }
        public string Location { get; set; }
        public string Value { get; set; }
        public bool IsPendingApproval { get; set; }
        public string PendingValue { get; set; }
        public PendingApproval PendingApproval { get; set; }
    }
}
