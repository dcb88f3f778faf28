/*
 * Declares structs laid out for interop in drag and drop. One is a drop description with two
 * fixed-length text fields. The other is a drag image record built from a size, an offset, a
 * bitmap handle and a colour key.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using DevComponents.WpfDock;
using Daltemex.DataManager;

namespace MoxieDragDropLib
{
    #region structures and enums

    /// <summary>
    /// The explicit size matches the fields: 4 bytes for type plus two 260-character Unicode
    /// buffers of 520 bytes each gives 4 + 520 + 520 = 1044.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Size = 1044, CharSet = CharSet.Unicode)]
    public struct DropDescription
    {
        public int type;
        /// <summary>
        /// ByValTStr stores the string inline as a fixed 260-character array, so longer text is cut
        /// to fit.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szMessage;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
        public string szInsert;
    }

    public struct ShDragImage
    {
        public Win32Size sizeDragImage;
        public Win32Point ptOffset;
        public IntPtr hbmpDragImage; // an HBITMAP on the native side
        public int crColorKey;
    }

    public struct Win32Size
    {
        public int cx;
        public int cy;
    }

    public struct Win32Point
    {
        public int x;
        public int y;
    }
    #endregion
}
