// Stand-in for the layout engine's data services (Daltemex.Presentation.Data): the formatter of bound values a player's
// or designer's zones are given, and the reference a path written as text names.
using System;
using Daltemex.Data;

namespace Daltemex.Presentation.Data
{
    public interface IDataFormatterService
    {
        /// <summary>The value as the descriptor formats it (as it is, when the descriptor cannot format it).</summary>
        string Format(string value, FormatDescriptor descriptor);
    }

    public class DataFormaterService : IDataFormatterService
    {
        public string Format(string value, FormatDescriptor descriptor)
        {
            string formatted;
            return Formatter.TryFormat(value, descriptor, out formatted) ? formatted : value;
        }
    }

    public static class DataSourceProviderText
    {
        /// <summary>
        /// The reference a path written as text names (as a reference shows itself): a data-server locator ("||...") on
        /// the data server, an internet address on the internet, any other path on this machine; bound to the
        /// provider's source of that kind. Null for no text.
        /// </summary>
        public static IDataReference ResolveReference(this IDataSourceProvider provider, string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            string source;
            if (path.StartsWith(BackboneDataPointer.RootPath, StringComparison.Ordinal))
                source = ValueReference.BackboneSourceName;
            else if (Uri.IsWellFormedUriString(path, UriKind.Absolute) && !new Uri(path).IsFile)
                source = ValueReference.InternetSourceName;
            else
                source = ValueReference.LocalSourceName;
            return provider.ResolveReference(new ValueReference(source, path));
        }
    }
}
