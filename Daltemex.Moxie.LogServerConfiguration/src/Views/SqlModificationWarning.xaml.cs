using System.Windows.Controls;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
    /// <summary>A page that warns that the following pages change the SQL Server databases.</summary>
    public partial class SqlModificationWarning : UserControl
    {
        public SqlModificationWarning()
        {
            InitializeComponent();
        }
    }
}
