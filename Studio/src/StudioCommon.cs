using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Infralution.Localization.Wpf;
using DevComponents.WpfDock;
using WPFControls = DevComponents.WPF.Controls;
using Daltemex.Studio.Properties;
using Daltemex.Studio.Export;
using Daltemex.Studio.Import;
using Daltemex.Studio.InfoDetail;
using Daltemex.Studio.LogView;
using Daltemex.Studio.Options;
using Daltemex.Studio.ProjectView;
using Daltemex.Studio.ToolboxView;
using Daltemex.Dialog;
using Daltemex.Module;
using Daltemex.Common;

namespace Daltemex.Studio
{
    public static class StudioCommon
    {
        // - See https://msdn.microsoft.com/en-us/library/windows/desktop/dd145051(v=vs.85).aspx for a detailed explanation on DPI issues on managed .NET WPF apps (not windows forms specific!)
        // - DPI interferes with Windows Forms, WPF and Interop (GDI calls like e.g. GetWindowPlacement) so we need to use the available API of the different
        //   sub systems or multiply our resource system values manually to adjust for an increased DPI (over 100% aka 96).
        // - At our current state we stick with WPF to be as DPI compatible as possible and use the Win32 API GetWindowPlacement and fix the position
        //   according to the app DPI value, which is read once. To get a more reliable result we should restart the app when the DPI level changes...
        #region Constants
        public const double DefaultDPI = 96.0;
        #endregion
        #region Fields
        /// <summary>
        /// Zero means the DPI has not been read yet; it is read once and then cached for the
        /// lifetime of the process.
        /// </summary>
        private static double _DPI = 0.0;
        #endregion

        #region UnManaged Declarations to Get Windows Prefs
        [DllImport("user32.dll")]
        private static extern bool GetWindowPlacement(IntPtr hWnd, ref WindowPlacement wndP);

        [StructLayout(LayoutKind.Explicit)]
        private struct Rect
        {
            [FieldOffset(0)]
            public int left;
            [FieldOffset(4)]
            public int top;
            [FieldOffset(8)]
            public int right;
            [FieldOffset(12)]
            public int bottom;
        }

        private struct Point
        {
            public int x;
            public int y;
        }

        private struct WindowPlacement
        {
            public int length;
            public int flags;
            public int showCmd;
            public Point ptMinPosition;
            public Point ptMaxPosition;
            public Rect rcNormalPosition;
        }
        #endregion

        public static Rectangle FormGetWindowPlacement(IntPtr targetFormHandle)
        {
            WindowPlacement wp = new WindowPlacement();
            // The Win32 call requires length to be set to the structure size before the call.
            wp.length = Marshal.SizeOf(wp);

            GetWindowPlacement(targetFormHandle, ref wp);

            // Width and height are taken from the right/left and bottom/top differences before
            // scaling, so every value is scaled the same way.
            return new Rectangle(DPIAdjust(wp.rcNormalPosition.left), DPIAdjust(wp.rcNormalPosition.top), DPIAdjust(wp.rcNormalPosition.right - wp.rcNormalPosition.left), DPIAdjust(wp.rcNormalPosition.bottom - wp.rcNormalPosition.top));
        }

        #region DPIAdjust Helpers
        /// <summary>
        /// Converts device pixels into 96-DPI units, e.g. at 144 DPI the factor is 96/144, so 300
        /// px becomes 200.
        /// </summary>
        private static double DPIFactor = 1;

        public static int DPIAdjust(int value)
        {
            //Get systems DPI setting - if an application is running we prob. have a window and thus can adjust for DPI correctly
            if (_DPI == 0)
            {
                if (System.Windows.Application.Current != null)
                {
                    // We have an initialized app, so check what systems DPI value is currently set
                    _DPI = Convert.ToDouble(PresentationSource.FromVisual(System.Windows.Application.Current.MainWindow).CompositionTarget.TransformToDevice.M11 * DefaultDPI);                    
                }
                else
                {
                    // Otherwise use the default and never try to acquire this setting again
                    _DPI = DefaultDPI;                    
                }

                // Init the DPI factor just once
                DPIFactor = DefaultDPI / _DPI;
            }

            //DPI settings in Windows are attached like an especially base scaling factor, so
            //use it also (zero checking/catching could be added here)...
            return (int)(value * DPIFactor);
        }
        #endregion

        public static string GetModuleName()
        {
            // The first comma-separated field of the assembly's full name is the simple assembly
            // name.
            string[] splits = Assembly.GetExecutingAssembly().FullName.Split(',');
            return splits[0];
        }
    } // class StudioCommon

#region Converters for combo controls
    /// <summary>
    /// Looks up display names of enum values in the studio resources so combo boxes show localized
    /// text.
    /// </summary>
    public class LocalizedEnumConverter : ResourceEnumConverter
    {
        public LocalizedEnumConverter(Type type)
            : base(type, Resources.ResourceManager)
        {
        }
    }
#endregion
} // namespace Daltemex.Studio
