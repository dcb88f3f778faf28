/*
 * Dialog that lists the manager's recovered scripts. Each of its three buttons closes it with
 * DialogResult true: one deletes the auto-saved files, one raises RecoverScripts, and one does
 * nothing else.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.Script.Editor.Module
{
    /// <summary>
    /// Interaction logic for ScriptRecoveryWindow.xaml
    /// </summary>
    public partial class ScriptRecoveryWindow : Window
    {
        public event EventHandler RecoverScripts;

        private ScriptRecoveryManager _ScriptRecoveryManager;

        public ScriptRecoveryWindow(ScriptRecoveryManager scriptRecoveryManager)
        {
            if (scriptRecoveryManager == null)
                throw new ArgumentNullException("scriptRecoveryManager");

            InitializeComponent();

            _ScriptRecoveryManager = scriptRecoveryManager;
            // The grid shows the manager's own list object, which holds the scripts read when the
            // manager was constructed.
            _RecoveredDocumentsGrid.ItemSource = scriptRecoveryManager.RecoveredScripts;
        }

        private void _CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void _DeleteSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            _ScriptRecoveryManager.DeleteRecoveredScripts();

            DialogResult = true;
            Close();
        }

        private void _RecoverSelectedButton_Click(object sender, RoutedEventArgs e)
        {
            // The event is raised before Close, so handlers run while the window is still open and
            // can use the manager.
            OnRecoverScripts();
            
            DialogResult = true;
            Close();
        }

        private void OnRecoverScripts()
        {
            if (RecoverScripts != null)
                RecoverScripts(this, new EventArgs());
        }
    }
}
