/*
 * Dialog contract exposing an Identifier string that can be read and set.
 */
namespace Daltemex.ErrorHandling.IReport
{
    internal interface IReportDialog : IDialog
    {
        string Identifier { get; set; }
    }
}
