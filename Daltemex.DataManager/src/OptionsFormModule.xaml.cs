/*
 * Options panel that shows the module's rename setting in a checkbox and sets the data context of
 * the default-views control. The constructor builds the XAML controls before copying the module's
 * value in, because the AllowRenames property reads and writes the checkbox directly.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltemex.DataManager
{
    public partial class OptionsFormModule : UserControl
    {
        DataManagerModule _module;

        public bool AllowRenames
        {
            get {
                // A null (indeterminate) checkbox state reads as false.
                var val = false; 
                if (_AllowRenamesCheckbox.IsChecked != null)
                    val = (bool)_AllowRenamesCheckbox.IsChecked;
                return val;
            }
            set 
            {
                _AllowRenamesCheckbox.IsChecked = value;
            }
        }

        public OptionsFormModule(DataManagerModule module)
        {
            _module = module;
            InitializeComponent();
            InitializeOptionsFormValues();

        }

        public void InitializeOptionsFormValues()
        {
            AllowRenames = _module.AllowRenames;
        }

        public void SetModelForDefaultViews(object modelDefaultViews)
        {
            this.defaultViewsControl.DataContext = modelDefaultViews;
        }
    }
}
