using System.Windows.Controls;

namespace Daltemex.Controls.ScheduledTransmission
{
    /// <summary>The hour-by-day list of the hourly schedule editor: a list box whose selection the editor drives.</summary>
    public class ListBoxCustom : ListBox
    {
    }
}
