/*
 * Builds a small popup control that shows a title, description and footer, each filled from the
 * project's localized string resources.
 */
using Daltemex.Studio.Properties;
using System.Windows.Controls;

namespace Daltemex.Studio
{

    /// <summary>
    /// Interaction logic for ApplicationIconPopup.xaml
    /// </summary>
    public partial class ApplicationIconPopup : UserControl
    {
        public ApplicationIconPopup()
        {
            InitializeComponent();

            // Runs after InitializeComponent, which creates these named text elements from the
            // XAML.
            _Title.Text = Properties.Resources.ApplicationButton;
            _Description.Text = Properties.Resources.ClickHereToOpenOrSaveYourMoxieFilesAndToAccessYourStudioOptions;
            _Footer.Text = Properties.Resources.PressF1ForMoreHelp;
        }
    }
}
