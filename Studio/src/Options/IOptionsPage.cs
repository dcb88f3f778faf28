namespace Daltemex.Studio.Options
{
    /// <summary>The pages of the options dialog, which OptionDialog.OptionsPage selects.</summary>
    public enum OptionPages
    {
        Studio,
        Connections,
        Module,
        Customize,
        Trust,
        Resources
    }

    /// <summary>What the options dialog does to each of its pages when it is shown, applied or cancelled.</summary>
    public enum OptionsPageAction
    {
        Show,
        Apply,
        Cancel
    }

    /// <summary>A page of the options dialog: its title, icon, content and the events of the dialog's buttons.</summary>
    public interface IOptionsPage
    {
        OptionsPagePropertiesBase PageProperties { get; set; }
    }
}
