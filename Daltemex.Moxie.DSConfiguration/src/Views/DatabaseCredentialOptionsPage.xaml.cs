using System.Windows;
using System.Windows.Controls;
using Daltemex.Backbone.Log;
using Daltemex.EnterpriseLibrary.Common;
using Daltemex.Moxie.DSConfiguration;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.Moxie.DSConfiguration.ViewModels;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for DatabaseCredentialOptionsPage.xaml
    /// </summary>
    public partial class DatabaseCredentialOptionsPage : UserControl
    {

        /// <summary>
        /// This only loads the XAML, bound to the page's view model; the class keeps no fields and
        /// handles no events.
        /// </summary>
        public DatabaseCredentialOptionsPage()
        {
            InitializeComponent();
        }
    }
}
