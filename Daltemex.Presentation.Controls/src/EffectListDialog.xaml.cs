/*
 * Window whose DataContext is an EffectListModel; setting Model also links the model back to this
 * window as its View.
 */
namespace Daltemex.Presentation.Controls
{
    using Daltemex.Controls;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for EffectListDialog.xaml
    /// </summary>
    public partial class EffectListDialog : Window
    {
        /// <summary>
        /// The Model for this visual.
        /// </summary>
        public EffectListModel Model
        {
            get { return DataContext as EffectListModel; }
            set
            {
                DataContext = value;
                // Items defaults to an empty array, so this branch runs unless Items was set to
                // null.
                if (Model.Items != null)
                {
                    // Editing multiple item list.
                    _ButtonOK.Visibility = Visibility.Hidden;
                    _ButtonCancel.Content = Localized.GetCommonString(Daltemex.Controls.Localized.MoxieCommon.CancelButton);
                }
                // Lets the model's OK and Close commands set this window's DialogResult.
                value.View = this;
            }
        }

        public EffectListDialog()
        {
            InitializeComponent();
        }
    }
}
