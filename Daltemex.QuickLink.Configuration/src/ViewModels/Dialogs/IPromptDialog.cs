namespace Daltemex.QuickLink.Configuration.ViewModels.Dialogs
{
    /// <summary>
    /// Defines an interface for a dialog that prompts the user for input.
    /// </summary>
    public interface IPromptDialog
    {
        /// <summary>
        /// Returns the user input retrieved by the dialog.
        /// </summary>
        string GetUserInput();
    }
}
