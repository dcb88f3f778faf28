/*
 * Dialog contract adding a restart flag, details text and bug report text.
 */
namespace Daltemex.ErrorHandling.IReport
{
    internal interface IDetailsDialog : IDialog
    {
        bool Restart { get; set; }
        string Details { get; set; }
        string BugFileReport { get; set; }
    }
}
