/*
 * Resolves the default log configuration path on the given connection, either at once or when the
 * pointer later resolves. It then subscribes to that item's value changes and parses each new
 * value into CurrentClientLoggingAgentConfiguration. Every read raises ConfigurationChanged,
 * whether or not the text parses. When the pointer is valid at construction, the first read
 * happens inside the constructor, before any handler can be attached, so callers should check the
 * property right after constructing.
 */
using System;
using Daltemex.Moxie.ContentLogging.Configuration;

namespace Daltemex.Data
{
    /// <summary>
    /// Follows the default configuration of the client logging agents that the log server publishes on the data server
    /// (the item "||System|Global Defaults|Default Log Configuration", the XML of 056's ClientLogServerConfiguration):
    /// CurrentClientLoggingAgentConfiguration is the last one read, null while there is none that reads.
    /// </summary>
    public partial class ClientLoggingConfigurationMonitor
    {
        public const string DefaultLogConfigurationPath = "||System|Global Defaults|Default Log Configuration";

        private readonly BackboneConnection _Connection;
        private BackboneDataItem _Item;

        public ClientLoggingConfigurationMonitor(BackboneConnection connection)
        {
            if (connection == null)
            {
                throw new ArgumentNullException("connection");
            }
            _Connection = connection;
            var pointer = connection.ResolvePointer(DefaultLogConfigurationPath, false, true);
            if (pointer.IsValid)
            {
                Follow(pointer);
            }
            else
            {
                pointer.PointerResolved += Pointer_PointerResolved;
            }
        }

        /// <summary>Raised after the configuration was read again.</summary>
        public event EventHandler ConfigurationChanged;

        public IClientLogServerConfiguration CurrentClientLoggingAgentConfiguration { get; private set; }

        private void Pointer_PointerResolved(object sender, PointerResolvedEventArgs e)
        {
            var pointer = (BackboneDataPointer)sender;
            // Unsubscribes first so this handler runs only once for the pointer; a failed
            // resolution leaves no item followed and the configuration null.
            pointer.PointerResolved -= Pointer_PointerResolved;
            if (e.Successful)
            {
                Follow(pointer);
            }
        }

        private void Follow(BackboneDataPointer pointer)
        {
            // When the pointer names something other than an item, nothing is followed and no
            // value change is ever heard.
            _Item = _Connection[pointer] as BackboneDataItem;
            if (_Item != null)
            {
                _Item.ValueChanged += Item_ValueChanged;
                Read();
            }
        }

        private void Item_ValueChanged(object sender, EventArgs e)
        {
            Read();
        }

        private void Read()
        {
            IClientLogServerConfiguration configuration = null;
            var text = _Item.Value as string;
            string[] errors;
            if (!string.IsNullOrEmpty(text) && ConfigurationUtility.GetClientConfigFromString(text, out configuration, out errors))
            {
                CurrentClientLoggingAgentConfiguration = configuration;
            }
            else
            {
                CurrentClientLoggingAgentConfiguration = null;
            }
            // Raised on failures too, so subscribers see the configuration drop to null when the
            // text is empty or cannot be parsed.
            ConfigurationChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
