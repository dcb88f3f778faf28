/*
 * Code-behind for a dialog window: after loading its XAML, it waits for the Loaded event before
 * applying the shared modal, icon-free dialog style through WindowHelper.
 */
using System.Windows;
using System.Windows.Controls;
using Daltemex.Presentation;
using Daltemex.Presentation.Data;
using Daltemex.Common;

namespace  Daltemex.Presentation.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for DataFormatView.xaml
    /// </summary>
    public partial class DataFormatView : System.Windows.Window
    {
        public DataFormatView()
        {
            this.InitializeComponent();

            this.Loaded += DataFormatView_Loaded;
        }

        void DataFormatView_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }
    }
}
