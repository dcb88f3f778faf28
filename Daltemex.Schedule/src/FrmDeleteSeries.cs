using System.Windows.Forms;
using DevExpress.XtraEditors;
using Daltemex.Schedule.Properties;

namespace Daltemex.Schedule
{
    /// <summary>
    /// Asked before an occurrence of a recurring item is deleted or cut: that occurrence only, or the whole series
    /// (DeleteSeries).
    /// </summary>
    public class FrmDeleteSeries : XtraForm
    {
        private readonly RadioButton _series;

        /// <param name="subject">The item's subject, shown in the question.</param>
        /// <param name="delete">True for a delete, false for a cut.</param>
        public FrmDeleteSeries(string subject, bool delete)
        {
            Text = delete ? Resources.TitleDelete : Resources.TitleCut;
            var question = new Label
            {
                Text = string.Format(delete ? Resources.SeriesDeleteQuestion : Resources.SeriesCutQuestion, subject),
                AutoSize = true,
                MaximumSize = new System.Drawing.Size(360, 0)
            };
            var occurrence = new RadioButton { Text = delete ? Resources.DeleteOccurance : Resources.CutOccurance, AutoSize = true, Checked = true };
            _series = new RadioButton { Text = delete ? Resources.DeleteSeries : Resources.CutSeries, AutoSize = true };
            FrmOpenApt.InitializeDialog(this, new Control[] { question, occurrence, _series });
        }

        /// <summary>True when the whole series is to go, false for the one occurrence.</summary>
        public bool DeleteSeries
        {
            get { return _series.Checked; }
        }
    }
}
