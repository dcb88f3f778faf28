using System.Windows.Controls;

namespace Daltemex.Script.Manager.Module
{
    /// <summary>
    /// Interaction logic for ModuleRibbon.xaml
    /// </summary>
    public partial class ModuleRibbonLayout : Page
    {
        #region Construction
        /// <summary>
        /// Constructor
        /// </summary>
        public ModuleRibbonLayout()
        { 
            // Must run first so the named ribbon buttons exist before use.
            this.InitializeComponent();
           
        }
        #endregion
    }
}
