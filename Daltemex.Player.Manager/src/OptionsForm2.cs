/*
 * Keeps the main form and local server passed to its constructor, maps PreviewFrequency directly
 * onto the _PreviewFrequency control's value, and binds a supplied model to the default views
 * control.
 */
using Daltemex.Controls;
using Daltemex.Data;
using System.Windows.Controls;

namespace Daltemex.Player.Manager
{
    public partial class OptionsForm : UserControl
    {
        public double PreviewFrequency
        {
            get { return _PreviewFrequency.Value.Value; }
            set { _PreviewFrequency.Value = value; }
        }

        //Fields
        private MainForm _MainForm;
        private LocalBackboneServer _LocalServer;

        //Constructors
        public OptionsForm(MainForm mainForm, LocalBackboneServer localServer)
        {
            InitializeComponent();
            _MainForm = mainForm;
            _LocalServer = localServer;
        }

        public void SetModelForDefaultViews(object modelDefaultViews)
        {
            // Setting DataContext makes this model the binding source for the control and any
            // children that don't set their own.
            defaultViewsControl.DataContext = modelDefaultViews;
        }
    }
}
