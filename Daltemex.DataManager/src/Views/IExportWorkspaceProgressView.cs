namespace Daltemex.DataManager.Views
{
    public interface IExportWorkspaceProgressView
    {
        /// <summary>
        /// The same shape as the import view, kept in a different namespace.
        /// </summary>
        void CloseUi(bool status);
    }
}
