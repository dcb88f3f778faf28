using System;
using System.Runtime.InteropServices;
using System.Windows;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace MoxieDragDropLib
{
    /// <summary>The Windows shell's drop-target helper (IDropTargetHelper), which draws the drag image over a drop target.</summary>
    [ComImport]
    [Guid("4657278B-411B-11D2-839A-00C04FD918D0")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IDropTargetHelper
    {
        /// <summary>
        /// The methods must keep the COM interface's order; calls go by slot, so reordering or
        /// inserting members calls the wrong method.
        /// </summary>
        void DragEnter([In] IntPtr hwndTarget, [In, MarshalAs(UnmanagedType.Interface)] IComDataObject dataObject, [In] ref Win32Point pt, [In] int effect);

        void DragLeave();

        void DragOver([In] ref Win32Point pt, [In] int effect);

        void Drop([In, MarshalAs(UnmanagedType.Interface)] IComDataObject dataObject, [In] ref Win32Point pt, [In] int effect);

        void Show([In] bool show);
    }

    /// <summary>
    /// The drag image shown over the program's drop targets, through the shell's helper object. Where the shell has none
    /// (not on Windows), the calls do nothing.
    /// </summary>
    public static class DropTargetHelper
    {
        /// <summary>
        /// Class id of the helper object that Instance creates.
        /// </summary>
        private static readonly Guid ClsidDragDropHelper = new Guid("4657278A-411B-11D2-839A-00C04FD918D0");
        private static IDropTargetHelper _Instance;
        private static bool _Created;

        private static IDropTargetHelper Instance
        {
            get
            {
                if (!_Created)
                {
                    // Set before the attempt, so a failed creation is not retried and null stays
                    // cached.
                    _Created = true;
                    try
                    {
                        // Off Windows NT no COM lookup is made.
                        var type = Environment.OSVersion.Platform == PlatformID.Win32NT ? Type.GetTypeFromCLSID(ClsidDragDropHelper) : null;
                        _Instance = type == null ? null : Activator.CreateInstance(type) as IDropTargetHelper;
                    }
                    catch (COMException)
                    {
                        _Instance = null;
                    }
                }
                return _Instance;
            }
        }

        public static void DragEnter(Window window, IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
            // Without the helper the drag goes on with no drag image.
            if (Instance != null)
            {
                Instance.DragEnter(window, data, cursorOffset, effect);
            }
        }

        public static void DragOver(Point cursorOffset, DragDropEffects effect)
        {
            if (Instance != null)
            {
                Instance.DragOver(cursorOffset, effect);
            }
        }

        public static void DragLeave()
        {
            if (Instance != null)
            {
                Instance.DragLeave();
            }
        }

        public static void Drop(IDataObject data, Point cursorOffset, DragDropEffects effect)
        {
            if (Instance != null)
            {
                Instance.Drop(data, cursorOffset, effect);
            }
        }
    }
}
