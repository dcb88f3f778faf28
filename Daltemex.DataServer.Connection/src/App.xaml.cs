using System.Windows;

namespace Daltemex.DataServer.Connection
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
    }
}
