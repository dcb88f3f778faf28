/*
 * Event-source view of the MSHTML document events, which lets managed code attach a handler to the
 * ready-state change callback.
 */
namespace mshtml
{
    using System.Runtime.InteropServices;

    [TypeIdentifier("3050f1c5-98b5-11cf-bb82-00aa00bdce0b", "mshtml.HTMLDocumentEvents2_Event"), ComEventInterface(typeof(HTMLDocumentEvents2), typeof(HTMLDocumentEvents2))]
    public interface HTMLDocumentEvents2_Event
    {
        event HTMLDocumentEvents2_onreadystatechangeEventHandler onreadystatechange;
    }
}
