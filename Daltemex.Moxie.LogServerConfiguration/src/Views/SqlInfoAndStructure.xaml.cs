using System.Windows.Controls;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
    /// <summary>
    /// The SQL Server page: server, port, database name prefix and the account that creates and manages the
    /// databases; its verify button hands the password box to the view model's command.
    /// </summary>
    public partial class SqlInfoAndStructure : UserControl
    {
        public SqlInfoAndStructure()
        {
            InitializeComponent();
        }
    }
}
