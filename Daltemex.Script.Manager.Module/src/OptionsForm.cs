/*
 * A WPF options control that keeps the main form and local server it is given, and binds a
 * caller-supplied model to its default views control.
 */
using System.Windows.Controls;

namespace Daltemex.Script.Manager.Module 
{
    /// <summary>
    /// Interaction logic for ModuleOptions.xaml
    /// </summary>
    public partial class OptionsForm : UserControl
    {
        private MainForm _MainForm;
        private Daltemex.Data.LocalBackboneServer _LocalServer;

        public OptionsForm(MainForm mainForm, Daltemex.Data.LocalBackboneServer localServer )
        {
            this.InitializeComponent();
            this._MainForm = mainForm;
            this._LocalServer = localServer;
        }
        public void SetModelForDefaultViews(object modelDefaultViews)
        {
            // Bindings inside defaultViewsControl resolve against this object, which can be of any
            // type.
            this.defaultViewsControl.DataContext = modelDefaultViews;
        }
    }
}
