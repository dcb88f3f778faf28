/*
 * Window that closes itself when its Close command is raised inside it.
 */
using System.Windows;
using System.Windows.Input;

namespace Daltemex.MapBuilder
{
    /// <summary>
    /// Interaction logic for ShutdownDialog.xaml
    /// </summary>
    public partial class ShutdownDialog : Window
    {
        public ShutdownDialog()
        {
            InitializeComponent();

            // Close has no built-in handler; without this binding it does nothing.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, ExecuteClose));
        }

        private void ExecuteClose(object sender, ExecutedRoutedEventArgs e)
        {
            Close();
        }
    }
}
