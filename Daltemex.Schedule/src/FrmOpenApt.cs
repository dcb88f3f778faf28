using System.Windows.Forms;
using DevExpress.XtraEditors;
using Daltemex.Schedule.Properties;

namespace Daltemex.Schedule
{
    /// <summary>
    /// Asked before a recurring item is edited: open this occurrence only, or the whole series (EditSeries).
    /// </summary>
    public class FrmOpenApt : XtraForm
    {
        private readonly RadioButton _openOccurrence;
        private readonly RadioButton _openSeries;

        public FrmOpenApt()
        {
            Text = Resources.OpenItem;
            _openOccurrence = new RadioButton { Text = "Open this occurrence.", AutoSize = true, Checked = true };
            _openSeries = new RadioButton { Text = "Open the series.", AutoSize = true };
            InitializeDialog(this, new Control[] { _openOccurrence, _openSeries });
        }

        /// <summary>True when the series is to be edited, false for the one occurrence.</summary>
        public bool EditSeries
        {
            get { return _openSeries.Checked; }
        }

        /// <summary>Lays out a small question dialog: its controls one under the other, then OK and Cancel.</summary>
        internal static void InitializeDialog(Form form, Control[] controls)
        {
            var panel = new FlowLayoutPanel
            {
                FlowDirection = FlowDirection.TopDown,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Dock = DockStyle.Fill,
                Padding = new Padding(10),
                WrapContents = false
            };
            panel.Controls.AddRange(controls);

            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right };
            var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            var ok = new Button { Text = Resources.OK, DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            panel.Controls.Add(buttons);

            form.AcceptButton = ok;
            form.CancelButton = cancel;
            form.Controls.Add(panel);
            form.AutoSize = true;
            form.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            form.FormBorderStyle = FormBorderStyle.FixedDialog;
            form.MaximizeBox = false;
            form.MinimizeBox = false;
            form.ShowInTaskbar = false;
            form.StartPosition = FormStartPosition.CenterParent;
        }
    }
}
