/*
 * Contract for a dialog whose ShowDialog call returns a nullable boolean result.
 */
namespace Daltemex.ErrorHandling.IReport
{
    internal interface IDialog
    {
        bool? ShowDialog();
    }
}
