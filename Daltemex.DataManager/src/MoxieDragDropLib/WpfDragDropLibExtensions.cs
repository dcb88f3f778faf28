/*
 * Adapts WPF drag-and-drop values to the shell's IDropTargetHelper calls. Points become Win32Point
 * structures, the WPF data object is passed as its COM IDataObject, and the drag effect is passed
 * as its integer value. The helper expects DragEnter before DragOver and Drop.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace MoxieDragDropLib
{
    public static class WpfDragDropLibExtensions
    {
        public static Win32Point ToWin32Point(this System.Windows.Point pt)
        {
            // Casting truncates toward zero, so the point (10.7, -3.9) becomes (10, -3).
            return new Win32Point { x = (Int32)pt.X, y = (Int32)pt.Y };
        }
    }

    public static class WpfDropTargetHelperExtensions
    {
        public static void DragEnter(this IDropTargetHelper dropHelper, Window window, System.Windows.IDataObject data, System.Windows.Point cursorOffset, System.Windows.DragDropEffects effect)
        {
            // A null window, or one whose native handle has not been created yet, passes a zero
            // handle.
            IntPtr handle = IntPtr.Zero;

            // The "window" object needs to be set for the drag image to be shown properly.
            // Most of the time, we WOULD have it available.
            if (window != null)
            {
                handle = (new WindowInteropHelper(window)).Handle;
            }

            Win32Point pt = WpfDragDropLibExtensions.ToWin32Point(cursorOffset);
            // If the data object does not implement the COM IDataObject interface, the as cast
            // passes null.
            dropHelper.DragEnter(handle, data as IComDataObject, ref pt, (int)effect);
        }

        public static void DragOver(this IDropTargetHelper dropHelper, System.Windows.Point cursorOffset, System.Windows.DragDropEffects effect)
        {
            Win32Point pt = WpfDragDropLibExtensions.ToWin32Point(cursorOffset);
            dropHelper.DragOver(ref pt, (int)effect);
        }

        public static void Drop(this IDropTargetHelper dropHelper, System.Windows.IDataObject data, System.Windows.Point cursorOffset, System.Windows.DragDropEffects effect)
        {
            Win32Point pt = WpfDragDropLibExtensions.ToWin32Point(cursorOffset);
            dropHelper.Drop(data as IComDataObject, ref pt, (int)effect);
        }
    }
}
