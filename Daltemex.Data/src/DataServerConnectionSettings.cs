using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Xml.Linq;

namespace Daltemex.Data
{
    /// <summary>
    /// The data server this machine's programs connect to, as the connection wizard saved it: a small
    /// XML file (the file the appSettings DataServerConnectionFile or the environment variable
    /// DALTEMEX_DATASERVER_CONNECTION_FILE names, else DataServerConnection.xml under the common
    /// application data's Daltemex\Moxie). The DataServerName / DataServerPort settings, where set,
    /// come first.
    /// </summary>
    public static class DataServerConnectionSettings
    {
        public static string FilePath
        {
            get
            {
                var path = Environment.GetEnvironmentVariable("DALTEMEX_DATASERVER_CONNECTION_FILE");
                if (string.IsNullOrEmpty(path))
                {
                    path = ConfigurationManager.AppSettings["DataServerConnectionFile"];
                }
                return string.IsNullOrEmpty(path)
                    ? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex", "Moxie", "DataServerConnection.xml")
                    : path;
            }
        }

        /// <summary>Whether a data server has been saved.</summary>
        public static bool IsSaved
        {
            get { return SavedMachine != null; }
        }

        /// <summary>The saved data server's machine; null when none is saved.</summary>
        public static string SavedMachine
        {
            get
            {
                var element = Load();
                var machine = element == null ? null : (string)element.Attribute("Machine");
                return string.IsNullOrEmpty(machine) ? null : machine;
            }
        }

        /// <summary>The saved data server's port; null when none is saved.</summary>
        public static int? SavedPort
        {
            get
            {
                var element = Load();
                int port;
                var text = element == null ? null : (string)element.Attribute("Port");
                return text != null && int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out port) ? port : (int?)null;
            }
        }

        public static void Save(string machine, int port)
        {
            var path = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            new XElement("DataServerConnection",
                new XAttribute("Machine", machine),
                new XAttribute("Port", port.ToString(CultureInfo.InvariantCulture))).Save(path);
        }

        private static XElement Load()
        {
            var path = FilePath;
            if (!File.Exists(path))
            {
                return null;
            }
            try
            {
                return XElement.Load(path);
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }
    }
}
