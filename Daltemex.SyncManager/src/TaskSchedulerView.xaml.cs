/*
 * When its data context becomes a TimedDow, the schedule view checks the between-times option
 * unless that schedule covers the full day.
 */
using Daltemex.Sync.Manager.Shared;
using Daltemex.Sync.Manager.Shared.TaskTriggers;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.SyncManager
{
    /// <summary>
    /// Interaction logic for TaskScheduleView.xaml
    /// </summary>
    public partial class TaskScheduleView : UserControl
    {
        public TaskScheduleView()
        {
            InitializeComponent();

            // Clearing FocusVisualStyle stops WPF drawing its focus rectangle around the whole
            // control.
            FocusVisualStyle = null;
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            TimedDow td = e.NewValue as TimedDow;
            // Other data context types, or null, leave the option's check state unchanged.
            if (td != null)
            {
                _BetweenOption.IsChecked = !td.IsFullDay;
            }
        }
    }
}
