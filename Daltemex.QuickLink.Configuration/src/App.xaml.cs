using System.Windows;

namespace Daltemex.QuickLink.Configuration
{
    /// <summary>
    /// The wizard program: its window is Views/MainWindow, its view models come from the locator.
    /// </summary>
    public partial class App : Application
    {
    }
}
