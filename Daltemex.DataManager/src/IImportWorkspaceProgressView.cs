/*
 * Lets a caller close the import workspace progress view, passing a boolean status.
 */
namespace Daltemex.DataManager
{
    public interface IImportWorkspaceProgressView
    {
        void CloseUi(bool status);
    }
}
