using System;
using Daltemex.Moxie.ContentLogging.Configuration;

namespace Daltemex.Data
{
    /// <summary>The System Manager's side of the default configuration: it reads it as the log server does and writes it back.</summary>
    public partial class ClientLoggingConfigurationMonitor
    {
        /// <summary>010's name of ConfigurationChanged.</summary>
        public event EventHandler ClientLogAgentConfigurationChanged
        {
            add { ConfigurationChanged += value; }
            remove { ConfigurationChanged -= value; }
        }

        /// <summary>Whether a configuration was read (CurrentClientLoggingAgentConfiguration is one).</summary>
        public bool IsConfigurationAvalible
        {
            get { return CurrentClientLoggingAgentConfiguration != null; }
        }

        /// <summary>
        /// Writes the configuration as the default one (the item of DefaultLogConfigurationPath, made when there is
        /// none); the log server and the other clients read it from there.
        /// </summary>
        /// <exception cref="ArgumentException">The configuration cannot be written as XML.</exception>
        public void UpdateConfig(IClientLogServerConfiguration configuration)
        {
            string xml;
            string[] errors = null;
            if (configuration == null || !ConfigurationUtility.GetStringFromClientConfig(configuration, out xml, out errors))
            {
                throw new ArgumentException("The configuration cannot be written: " + string.Join(" ", errors ?? new string[0]), "configuration");
            }
            if (_Item != null)
            {
                _Item.Value = xml;
                return;
            }
            var pointer = new BackboneDataPointer(DefaultLogConfigurationPath);
            var folder = _Connection.EnsureFullPath(pointer.Path);
            _Connection.AppendPublishItem(folder, new BackboneDataItem(pointer.Name, xml, BackboneDataType.StringDataType));
        }
    }
}
