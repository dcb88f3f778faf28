namespace mshtml
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Embedded COM interop type: the event object the document's events pass; its members are not read.
    /// </summary>
    [ComImport, TypeIdentifier, Guid("3050F32D-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLEventObj
    {
    }
}
