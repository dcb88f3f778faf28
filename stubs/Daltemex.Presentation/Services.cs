// Stand-in for the layout engine's services a designer hands its zones (Daltemex.Presentation): the formatter data values
// are shown through, the scripting service script zones run against, and the Internet Explorer host window web zones
// share (Daltemex.Presentation.Zones.Resources). Internet Explorer is an outside program: the host window is a plain WPF
// window that stays hidden.
using System;
using System.Globalization;
using Daltemex.Data;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation
{
    /// <summary>Formats data values for display.</summary>
    public interface IDataFormatterService
    {
        /// <summary>The value as text: through the format descriptor when it reads the value, else in the current culture.</summary>
        string Format(object value, FormatDescriptor descriptor);
    }

    public class DataFormaterService : IDataFormatterService
    {
        public string Format(object value, FormatDescriptor descriptor)
        {
            if (value == null)
                return string.Empty;
            var text = Convert.ToString(value, CultureInfo.InvariantCulture);
            string formatted;
            if (descriptor != null && descriptor.TryFormat(text, out formatted))
                return formatted;
            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
    }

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
