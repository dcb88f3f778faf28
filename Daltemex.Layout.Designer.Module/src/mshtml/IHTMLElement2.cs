/*
 * MSHTML element metrics: read-only client and scroll sizes as integers plus read-write scroll
 * offsets, where setting scrollTop or scrollLeft moves the content and the sizes let callers bound
 * those offsets.
 */
namespace mshtml
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, Guid("3050F434-98B5-11CF-BB82-00AA00BDCE0B"), TypeIdentifier]
    public interface IHTMLElement2
    {
        int clientHeight { [DispId(-2147416093)] get; }

        int clientWidth { [DispId(-2147416092)] get; }

        int scrollHeight { [DispId(-2147417055)] get; }

        int scrollWidth { [DispId(-2147417054)] get; }

        int scrollTop { [DispId(-2147417053)] get; [DispId(-2147417053)] [param: In] set; }

        int scrollLeft { [DispId(-2147417052)] get; [DispId(-2147417052)] [param: In] set; }
    }
}
