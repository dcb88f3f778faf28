/*
 * Application class with no members of its own; everything comes from WPF's Application base.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace DataServerConfigurationTool
{
    public class App : Application
    {
    }
}
