using System.Windows.Controls;

namespace Daltemex.Moxie.ContentLogging.Configuration.Views
{
    /// <summary>The first page: the progress of reading the running log server's configuration.</summary>
    public partial class RetrieveLogConfigFromDSView : UserControl
    {
        public RetrieveLogConfigFromDSView()
        {
            InitializeComponent();
        }
    }
}
