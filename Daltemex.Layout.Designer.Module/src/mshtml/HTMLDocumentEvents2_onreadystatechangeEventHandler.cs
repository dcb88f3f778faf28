/*
 * Delegate type for the ready-state change event, receiving the MSHTML event object marshaled as a
 * COM interface.
 */
namespace mshtml
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_onreadystatechangeEventHandler")]
    public delegate void HTMLDocumentEvents2_onreadystatechangeEventHandler([In, MarshalAs(UnmanagedType.Interface)] IHTMLEventObj pEvtObj);
}
