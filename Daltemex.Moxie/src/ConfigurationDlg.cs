using System;
using System.Drawing;
using System.Windows.Forms;
using Daltemex.Moxie.ContentLogging.Configuration;

namespace Daltemex.Moxie
{
    /// <summary>
    /// Shows a configuration a monitor received: the log server's (049) or a client logging
    /// agent's (076), property by property. It only shows it; nothing is sent back.
    /// </summary>
    public class ConfigurationDlg : Form
    {
        private readonly PropertyGrid _PropertyGrid = new PropertyGrid();

        public ConfigurationDlg(ILogServerConfiguration configuration)
            : this("Log Server Configuration", configuration)
        {
        }

        public ConfigurationDlg(IClientLogServerConfiguration configuration)
            : this("Client Logging Agent Configuration", configuration)
        {
        }

        private ConfigurationDlg(string title, object configuration)
        {
            // A null configuration still opens the dialog: the title says it was not received and
            // the grid stays empty.
            Text = configuration == null ? title + " (not received)" : title;
            ClientSize = new Size(480, 420);
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;

            var closeButton = new Button { Text = "Close", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            _PropertyGrid.Dock = DockStyle.Fill;
            _PropertyGrid.ToolbarVisible = false;
            _PropertyGrid.SelectedObject = configuration;
            // The grid is added before the button because docking lays out the last-added control
            // first. The bottom button takes its strip and the filling grid gets the rest;
            // swapped, the grid would lie under the button.
            Controls.Add(_PropertyGrid);
            Controls.Add(closeButton);
            // Close is both accept and cancel, so Enter and Escape both close the dialog with OK.
            AcceptButton = closeButton;
            CancelButton = closeButton;
        }

        /// <summary>The configuration shown.</summary>
        public object Configuration
        {
            get { return _PropertyGrid.SelectedObject; }
        }
    }
}
