/*
 * Dialog window hosting the hourly schedule editor. It forwards processor registration and
 * selection queries to the editor, and calls the editor's Close once the window closes.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Daltemex.Common;

namespace Daltemex.Controls.ScheduledTransmission
{
    /// <summary>
    /// Interaction logic for TransmissionScheduleEditorDialogWindow.xaml
    /// </summary>
    public partial class TransmissionScheduleEditorDialogWindow
    {
        #region Constructors

        /// <summary>
        /// Construclor
        /// </summary>
        public TransmissionScheduleEditorDialogWindow()
        {
            InitializeComponent();

            // Icon loading failures are swallowed, so the window opens with its default icon.
            try
            {
                Uri iconUri = new Uri("pack://application:,,,/Studio.ico", UriKind.RelativeOrAbsolute);
                this.Icon = BitmapFrame.Create(iconUri);
            }
            catch (Exception)
            {
            }

            Loaded += TransmissionScheduleEditorWindow_Loaded;
            Closed += TransmissionScheduleEditorDialogWindow_Closed;
        }

        #endregion Constructors

        #region Methods

        public void UpdateHourSelectionProcessor(Action<SelectionChangedEventArgs> selectionProcessor)
        {
            // Passed straight to the embedded editor; changes made before registration are not
            // forwarded.
            scheduleEdior.UpdateHourSelectionProcessor(selectionProcessor);
        }

        public void UpdateWeekDaySelectionProcessor(Action<SelectionChangedEventArgs> selectionProcessor)
        {
            scheduleEdior.UpdateWeekDaySelectionProcessor(selectionProcessor);
        }

        /// <summary>
        /// Pass trough the call to the housEditor
        /// </summary>
        /// <returns>
        /// An IList holding the selected entries in the hoursEditor
        /// </returns>
        public IList GetSelection()
        {
            // Returns whatever the editor's grid currently holds as selected.
            return scheduleEdior.GetSelection();
        }

        private void TransmissionScheduleEditorWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }

        private void TransmissionScheduleEditorDialogWindow_Closed(object sender, EventArgs e)
        {
            // Drops the editor's processors so selection changes after closing do not reach the
            // host.
            scheduleEdior.Close();
        }

        #endregion Methods
    }
}
