using System;
using System.Windows.Forms;

namespace SqlLinkService
{
    /// <summary>
    /// The interactive window of the SQLLink service (when started by a user rather than the
    /// service control manager): it starts the service as the control manager would when shown,
    /// stops it when closed, and shows its state.
    /// </summary>
    public class MainForm : Form
    {
        private readonly Label _Status;

        public MainForm()
        {
            Text = "Daltemex SQLLink 4 Service";
            Width = 420;
            Height = 120;
            _Status = new Label { Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter, Text = "Stopped" };
            Controls.Add(_Status);
        }

        /// <summary>The service this window runs.</summary>
        public Service SQLLinkService { get; set; }

        public string Status
        {
            get { return _Status.Text; }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            if (SQLLinkService != null)
            {
                SQLLinkService.Start();
                _Status.Text = "Running";
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            if (SQLLinkService != null)
            {
                SQLLinkService.Stop();
                _Status.Text = "Stopped";
            }
            base.OnFormClosed(e);
        }
    }
}
