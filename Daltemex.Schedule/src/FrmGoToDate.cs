using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Daltemex.Schedule.Properties;

namespace Daltemex.Schedule
{
    /// <summary>
    /// The scheduler's "Go to date" dialog: a date and the view to show it in (ViewIndex 0 day, 1 work week, 2 week,
    /// 3 month).
    /// </summary>
    public class FrmGoToDate : XtraForm
    {
        private readonly DateEdit _date;
        private readonly ComboBox _view;

        public FrmGoToDate(DateTime date, int viewIndex)
        {
            Text = Resources.GoToDate;
            _date = new DateEdit { DateTime = date, Width = 200 };
            _view = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = 200 };
            _view.Items.AddRange(new object[] { Resources.DayCalendar, Resources.WorkWeekCalendar, Resources.WeekCalendar, Resources.MonthCalendar });
            _view.SelectedIndex = viewIndex;
            FrmOpenApt.InitializeDialog(this, new Control[] { _date, _view });
        }

        public DateTime Date
        {
            get { return _date.DateTime; }
        }

        public int ViewIndex
        {
            get { return _view.SelectedIndex; }
        }
    }
}
