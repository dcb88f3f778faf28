/*
 * Options panel that fills the data server alias combo box from the main form's local server and
 * shows the current remote alias; InitializeComponent must run first so the named combo box
 * exists.
 */
using Daltemex.Data;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Playlists.Builder
{
    /// <summary>
    /// Interaction logic for OptionsForm.xaml
    /// </summary>
    public partial class OptionsForm : UserControl
    {
        private delegate void CrossThreadDelegate(List<string> servers);

        private MainForm _MainForm;

        public OptionsForm(MainForm mainForm)
        {
            InitializeComponent();

            _MainForm = mainForm;
            _DataServerAliasCombo.ItemsSource = _MainForm.LocalServer.DataServers;
            _DataServerAliasCombo.Text = _MainForm.RemoteServerAlias;
        }

        
        private delegate void CrossThreadRemoteQueues(List<string> queueNames);
    
    }
}
