/*
 * Reads client identification options from an XML section into fields, then writes them to the
 * registry through TelvidorRegistry. ProcessSettings must run first, because SaveChangesToRegistry
 * only copies what the fields hold; any field it never sets keeps its default of false or null.
 * Each recognised child element is optional, but once it is present it must carry its required
 * attributes, or parsing stops with false. Values are echoed to the console as they are read, with
 * the passphrase masked.
 */
using System;
using System.Collections.Generic;
using Daltemex.BackboneShared;
using System.Xml.Linq;

namespace MdscConfig
{
    public class ClientIdentifierSetup
    {
        private readonly XElement _xmlData;
        private bool _usePlayerId;
        private bool _usePassPhrase;
        private string _passPhrase;
        private bool _useDefaultContent;

        public ClientIdentifierSetup(XElement xmlData)
        {
            _xmlData = xmlData;
        }

        public bool ProcessSettings()
        {

            // A missing UsePlayerId element is not an error; _usePlayerId simply stays false.
            if (_xmlData.HasElements && _xmlData.Element("UsePlayerId") != null)
            {
                var userPlayerId = _xmlData.Element("UsePlayerId");
                if (userPlayerId.HasAttributes && userPlayerId.Attribute("Enabled") != null)
                {
                    string attribute = userPlayerId.Attribute("Enabled").Value;
                    // bool.TryParse writes false into the field when the text is not "true" or
                    // "false" in some casing, so a value such as "yes" turns the option off
                    // without any error.
                    bool.TryParse(attribute, out _usePlayerId);
                    Console.WriteLine($"  Use Player Ids: {(_usePlayerId ? "True" : "False")}");
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Enabled");
                    return false;
                }
            }

            if (_xmlData.HasElements && _xmlData.Element("UsePassphrase") != null)
            {
                var usePassphrase = _xmlData.Element("UsePassphrase");
                if (usePassphrase.HasAttributes && usePassphrase.Attribute("Enabled") != null)
                {
                    string attribute = usePassphrase.Attribute("Enabled").Value;
                    bool.TryParse(attribute, out _usePassPhrase);
                    Console.WriteLine($"  Use PassPhrase: {(_usePassPhrase ? "True" : "False")}");

                    // Passphrase is required whenever the UsePassphrase element exists, even when
                    // Enabled is false. Its value is stored either way; only whether it is
                    // displayed depends on Enabled.
                    if (usePassphrase.HasAttributes && usePassphrase.Attribute("Passphrase") != null)
                    {
                        _passPhrase = usePassphrase.Attribute("Passphrase").Value;
                        if (_usePassPhrase)
                        {
                            // The real passphrase is never written to the console.
                            Console.WriteLine("  Passphrase: ********");
                        }
                    }
                    else
                    {
                        Console.WriteLine("  Missing Attribute Passphrase");
                        return false;
                    }
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Enabled");
                    return false;
                }

                // UseDefaultPlayerContent is looked up only inside the UsePassphrase branch.
                // Without a UsePassphrase element it is never read, and _useDefaultContent stays
                // false.
                if (_xmlData.HasElements && _xmlData.Element("UseDefaultPlayerContent") != null)
                {
                    var useDefaultContent = _xmlData.Element("UseDefaultPlayerContent");
                    if (useDefaultContent.HasAttributes && useDefaultContent.Attribute("Enabled") != null)
                    {
                        string attribute = useDefaultContent.Attribute("Enabled").Value;
                        bool.TryParse(attribute, out _useDefaultContent);
                        Console.WriteLine($"  Use Default Content: {(_useDefaultContent ? "True" : "False")}");
                    }
                    else
                    {
                        Console.WriteLine("  Did not find Attribute Enabled");
                        return false;
                    }
                }
            }

            return true;
        }

        public void SaveChangesToRegistry()
        {
            Console.WriteLine("  Saving Client Identifier settings changes");

            // The client registration values go out in one call. DataServerPassphraseApplied is
            // reset to "False" on every save, and bool.ToString supplies "True" or "False" for the
            // flags.
            var list = new List<TelvidorRegNameValuePair>
            {
                new TelvidorRegNameValuePair("UsePassphrase", _usePassPhrase.ToString()),
                new TelvidorRegNameValuePair("Passphrase", _passPhrase),
                new TelvidorRegNameValuePair("DataServerPassphraseApplied", "False"),
                new TelvidorRegNameValuePair("UsePlayerId", _usePlayerId.ToString())
            };
            TelvidorRegistry.SaveClientRegistrationAccessValues(list);
            // The same list is cleared and reused so the default content flag is saved through its
            // own registry call.
            list.Clear();
            list.Add(new TelvidorRegNameValuePair("UseDefaultPlayerContent", _useDefaultContent.ToString()));
            TelvidorRegistry.SaveDefaultPlayerContentValues(list);
        }
    }
}
