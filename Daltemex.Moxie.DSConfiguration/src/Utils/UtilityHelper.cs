/*
 * Helper routines for the WPF main window and the help viewer. Two methods switch the main
 * window's cursor, and one moves a window back onto the primary screen's working area. The other
 * two share the static EnterpriseShared.HelpFileProcess handle: ProcessPageHelpRequest replaces
 * any running help process with a new one, and CloseHelpFile kills it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Forms;
using Daltemex.BackboneShared;
using EnterpriseShared = Daltemex.BackboneShared.EnterpriseShared;
using Daltemex.Moxie.DSConfiguration.Properties;
using Daltemex.Moxie.DSConfiguration.Resources;
using Daltemex.EnterpriseSetupLibrary;
using Daltemex.Backbone;
using System;
using System.Resources;
using Daltemex.Backbone.Common;
using System.Security.Permissions;

namespace Daltemex.Moxie.DSConfiguration.Utils
{
    /// <summary>
    /// This static class that can contains common utiliies methods
    /// </summary>
    internal static class UtilityHelper
    {
        /// <summary>
        /// Tell the main window to show the Bussy cursor
        /// </summary>
        internal static void SetBussyCursor()
        {
            // Assumes Application.Current and its MainWindow are set; otherwise the cursor
            // assignment throws.
            var window = System.Windows.Application.Current.MainWindow;
            window.Cursor = System.Windows.Input.Cursors.Wait;
        }

        /// <summary>
        /// Tell the main window to show Normal cursor
        /// </summary>
        internal static void SetNormalCursor()
        {
            var window = System.Windows.Application.Current.MainWindow;
            // Clearing the cursor removes the override, so the window goes back to its default
            // cursor.
            window.Cursor = null;
        }

        /// <summary>
        /// This method positions the given window controlls of monitor
        /// </summary>
        /// <param name="window">The window to be checked</param>
        internal static void PositionWindowsOnCenterScreen(System.Windows.Window window)
        {
            try
            {
                // Positions are compared against the primary screen's working area, which excludes
                // the taskbar, even when the window is on another monitor.
                var screenResolution = Screen.PrimaryScreen.WorkingArea;
                var isValidWindowTop = window.Top >= screenResolution.Top && window.Top <= screenResolution.Bottom;
                var isValidWindowLeft = window.Left >= screenResolution.Left && window.Left <= screenResolution.Right;
                var isValidWindowSize = window.Width <= screenResolution.Width && window.Height <= screenResolution.Height;


                // Top changes only when it lies outside the area and the window fits; for a
                // 1920x1040 area and a 800x600 window the new Top is (1040-600)/2 = 220.
                if (!isValidWindowTop && isValidWindowSize)
                {
                    window.Top = (screenResolution.Height - window.Height) / 2;
                }
                // Left is re-centred whenever the window fits, even if it was already inside the
                // area: (1920-800)/2 = 560 in the same example.
                if (isValidWindowSize)
                {
                    window.Left = (screenResolution.Width - window.Width) / 2;
                }

            }
            catch (Exception ex)
            {
                Trace.TraceError("Window position {0}", ex);
            }
        }

        /// <summary>
        /// This method tries to kill the currently desplayed help file
        /// </summary>
        internal static void CloseHelpFile()
        {
            try
            {
                if (EnterpriseShared.HelpFileProcess != null)
                {
                    // Kill throws when the process has already exited; the exception is only
                    // traced, and the handle stays set.
                    EnterpriseShared.HelpFileProcess.Kill();
                }
            }
            catch (Exception ex)
            {
                Trace.TraceError("CloseHelpFile {0}", ex);
            }

        }

        /// <summary>
        /// This method tries to display the relevant help file.
        /// </summary>
        internal static void ProcessPageHelpRequest()
        {
            var fullFilePath = EnterpriseShared.GetHelpFile();
            if (!string.IsNullOrEmpty(fullFilePath))
            {
                // Only one help process is tracked: an existing one is killed before a new one is
                // started, so the viewer reopens on the current file.
                if (EnterpriseShared.HelpFileProcess == null)
                {
                    EnterpriseShared.HelpFileProcess = Process.Start(fullFilePath);
                }
                else
                {
                    try
                    {
                        EnterpriseShared.HelpFileProcess.Kill();
                    }
                    catch (Exception ex)
                    {
                        Trace.TraceError("ProcessPageHelpRequest {0}", ex);
                    }

                    EnterpriseShared.HelpFileProcess = Process.Start(fullFilePath);
                }
            }
            else
            {
                // An empty or missing help file path shows a message box instead of starting a
                // process.
                System.Windows.MessageBox.Show(System.Windows.Application.Current.MainWindow, Properties.Resources.MessageBoxTextCouldNotFindHelpFile,
                                Properties.Resources.MessageBoxTextHelpFile);
            }
        }
    }
}
