using System.Windows.Forms;

namespace Daltemex.Schedule
{
    /// <summary>
    /// The calendar pane of a schedule tab: the month navigator (DateSelectorControl), tied by the main form to the
    /// tab's scheduler, which shows the day clicked and marks the days that hold items.
    /// </summary>
    public class FrmCalendar : UserControl
    {
        public FrmCalendar(MainForm mainForm)
        {
            DateSelectorControl = new CustomDateNavigator { Dock = DockStyle.Fill };
            Controls.Add(DateSelectorControl);
        }

        public CustomDateNavigator DateSelectorControl { get; private set; }
    }
}
