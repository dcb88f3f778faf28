/*
 * MSHTML document interface, limited to reading the body element and the ready-state string, each
 * bound by a dispatch identifier.
 */
namespace mshtml
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("332C4425-26CB-11D0-B483-00C04FD90119")]
    public interface IHTMLDocument2 : IHTMLDocument
    {
        IHTMLElement body { [DispId(0x3ec)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        string readyState { [DispId(0x3fa)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }
}
