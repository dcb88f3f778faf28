/*
 * Holds the settings a logging client uses to reach its log server and converts them to and from a
 * flat XML element; the settings are ports, proxy details, a disk threshold and two send
 * intervals. Most setters store the value and then call OnPropertyChanged, which raises
 * PropertyChanged through the explicitly stored delegate; Protocol and the auto-properties raise
 * nothing. OnTrySerializeToXElement writes one child element per setting under a
 * ClientLogServerConfiguration root that carries a Version attribute of 2.0.0.0.
 * OnTryDeserializeFromXElement parses the string and checks the root name and that attribute. It
 * then has DeserializeVersion1 pass each child element to ProcessElement, which overwrites the
 * defaults on a fresh instance. Both methods report failure through a false return and an error
 * array rather than by throwing.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Xml.Linq;

namespace Daltemex.Moxie.ContentLogging.Configuration
{
    /// <summary>
    /// Simple implementation of IClientLogServerConfiguration.
    /// Also supports serialization/deserialization of a configuration instance.
    /// </summary>
    public class ClientLogServerConfiguration : IClientLogServerConfiguration, INotifyPropertyChanged
    {
        /// <summary>
        /// Both send intervals default to 30 seconds; serialization writes them in the invariant
        /// "c" format, so this default appears as 00:00:30.
        /// </summary>
        private TimeSpan _containerPackageFrequency = new TimeSpan(0, 0, 30);
        private string _defaultLogServerPath = string.Empty;

        /// <summary>
        /// HttpPort and HttpsPort start at 80 and 443, the proxy port starts at 0, and the proxy
        /// strings start empty, so a configuration read from XML keeps these values for any setting
        /// it omits.
        /// </summary>
        private int _httpPort = 80;
        private int _httpProxyPort = 0;
        private string _httpProxyCredentialType = string.Empty;
        private string _httpProxyHostName = string.Empty;
        private string _httpProxyPassword = string.Empty;
        private string _httpProxyUsername = string.Empty;
        private int _httpsPort = 443;
        private string _loggingServer = "localhost";
        private int _minDiskSpace = 10;
        private string _protocol = "Http";
        /// <summary>
        /// Holds the subscribers added through the explicit PropertyChanged accessors;
        /// OnPropertyChanged reads it directly and raises nothing while it is null.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;

        private TimeSpan _statusRequestFrequency = new TimeSpan(0, 0, 30);
        private bool _useHttpProxy = false;
        /// <summary>
        /// Backs Version, default 2; it is serialized as a Version child element, which is separate
        /// from the root's Version attribute that OnTryDeserializeFromXElement checks.
        /// </summary>
        private int _Version = 2;

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Subscriptions are combined into the single delegate field, so a handler added twice
            // is called twice for each change.
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Client certificate literal string
        /// </summary>
        public string ClientCertificate { get; set; }

        /// <summary>
        /// Content Package Frequency: How often the client sends its container element
        /// to the Log Server and/or Proxy device.
        /// </summary>
        public TimeSpan ContainerPackageFrequency
        {
            get { return _containerPackageFrequency; }
            set
            {
                _containerPackageFrequency = value;
                OnPropertyChanged("ContainerPackageFrequency");
            }
        }

        /// <summary>
        /// Default Content Logging Setting
        /// </summary>
        public bool DefaultContentLoggingSetting { get; set; }

        /// <summary>
        /// Send content logs over the pipe rather than through the data server.
        /// </summary>
        public bool LogToPipe { get; set; }

        /// <summary>
        /// This is the file path where logs are saved.
        /// </summary>
        public string DefaultLogServerPath
        {
            get { return _defaultLogServerPath; }
            set
            {
                _defaultLogServerPath = value;
                OnPropertyChanged("DefaultLogServerPath");
            }
        }

        /// <summary>
        /// Http Port
        /// </summary>
        public int HttpPort
        {
            get { return _httpPort; }
            set
            {
                _httpPort = value;
                OnPropertyChanged("HttpPort");
            }
        }

        /// <summary>
        /// Http Credential Type: The credential type used to authenticate
        /// with the proxy server.
        /// </summary>
        public string HttpProxyCredentialType
        {
            get { return _httpProxyCredentialType; }
            set
            {
                _httpProxyCredentialType = value;
                OnPropertyChanged("HttpProxyCredentialType");
            }
        }

        /// <summary>
        /// Host address of the http proxy if specified.
        /// </summary>
        public string HttpProxyHostName
        {
            get { return _httpProxyHostName; }
            set
            {
                _httpProxyHostName = value;
                OnPropertyChanged("HttpProxyHostName");
            }
        }

        /// <summary>
        /// Password for the http proxy if specified.
        /// </summary>
        public string HttpProxyPassword
        {
            get { return _httpProxyPassword; }
            set
            {
                _httpProxyPassword = value;
                OnPropertyChanged("HttpProxyPassword");
            }
        }

        /// <summary>
        /// Port number for the http proxy if specified.
        /// </summary>
        public int HttpProxyPort
        {
            get { return _httpProxyPort; }
            set
            {
                _httpProxyPort = value;
                OnPropertyChanged("HttpProxyPort");
            }
        }

        /// <summary>
        /// User-name for the http proxy if specified.
        /// </summary>
        public string HttpProxyUserName
        {
            get { return _httpProxyUsername; }
            set
            {
                _httpProxyUsername = value;
                // The notification name here is HttpProxyUsername, with a lower-case n, while the
                // property is HttpProxyUserName; listeners that match by exact name see this
                // spelling.
                OnPropertyChanged("HttpProxyUsername");
            }
        }

        /// <summary>
        /// Https Port
        /// </summary>
        public int HttpsPort
        {
            get { return _httpsPort; }
            set
            {
                _httpsPort = value;
                OnPropertyChanged("HttpsPort");
            }
        }

        /// <summary>
        /// Log Server Address or Proxy Device Address
        /// </summary>
        public string LogServer
        {
            get { return _loggingServer; }
            set
            {
                _loggingServer = value;
                // Listeners see this change under the name LoggingServer rather than LogServer.
                OnPropertyChanged("LoggingServer");
            }
        }

        /// <summary>
        /// Minimum Free Disk Percent: How much free space the client must preserve in the cache
        /// </summary>
        public int MinimumFreeDiskPercent
        {
            get { return _minDiskSpace; }
            set
            {
                _minDiskSpace = value;
                // The notification name is MinDiskSpace, which matches the XML element name rather
                // than the property name.
                OnPropertyChanged("MinDiskSpace");
            }
        }

        /// <summary>
        /// Protocol Schema Name for building urls.
        /// </summary>
        public string Protocol
        {
            get { return _protocol; }
            // Unlike the other explicit setters, this one stores the value without raising
            // PropertyChanged, so subscribers are not told of protocol changes.
            set { _protocol = value; }
        }

        /// <summary>
        /// Status Request Frequency: How often the client sends the status element to
        /// the Log Server and/or Proxy device.
        /// </summary>
        public TimeSpan StatusRequestFrequency
        {
            get { return _statusRequestFrequency; }
            set
            {
                _statusRequestFrequency = value;
                OnPropertyChanged("StatusRequestFrequency");
            }
        }

        /// <summary>
        /// If true, client computer will use a proxy server to access the Internet.
        /// </summary>
        public bool UseHttpProxy
        {
            get { return _useHttpProxy; }
            set
            {
                _useHttpProxy = value;
                OnPropertyChanged("UseHttpProxy");
            }
        }

        /// <summary>
        /// Log Server Configuration Format Version.
        /// </summary>
        public int Version
        {
            get { return _Version; }
            set
            {
                _Version = value;
                OnPropertyChanged("Version");
            }
        }

        /// <summary>
        /// This static method attempts to deserialize the incoming string to a
        /// ClientLogServerConfiguration instance.
        /// </summary>
        public static bool OnTryDeserializeFromXElement(string configXml, out IClientLogServerConfiguration result, out string[] errors)
        {
            XElement element;

            // A null or empty string skips straight to the generic failure at the end of the
            // method.
            if (!string.IsNullOrEmpty(configXml))
            {
                element = null;

                try
                {
                    // Any parse error is caught and returned as two messages: the fixed message
                    // followed by the exception's own text.
                    element = XElement.Parse(configXml);
                }
                catch (Exception ex)
                {
                    result = null;
                    errors = new string[2] { "Could not deserialize xml to an ClientLogServerConfiguration object.", ex.Message };
                    return false;
                }


                // The XName is compared with the string through its implicit conversion, so the
                // local name must match exactly in case and the root must have no namespace.
                if (element.Name != "ClientLogServerConfiguration")
                {
                    result = null;
                    errors = new string[1] { "XML does not represent an ClientLogServerConfiguration object." };
                    return false;
                }

                // A missing or malformed Version attribute is reported as a failure.
                XAttribute versionAttribute = element.Attribute("Version");
                System.Version version;
                if (versionAttribute == null || !System.Version.TryParse(versionAttribute.Value, out version))
                {
                    result = null;
                    errors = new string[1] { "Could not deserialize xml to an ClientLogServerConfiguration object." };
                    return false;
                }
                IClientLogServerConfiguration deserializedValue = null;

                // Only major version 2 is read, and it is handed to DeserializeVersion1; any other
                // major, such as 1 or 3, leaves deserializedValue null and falls into the failure
                // below.
                if (version.Major == 2)
                {
                    deserializedValue = DeserializeVersion1(element);
                }

                // DeserializeVersion1 returns an instance whenever it returns at all, so this
                // branch is reached when the major version was not 2.
                if (deserializedValue == null)
                {
                    result = null;
                    errors = new string[1] { "Could not deserialize xml to an ClientLogServerConfiguration object." };
                    return false;
                }

                result = deserializedValue;
                errors = null;
                return true;
            }

            result = null;
            errors = new string[1] { "Could not deserialize xml to an ClientLogServerConfiguration object." };
            return false;
        }

        /// <summary>
        /// This static method will try to serialize the incoming object instance to a
        /// System.Xml.Linq.XElement.
        /// </summary>
        public static bool OnTrySerializeToXElement(object value, out System.Xml.Linq.XElement result, out string[] errors)
        {
            // The cast runs before the null check; a null value gives a null config and is then
            // caught by the next test, so null reports the null-object message rather than a type
            // error.
            IClientLogServerConfiguration config = value as IClientLogServerConfiguration;

            if (value == null)
            {
                result = null;
                errors = new string[1] { "Could not serialize null object." };
                return false;
            }

            if (config != null)
            {
                // Children are written in this fixed order, but ProcessElement matches by name, so
                // reading does not depend on it. Booleans use ToString, giving True or False,
                // which bool.TryParse accepts on read. Numbers use the invariant culture and the
                // intervals use the constant "c" format. A null string property, such as an unset
                // ClientCertificate, produces an empty element that reads back as an empty string.
                XElement element = new XElement("ClientLogServerConfiguration",
                    new XAttribute("Version", new System.Version(2, 0, 0, 0)),
                    new XElement("MinDiskSpace", config.MinimumFreeDiskPercent.ToString(CultureInfo.InvariantCulture)),
                    new XElement("LogServer", config.LogServer),
                    new XElement("DefaultLogServerPath", config.DefaultLogServerPath),
                    new XElement("HttpPort", config.HttpPort.ToString(CultureInfo.InvariantCulture)),
                    new XElement("HttpsPort", config.HttpsPort.ToString(CultureInfo.InvariantCulture)),
                    new XElement("Protocol", config.Protocol),
                    new XElement("ClientCertificate", config.ClientCertificate),
                    new XElement("Version", config.Version),
                    new XElement("UseHttpProxy", config.UseHttpProxy.ToString()),
                    new XElement("HttpProxyHostName", config.HttpProxyHostName),
                    new XElement("HttpProxyPort", config.HttpProxyPort.ToString(CultureInfo.InvariantCulture)),
                    new XElement("HttpProxyUserName", config.HttpProxyUserName),
                    new XElement("HttpProxyPassword", config.HttpProxyPassword),
                    new XElement("HttpProxyCredentialType", config.HttpProxyCredentialType),
                    new XElement("StatusRequestFrequency", config.StatusRequestFrequency.ToString("c", CultureInfo.InvariantCulture)),
                    new XElement("ContainerPackageFrequency", config.ContainerPackageFrequency.ToString("c", CultureInfo.InvariantCulture)),
                    new XElement("DefaultContentLoggingSetting", config.DefaultContentLoggingSetting.ToString()));

                result = element;
                errors = null;
                return true;
            }

            result = null;

            // Reached only for a non-null value that does not implement
            // IClientLogServerConfiguration; the message names the runtime type, for example
            // 'String'.
            string error = string.Format(CultureInfo.InvariantCulture, "Could not serialize object of type '{0}'.", value.GetType().Name);
            errors = new string[1] { error };
            return false;
        }

        //Raise the PropertyChanged event.
        protected void OnPropertyChanged(string propertyName)
        {
            // Raises only when at least one handler is subscribed; every handler receives this
            // instance as sender, and the name passed in need not equal the property's own name.
            if (_propertyChanged != null)
            {
                _propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Starts from a new instance, so any setting absent from the XML keeps its field default,
        /// for example HttpPort 80 or a 30-second status interval.
        /// </summary>
        private static IClientLogServerConfiguration DeserializeVersion1(XElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            IClientLogServerConfiguration config = new ClientLogServerConfiguration();

            if (config == null)
            {
                throw new InvalidOperationException("config is null");
            }

            // Elements are applied in document order, so when a name appears twice the later
            // element's value wins.
            foreach (XElement xElement in element.Elements())
            {
                ProcessElement(xElement, config);
            }

            return config;
        }

        private static void ProcessElement(XElement element, IClientLogServerConfiguration config)
        {
            // XName.ToString puts a namespace in braces before the local name, so a namespaced
            // child never matches the plain names compared below.
            string name = element.Name.ToString();

            // Names match ordinally ignoring case, so httpport matches. Each branch returns after
            // handling its element, and a value that fails to parse leaves the current setting
            // untouched.
            if (string.Compare(name, "HttpPort", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Int32 result;
                // A value such as 8080 sets the port, while "abc" or a number beyond the Int32
                // range is skipped.
                if (Int32.TryParse(element.Value, out result))
                {
                    config.HttpPort = result;
                }
                return;
            }
            

            if (string.Compare(name, "HttpsPort", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Int32 result;
                if (Int32.TryParse(element.Value, out result))
                {
                    config.HttpsPort = result;
                }
                return;
            }


            // String settings are taken verbatim from the element's text, including an empty
            // string when the element is empty.
            if (string.Compare(name, "LogServer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                config.LogServer = element.Value;
                return;
            }


            if (string.Compare(name, "DefaultLogServerPath", StringComparison.OrdinalIgnoreCase) == 0)
            {
                config.DefaultLogServerPath = element.Value;
                return;
            }
            

            // The XML name MinDiskSpace maps to MinimumFreeDiskPercent; no range check is applied,
            // so a value like 150 or -5 is stored as given.
            if (string.Compare(name, "MinDiskSpace", StringComparison.OrdinalIgnoreCase) == 0)
            {
                Int32 result;
                if (Int32.TryParse(element.Value, out result))
                {
                    config.MinimumFreeDiskPercent = result;
                }
                return;
            }
            

            if (string.Compare(name, "Protocol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                config.Protocol = element.Value;
                return;
            }


            if (string.Compare(name, "ClientCertificate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                config.ClientCertificate = element.Value;
                return;
            }


            // bool.TryParse accepts True or False in any case, which is the form the serializer
            // writes; values like 1 or yes are ignored.
            if (string.Compare(name, "UseHttpProxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bool result = false;
                if (bool.TryParse(element.Value, out result))
                {
                    config.UseHttpProxy = result;
                }
                return;
            }
            

            if (string.Compare(name, "StatusRequestFrequency", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The out argument replaces this 30-second start value in every case, but it
                // reaches the config only when parsing succeeds, so a value such as "soon" keeps
                // the previous interval.
                TimeSpan frequency = new TimeSpan(0, 0, 30);
                if (TimeSpan.TryParse(element.Value, out frequency))
                {
                    // The parsed value is kept whole, including days, hours and fractions.
                    config.StatusRequestFrequency = frequency;
                }
                return;
            }

            if (string.Compare(name, "ContainerPackageFrequency", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // As above, a value that fails to parse, including an empty element, leaves the
                // configured interval unchanged.
                TimeSpan frequency = new TimeSpan(0, 0, 30);
                if (TimeSpan.TryParse(element.Value, out frequency))
                {
                    // The parsed value is kept whole, including days, hours and fractions.
                    config.ContainerPackageFrequency = frequency;
                }
                return;
            }


            // This is the last recognised name. An element that matches none of these branches,
            // including the HttpProxy and Version children the serializer writes, falls through
            // with no effect.
            if (string.Compare(name, "DefaultContentLoggingSetting", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bool result = false;
                if (bool.TryParse(element.Value, out result))
                {
                    config.DefaultContentLoggingSetting = result;
                }
                return;
            }
        }
    }
}
