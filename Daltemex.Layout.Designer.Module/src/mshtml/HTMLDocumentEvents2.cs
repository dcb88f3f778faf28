/*
 * Declares the MSHTML document event dispatch interface, limited to the ready-state change
 * callback, which receives the event object as a COM interface.
 */
namespace mshtml
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ComImport, Guid("3050F613-98B5-11CF-BB82-00AA00BDCE0B"),
    TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface HTMLDocumentEvents2
    {
        [MethodImpl(MethodImplOptions.PreserveSig), DispId(-609)]
        void onreadystatechange([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
    }
}
