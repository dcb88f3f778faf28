using System.Windows.Controls;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// The data server's file-cache page; its DataContext is the CacheViewModel the configurators hand it.
    /// </summary>
    public partial class CacheOptionsPage : UserControl
    {
        public CacheOptionsPage()
        {
            InitializeComponent();
        }
    }
}
