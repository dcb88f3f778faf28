/*
 * MSHTML element interface exposing only the parent element, which lets callers walk up the
 * element tree.
 */
namespace mshtml
{
    using System;
    using System.Runtime.InteropServices;

    [ComImport, TypeIdentifier, Guid("3050F1FF-98B5-11CF-BB82-00AA00BDCE0B")]
    public interface IHTMLElement
    {
        IHTMLElement parentElement { [DispId(-2147418104)] [return: MarshalAs(UnmanagedType.Interface)] get; }
    }
}
