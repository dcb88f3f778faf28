namespace Daltemex.DataManager
{
    /// <summary>
    /// Interface defining the exposed methods and properties for the ImportWorkspace step
    /// of the second stage of the the import wokspace process, when prompting the user 
    /// incase of an already existing workspace.
    /// </summary>
    public interface IGetWorkspaceNameView
    {
        /// <summary>
        /// closes the importer dialog
        /// </summary>
        void CloseUI(bool status);
    }
}
