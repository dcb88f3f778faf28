/*
 * Application class whose constructor adds no startup work of its own.
 */
using System.Windows;

namespace DataServerConfigurationApp
{
    /// <summary>
    /// App
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
        }
    }
}
