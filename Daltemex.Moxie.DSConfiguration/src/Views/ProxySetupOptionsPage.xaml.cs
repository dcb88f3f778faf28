/*
 * Code-behind for the proxy setup page that implements IConfigurationView. Close does nothing, and
 * FocusEditor moves focus to an editor named in the XAML.
 */
using System.Windows.Controls;

namespace Daltemex.Moxie.DSConfiguration.Views
{
    /// <summary>
    /// Interaction logic for ProxySetupOptionsPage.xaml
    /// </summary>
    public partial class ProxySetupOptionsPage : UserControl, IConfigurationView
    {
        public ProxySetupOptionsPage()
        {
            this.InitializeComponent();
        }

        public void Close()
        {
        }

        public bool FocusEditor(string editorName)
        {
            // Only this one name is recognised. Any other name, null included, returns false and
            // leaves focus unchanged.
            if (editorName == "MoxieDataServerNameEditor")
            {
                return this._MoxieDataServerNameEditor.Focus();
            }
            return false;
        }
    }
}
