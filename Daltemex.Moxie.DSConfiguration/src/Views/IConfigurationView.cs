namespace Daltemex.Moxie.DSConfiguration.Views
{
    // View contract for app views (windows, pages)
    public interface IConfigurationView 
    {
        /// <summary>
        /// The editor is picked by name, and the result reports the outcome to the caller.
        /// </summary>
        bool FocusEditor(string editorName);

        // Forces the view to close
        void Close();

    }

}
