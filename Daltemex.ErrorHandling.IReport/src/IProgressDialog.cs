/*
 * Dialog contract exposing an integer progress value and a message string.
 */
namespace Daltemex.ErrorHandling.IReport
{
    internal interface IProgressDialog : IDialog
    {
        int Progress { get; set; }
        string Message { get; set; }
    }
}
