/*
 * Options panel that shows the data-server alias list, the first day of the week and the
 * show-work-hours flag, taking their starting values from the main form. The constructor fills the
 * alias combo and the labels, sets the localized day names, and then copies in the current
 * settings.
 */
using System.Windows;
using System.Windows.Controls;

using DevExpress.XtraScheduler;

using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.Schedule
{
    /// <summary>
    /// Interaction logic for ModuleOptions.xaml
    /// </summary>
    public partial class OptionsForm: UserControl
    {
        private MainForm _MainForm;
        private bool _ShowHours;

        /// <summary>
        /// The setter writes both the field and the checkbox, while the getter returns the field
        /// rather than the checkbox's live state.
        /// </summary>
        public bool ShowWorkHours
        {
            get 
            { 
                return _ShowHours; 
            }
            set 
            { 
                _ShowHours = value;
                _ShowWorkHours.IsChecked = value;
            }
        }

        public OptionsForm( MainForm mainForm)
        {
            InitializeComponent();
            _MainForm = mainForm;
            _DataServerAliasCombo.ItemsSource = _MainForm.LocalServer.DataServers; 
            _DataServerAliasCombo.Text = _MainForm.RemoteServerAlias;
            _FirstDayLabel.Content = Properties.Resources.FirstDayOfTheWeek;
            _ShowWorkHours.Content = Properties.Resources.ShowWorkHours; 

            SetupFirstDayOfWeek();
            InitializeOptionsFormValues();
        }
         
        public void InitializeOptionsFormValues()
        {
            // The enum's numeric value is used directly as the item index, so the combo's item
            // order has to follow that enum's order.
            _FirstDay.SelectedIndex = (int)_MainForm.ActiveSchedule.SchedulerControl.OptionsView.FirstDayOfWeek;
            ShowWorkHours = _MainForm.ShowWorkHours; 
        }

        public void SetupFirstDayOfWeek()
        {
            _DaySunday.Content = Localized.GetStringFromEnum<Localized.DaysEnum>( Localized.DaysEnum.Sunday );
            _DayMonday.Content = Localized.GetStringFromEnum<Localized.DaysEnum>( Localized.DaysEnum.Monday );
            _DayTuesday.Content = Localized.GetStringFromEnum<Localized.DaysEnum>( Localized.DaysEnum.Tuesday );
            _DayWednesday.Content = Localized.GetStringFromEnum<Localized.DaysEnum>( Localized.DaysEnum.Wednesday );
            _DayThursday.Content = Localized.GetStringFromEnum<Localized.DaysEnum>( Localized.DaysEnum.Thursday );
            _DayFriday.Content = Localized.GetStringFromEnum<Localized.DaysEnum>( Localized.DaysEnum.Friday );
            _DaySaturday.Content = Localized.GetStringFromEnum<Localized.DaysEnum>( Localized.DaysEnum.Saturday );
            _DaySystem.Content = Localized.GetStringFromEnum<Localized.DaysEnum>( Localized.DaysEnum.System );
        }
        
    }
}
