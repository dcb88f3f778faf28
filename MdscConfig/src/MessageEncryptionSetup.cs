/*
 * Reads the EncryptionSetting attribute from its XML element and writes it to the registry. The
 * value is kept verbatim with no validation, so any text, even an empty string, is accepted.
 * SaveChangesToRegistry writes whatever ProcessSettings stored, which is null if ProcessSettings
 * was never run or did not find the attribute.
 */
using System;

using System.Xml.Linq;
using Daltemex.BackboneShared;

namespace MdscConfig
{
    public class MessageEncryptionSetup
    {
        private readonly XElement _xmlData;

        private string _encryptionSetting;

        public MessageEncryptionSetup(XElement xmlData)
        {
            _xmlData = xmlData;
        }

        public void SaveChangesToRegistry()
        {
            Console.WriteLine("  Saving Message Encrypton setting changes");

            var values = new System.Collections.Generic.List<TelvidorRegNameValuePair>
            {
                new TelvidorRegNameValuePair("Encryption", _encryptionSetting)
            };

            TelvidorRegistry.SaveDataServerMessageEncryptionValues(values);
        }

        public bool ProcessSettings()
        {
            if (_xmlData.HasAttributes && _xmlData.Attribute("EncryptionSetting") != null)
            {
                _encryptionSetting = _xmlData.Attribute("EncryptionSetting").Value;
                Console.WriteLine("  Encryption Setting: " + _encryptionSetting);
            }
            else
            {
                Console.WriteLine("  Did not find Attribute EncryptionSetting");
                return false;
            }

            return true;
        }
    }
}
