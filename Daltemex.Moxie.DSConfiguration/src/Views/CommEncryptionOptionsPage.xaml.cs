using System.Windows;
using System.Windows.Controls;
using Daltemex.Backbone.Log;
using Daltemex.EnterpriseLibrary.Common;
using Daltemex.Moxie.DSConfiguration;

using Daltemex.EnterpriseLibrary.Db;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for CommEncryptionOptionsPage.xaml
    /// </summary>
    public partial class CommEncryptionOptionsPage : UserControl
    {
        /// <summary>
        /// This only builds the XAML tree, bound to the page's view model; the class holds no state or
        /// handlers.
        /// </summary>
        public CommEncryptionOptionsPage()
        {
            InitializeComponent();
        }
    }
}
