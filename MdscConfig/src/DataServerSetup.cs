/*
 * Reads the data server port and the dedicated data pipe options from an XML element, then stores
 * them in the registry through TelvidorRegistry. ProcessSettings fills the fields and must run
 * before SaveChangesToRegistry, which writes them in two separate groups. DataServerPort, the
 * UseDedicatedDataPipe element, and that element's Enabled and DataPipePort attributes are all
 * required. A port that is present but not an integer keeps the built-in default and does not
 * cause a failure.
 */
using System;
using System.Collections.Generic;
using Daltemex.BackboneShared;
using System.Xml.Linq;

namespace MdscConfig
{
    public class DataServerSetup
    {
        private readonly XElement _xmlData;
        private bool _useDedicatedDatapipe;
        /// <summary>
        /// These defaults apply when a port attribute is present but does not parse: 2293 for the
        /// data server and 2294 for the data pipe.
        /// </summary>
        private int _dataServerPort = 2293;
        private int _dedicatedDatapipePort = 2294;

        public DataServerSetup(XElement xmlData)
        {
            _xmlData = xmlData;
        }

        public bool ProcessSettings()
        {
            if (_xmlData.HasAttributes && _xmlData.Attribute("DataServerPort") != null)
            {
                // if this section does not parse correctly use default port values
                string attribute = _xmlData.Attribute("DataServerPort").Value;
                int port;
                // int.TryParse accepts any Int32 and no range check is made here, so text such as
                // "70000" is stored as given. Only text that is not a number, such as "abc", falls
                // back to 2293.
                if (int.TryParse(attribute, out port))
                {
                    _dataServerPort = port;
                    Console.WriteLine("  Data Server Port: " + attribute);
                }
                else
                {
                    Console.WriteLine("  Invalid Data Server Port: " + attribute + " reverting to default port: " + _dataServerPort);
                }
            }
            else
            {
                Console.WriteLine("  Did not find Attribute DataServerPort");
                return false;
            }

            if (_xmlData.HasElements && _xmlData.Element("UseDedicatedDataPipe") != null)
            {
                var datapipe = _xmlData.Element("UseDedicatedDataPipe");
                if (datapipe.HasAttributes && datapipe.Attribute("Enabled") != null)
                {
                    string attribute = datapipe.Attribute("Enabled").Value;
                    // bool.TryParse leaves the flag false for anything other than "true" or
                    // "false" text in some casing.
                    bool.TryParse(attribute, out _useDedicatedDatapipe);
                    Console.WriteLine($"  Use Dedicated Datapipe: {(_useDedicatedDatapipe ? "True" : "False")}");
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Enabled");
                    return false;
                }

                // DataPipePort is required even when Enabled is false, because the port is saved
                // in both cases.
                if (datapipe.HasAttributes && datapipe.Attribute("DataPipePort") != null)
                {
                    // if this section does not parse correctly use the default port set earlier
                    string attribute = datapipe.Attribute("DataPipePort").Value;
                    int port;
                    // The default of 2294 survives only when parsing fails. For example, "2300"
                    // replaces it, while "x" leaves 2294 in place.
                    if (int.TryParse(attribute, out port))
                    {
                        _dedicatedDatapipePort = port;
                        Console.WriteLine("  Dedicated Datapipe Port: " + attribute);
                    }
                    else
                    {
                        Console.WriteLine("  Invalid Data Server Port: " + attribute + " reverting to default port: " + _dedicatedDatapipePort);
                    }
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute DataPipePort");
                    return false;
                }
            }
            else
            {
                Console.WriteLine("  Did not find Attribute UseDedicatedDataPipe");
                return false;
            }
            return true;
        }

        public void SaveChangesToRegistry()
        {
            Console.WriteLine($"  Saving DataServer changes");

            // Both registry groups use the value name "Port". They stay apart because each group
            // is saved through a different TelvidorRegistry call.
            var list = new List<TelvidorRegNameValuePair>
            {
                new TelvidorRegNameValuePair("Port", _dataServerPort.ToString())
            };
            TelvidorRegistry.SaveDataServerPortValues(list);
            // The list is cleared and reused for the data pipe group.
            list.Clear();
            list.Add(new TelvidorRegNameValuePair("Enabled", _useDedicatedDatapipe.ToString()));
            list.Add(new TelvidorRegNameValuePair("Port", _dedicatedDatapipePort.ToString()));
            TelvidorRegistry.SaveDedicatedDataPipeValues(list);
        }
    }
}
