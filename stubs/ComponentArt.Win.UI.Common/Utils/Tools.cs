// Stand-in for the ComponentArt helper class (ComponentArt.Win.UI.Utils.Tools). Written from part 003's
// callers.
using System;
using System.Diagnostics;
using System.Windows;

namespace ComponentArt.Win.UI.Utils
{
    public static class Tools
    {
        /// <summary>The application's main window, the root of the visual tree.</summary>
        public static System.Windows.Media.Visual GetRootVisual()
        {
            return Application.Current != null ? Application.Current.MainWindow : null;
        }

        public static CommonPopup CreatePopup()
        {
            return new CommonPopup();
        }

        /// <summary>The action as a delegate for Dispatcher.BeginInvoke.</summary>
        public static Delegate Action(Action action)
        {
            return action;
        }

        [Conditional("DEBUG")]
        public static void DebugPrint(string format, params object[] args)
        {
            Debug.WriteLine(string.Format(format, args));
        }
    }
}
