using System.Windows.Controls;

namespace Daltemex.MapBuilder
{
    /// <summary>
    /// The module's status bar (MapBuilderModule.StatusBarContent): it shows the current designer's state.
    /// </summary>
    public partial class StatusBar : UserControl
    {
        public StatusBar()
        {
            InitializeComponent();
        }
    }
}
