/*
 * Holds an on/off flag and a duration in minutes, and converts them to and from XML. Serialize
 * writes a root element holding one child element with three attributes (the flag, the minutes and
 * a fixed application name), and Deserialize reads back only the first two, from the first such
 * child. GetDefaultSerialized gives the XML for off and 15 minutes.
 */
using System;
using System.Globalization;
using System.Xml.Linq;

namespace Daltemex.Common
{
    public class ApplicationInactivityConfiguration
    {
        public const string ApplicationInactivityConfigElementName = "ApplicationInactivityConfiguration";
        public const string ApplicationConfigInstanceElementName = "C";
        public const string UseInactivityAttributeName = "UseAppInactivityConfig";
        public const string InactivityDurationInMinutesAttributeName = "InactivityDurationInMinutes";
        public const string ApplicationAttributeName = "Application";

        public const bool DefaultUseInactivity = false;
        public const uint DefaultInactivityDurationInMinutes = 15;

        public bool UseAppInactivityConfig { get; set; }
        public uint InactivityDurationInMinutes { get; set; }

        /// <summary>
        /// This always returns the same fixed text, so Serialize writes it but Deserialize never
        /// reads it back.
        /// </summary>
        public string Application { get { return "Studio"; } }

        public const string DataServerStorageConfigurationPath = "||System|Global Defaults|AppInactivityConfig";

        public static string GetDefaultSerialized()
        {
            return Serialize(new ApplicationInactivityConfiguration
            {
                UseAppInactivityConfig = DefaultUseInactivity,
                InactivityDurationInMinutes = DefaultInactivityDurationInMinutes
            });
        }

        public static ApplicationInactivityConfiguration Deserialize(string serializedString)
        {
            // Blank or null input throws here instead of returning null; only failures after this
            // point are turned into null.
            if (String.IsNullOrWhiteSpace(serializedString))
            {
                throw new ArgumentException("", "serializedString");
            }
            try
            {
                XElement root = XElement.Parse(serializedString);
                // Element reads only the first child with the short name, and the root element's
                // own name is not checked.
                XElement instance = root.Element(ApplicationConfigInstanceElementName);
                if (instance != null)
                {
                    // A missing attribute makes Attribute return null and Value throw, and a flag
                    // that is not true or false or a duration that is non-numeric or out of uint
                    // range also throws; the catch below turns all of these into null.
                    bool useConfig = Boolean.Parse(instance.Attribute(UseInactivityAttributeName).Value);
                    uint inactivityDuration = uint.Parse(instance.Attribute(InactivityDurationInMinutesAttributeName).Value);

                    var config = new ApplicationInactivityConfiguration
                    {
                        UseAppInactivityConfig = useConfig,
                        InactivityDurationInMinutes = inactivityDuration,
                    };
                    return config;
                }
                // A root with no matching child gives null, just as a parse failure does.
                return null;
            }
            catch (Exception ex)
            {
                // Basically unless we cannot allocate memory keep on plodding along
                if (ex is OutOfMemoryException)
                {
                    throw;
                }
            }
            return null;
        }

        public static string Serialize(ApplicationInactivityConfiguration instance)
        {
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            var instanceXNode = new XElement(ApplicationConfigInstanceElementName);
            // bool.ToString writes True or False, which Boolean.Parse in Deserialize accepts back.
            instanceXNode.SetAttributeValue(UseInactivityAttributeName, instance.UseAppInactivityConfig.ToString());
            instanceXNode.SetAttributeValue(InactivityDurationInMinutesAttributeName, instance.InactivityDurationInMinutes.ToString(CultureInfo.InvariantCulture));
            instanceXNode.SetAttributeValue(ApplicationAttributeName, instance.Application);

            var configXNode = new XElement(ApplicationInactivityConfigElementName);
            configXNode.Add(instanceXNode);

            return configXNode.ToString();
        }
    }
}
