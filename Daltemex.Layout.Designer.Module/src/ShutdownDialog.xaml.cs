/*
 * Code-behind for a window that loads its XAML content and binds the standard Close command to
 * closing itself, so elements inside it issuing ApplicationCommands.Close shut the dialog.
 */
namespace Daltemex.Presentation.Design
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for ShutdownDialog.xaml
    /// </summary>
    public partial class ShutdownDialog : Window
    {
        public ShutdownDialog()
        {
            InitializeComponent();
            this.CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, ExecuteClose));
        }

        private void ExecuteClose(object sender, ExecutedRoutedEventArgs e)
        {
            this.Close();
        }
    }
}
