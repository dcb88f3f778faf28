/*
 * Declares the routed commands of the Studio shell as static RoutedCommand fields, one per action,
 * grouped by menu or pane. Each instance is created once when the class is first used and serves
 * only as an identity that command bindings and command sources match against.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Input;
using MiscResources = Daltemex.Studio.Properties.Resources;

namespace Daltemex.Studio
{
    public class StudioCommands
    {
        #region MRU Support Commands

        /// <summary>
        /// Static fields are shared process-wide, so every binding to a command refers to this one
        /// instance.
        /// </summary>
        private static RoutedCommand MostRecentlyUsed = new RoutedCommand();

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static RoutedCommand CloseDocument = new RoutedCommand();
        #endregion MRU Support Commands

        #region Color Scheme Buttons

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")] private static RoutedCommand ChangeColorScheme = new RoutedCommand();

        #endregion Color Scheme Buttons

        #region Tools Menu Commands

        /// <summary>
        /// Internal commands like this one can be bound or raised from anywhere in the assembly,
        /// while the private ones can be referenced only inside this class.
        /// </summary>
        internal static RoutedCommand Options = new RoutedCommand();

        #endregion Tools Menu Commands

        #region Help Menu Commands

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static RoutedCommand Source = new RoutedCommand();

        #endregion Help Menu Commands

        #region Contextual Tab Commands

        internal static RoutedCommand Profile = new RoutedCommand();
        #endregion Contextual Tab Commands

        #region OutputPane Tab Commands

        internal static RoutedCommand Activate = new RoutedCommand();
        internal static RoutedCommand Deactivate = new RoutedCommand();
        private static RoutedCommand ActivateModule = new RoutedCommand();
        private static RoutedCommand Select = new RoutedCommand();

        #endregion OutputPane Tab Commands

        #region Data Connection Commands

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        private static RoutedCommand DataConnection = new RoutedCommand();

        #endregion Data Connection Commands
    }
}
