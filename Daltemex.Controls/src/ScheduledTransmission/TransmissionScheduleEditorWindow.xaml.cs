/*
 * Window for a schedule entry with seven weekday check boxes and a duration editor. Save and Save
 * As are enabled only while at least one weekday is checked and the duration exceeds zero minutes.
 * A check box click or a duration change re-runs that test.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Infralution.Localization.Wpf;
using Daltemex.Common;

namespace Daltemex.Controls.ScheduledTransmission
{
    /// <summary>
    /// Reusable Schedule Transmission Editor
    /// </summary>
    public partial class TransmissionScheduleEditorWindow : Window
    {
        #region Constructors

        /// <summary>
        /// default constructor for the user control
        /// </summary>
        public TransmissionScheduleEditorWindow()
        {
            InitializeComponent();
            Loaded += TransmissionScheduleEditorWindow_Loaded;
            _durationEditor.ValueChanged += new EventHandler(TimeSpanEditor_ValueChanged);
        }

        #endregion Constructors

        #region Methods

        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            // Re-reads all seven boxes on each click, not just the one that was clicked.
            CheckSaveSaveAsButtonStates();
        }

        private void CheckSaveSaveAsButtonStates()
        {
            // IsChecked is nullable and only true counts, so unchecked and indeterminate boxes
            // both leave a day unselected.
            bool finalChecked =
            (
                   ((_monday.IsChecked != null && _monday.IsChecked == true) ||
                   (_tuesday.IsChecked != null && _tuesday.IsChecked == true) ||
                   (_wednesday.IsChecked != null && _wednesday.IsChecked == true) ||
                   (_thursday.IsChecked != null && _thursday.IsChecked == true)) ||
                   (_friday.IsChecked != null && _friday.IsChecked == true) ||
                   (_saturday.IsChecked != null && _saturday.IsChecked == true || _sunday.IsChecked != null && _sunday.IsChecked == true)
            );

            // The duration is tested only once a day is checked; for example, Monday checked with
            // a zero duration gives false, and with 30 minutes gives true.
            if (finalChecked)
                finalChecked = (_durationEditor.TimeValue.TotalMinutes > 0);

            // Both buttons always share the one result.
            _btnSave.IsEnabled = finalChecked;
            _btnSaveAs.IsEnabled = finalChecked;
        }

        private void TimeSpanEditor_ValueChanged(object sender, EventArgs e)
        {
            CheckSaveSaveAsButtonStates();
        }

        private void TransmissionScheduleEditorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        #endregion Methods
    }
}
