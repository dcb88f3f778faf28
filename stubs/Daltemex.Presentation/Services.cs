// Stand-in for the layout engine's data services (Daltemex.Presentation.Data): the formatter of bound values a player's
// or designer's zones are given, and the reference a path written as text names; the scripting service script zones run
// against, and the Internet Explorer host window web zones share (Daltemex.Presentation.Zones.Resources). Internet
// Explorer is an outside program: the host window is a plain WPF window that stays hidden.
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

namespace Daltemex.Presentation
{
    /// <summary>What script zones run their scripts against: the data server connection of the program.</summary>
    public interface IScriptingServiceProvider
    {
        BackboneConnection Connection { get; }

        /// <summary>The name of the program the scripts run in (as scripts see it).</summary>
        string HostName { get; }
    }

    public class ScriptingServiceProvider : IScriptingServiceProvider
    {
        public const string LayoutDesignerHostName = "Layout Designer";

        ScriptingServiceProvider(BackboneConnection connection, string hostName)
        {
            Connection = connection;
            HostName = hostName;
        }

        public BackboneConnection Connection { get; private set; }

        public string HostName { get; private set; }

        /// <summary>The scripting service of the Layout Designer over its data server connection.</summary>
        public static IScriptingServiceProvider GetLayoutDesignerModuleScriptingService(BackboneConnection connection)
        {
            return new ScriptingServiceProvider(connection, LayoutDesignerHostName);
        }
    }
}

namespace Daltemex.Presentation.Zones.Resources
{
    /// <summary>The window the Internet Explorer web zones of a program are hosted in (one per program, hidden).</summary>
    public static class IEHardwareAcceleratorPlaceHolder
    {
        static System.Windows.Window _HostWindow;

        public static System.Windows.Window HostWindow
        {
            get { return _HostWindow; }
        }

        /// <summary>Creates the host window once; later calls keep the one there is.</summary>
        public static void CreateHWAIeHostPlayerWindow()
        {
            if (_HostWindow != null)
                return;
            _HostWindow = new System.Windows.Window
            {
                Title = "IE Host",
                ShowInTaskbar = false,
                ShowActivated = false,
                WindowStyle = System.Windows.WindowStyle.None,
                Width = 0,
                Height = 0,
                Visibility = System.Windows.Visibility.Hidden
            };
        }
    }
}
