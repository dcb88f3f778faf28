/*
 * Code-behind for a database setup page that can move focus to one of its editors, chosen by a
 * string key. It also passes each change of the SQL authentication password to a callback that the
 * page's owner supplies.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Daltemex.BackboneShared;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for DatabaseSetupPage.xaml
    /// </summary>
    public partial class DatabaseSetupPage : UserControl, IConfigurationView
    {
        private Action<string> _passwordChangedAction;

        public DatabaseSetupPage()
        {

            InitializeComponent();
        }

        /// <summary>
        /// Only the latest callback is kept; until one is set, password changes are ignored.
        /// </summary>
        internal void SetSQLAuthPasswordChangedAction(Action<string> passwordChanged)
        {
            _passwordChangedAction = passwordChanged; 
        }

        public void Close()
        {
        }

        /// <summary>
        /// Names other than these two exact, case-sensitive strings return false and leave focus
        /// where it is.
        /// </summary>
        public bool FocusEditor(string editorName)
        {
            if (editorName == "SqlServerName")
            {
                return _txtSqlServerName.Focus();
            }
            else if (editorName == "DatabaseName")
            {
                return _txtDatabaseName.Focus();
            }

            return false;
        }

 

        private void SQLAuthPasswordChanged(object sender, RoutedEventArgs e)
        {
            if(_passwordChangedAction != null)
            {
                _passwordChangedAction.Invoke(this.sqlAuthPassEditor.Password);
            }
        }
    }
}
