namespace mshtml
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Embedded COM interop type: the base document interface IHTMLDocument2 derives from; nothing of it is called.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("626FC520-A41E-11CF-A731-00A0C9082637"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTMLDocument
    {
    }
}
