/*
 * Reads failover options from an XML element, then saves them through TelvidorRegistry. The
 * options are a detection interval and, under OnceActive, an application to run plus impersonation
 * credentials. ProcessSettings must run before SaveChangesToRegistry, which only copies the
 * fields. The DetectTimeSeconds attribute, the OnceActive element and its RunApplication child are
 * required. The RunApplication and UseImpersonation attributes are read inside try blocks, so any
 * missing piece ends parsing with false. Progress is logged to the console, without the
 * impersonation password.
 */
using System.Collections.Generic;
using Daltemex.BackboneShared;
using System;
using System.Xml.Linq;

namespace MdscConfig
{
    public class FailoverSetup
    {
        private readonly XElement _xmlData;
        private bool _appEnabled;
        private string _application;
        private string _appParameters;
        private bool _impersonateEnabled;
        private string _impersonateUsername;
        private string _impersonatePassword;
        /// <summary>
        /// Default detection interval in seconds. It is overwritten whenever the DetectTimeSeconds
        /// attribute exists.
        /// </summary>
        private int _detectTimeSeconds = 60;

        public FailoverSetup(XElement xmlData)
        {
            _xmlData = xmlData;
        }

        public bool ProcessSettings()
        {

            if (_xmlData.HasAttributes && _xmlData.Attribute("DetectTimeSeconds") != null)
            {
                string attribute = _xmlData.Attribute("DetectTimeSeconds").Value;
                // int.TryParse sets the out value to 0 when the text does not parse, so a
                // non-numeric value replaces the 60-second default with 0 instead of keeping it.
                int.TryParse(attribute, out _detectTimeSeconds);

                Console.WriteLine("  Detect Failover Seconds: " + _detectTimeSeconds.ToString()); 
            }
            else
            {
                Console.WriteLine("  Did not find Attribute DetectTimeSeconds");
                return false;
            }

            XElement onceActiveElement = null;
            if(_xmlData.HasElements && _xmlData.Element("OnceActive") != null)
            {
                onceActiveElement = _xmlData.Element("OnceActive");
            }
            else
            {
                Console.WriteLine("  Did not find Element OnceActive");
                return false;
            }

            // onceActiveElement cannot be null at this point, since the else branch above has
            // already returned. The test that matters here is whether RunApplication exists.
            if (onceActiveElement != null && onceActiveElement.HasElements && onceActiveElement.Element("RunApplication") != null)
            {
                XElement runApp = onceActiveElement.Element("RunApplication");
                // When an attribute is missing, Attribute returns null and the following .Value
                // throws NullReferenceException. The catch turns that into a false result.
                try
                {
                    XAttribute enabled = runApp.Attribute("Enabled");
                    XAttribute appPath = runApp.Attribute("ApplicationFullPath");
                    XAttribute parameters = runApp.Attribute("Parameters");

                    // Only the text "true", in any casing, enables the application; any other
                    // value, including "1", disables it.
                    _appEnabled = enabled.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    _application = appPath.Value;
                    _appParameters = parameters.Value;

                    Console.WriteLine("  RunApplication Enabled: " + _appEnabled.ToString());
                    Console.WriteLine("  RunApplication Full Path: " + _application);
                    Console.WriteLine("  RunApplication Parameters: " + _appParameters);
                }
                catch(Exception)
                {
                    Console.WriteLine("  RunApplication Attribute error. Check Template for proper Attributes");
                    return false;
                }

                // UseImpersonation is not checked for presence. If it is absent, the null element
                // throws inside the try and is reported the same way as a missing attribute.
                XElement impersonationElement = onceActiveElement.Element("UseImpersonation");
                try
                {
                    XAttribute enabled = impersonationElement.Attribute("Enabled");
                    XAttribute username = impersonationElement.Attribute("Username");
                    XAttribute password = impersonationElement.Attribute("Password");

                    _impersonateEnabled = enabled.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
                    _impersonateUsername = username.Value;
                    _impersonatePassword = password.Value;

                    Console.WriteLine("  Impersonation Enabled: " + _impersonateEnabled.ToString());
                    Console.WriteLine("  Impersonation Username: " + _impersonateUsername.ToString());
                }
                catch(Exception)
                {
                    Console.WriteLine("  UseImpersonation Attribute error. Check Template for proper Attributes");
                    return false;
                }
            }
            else
            {
                Console.WriteLine("  Element OnceActive is not configured properly");
                return false;
            }
            return true;
        }

        public void SaveChangesToRegistry()
        {
            Console.WriteLine($"  Saving Fail Over settings");

            // The impersonation password is saved under FailNC1 and the username under FailNC2.
            // DetectTime is written as a decimal string of seconds.
            var list = new List<TelvidorRegNameValuePair>
            {
                new TelvidorRegNameValuePair("RunApplication", _appEnabled.ToString()),
                new TelvidorRegNameValuePair("Application", _application),
                new TelvidorRegNameValuePair("Arguments", _appParameters),
                new TelvidorRegNameValuePair("DetectTime", _detectTimeSeconds.ToString()),
                new TelvidorRegNameValuePair("Impersonate", _impersonateEnabled.ToString()),
                new TelvidorRegNameValuePair("FailNC1", _impersonatePassword),
                new TelvidorRegNameValuePair("FailNC2", _impersonateUsername)
            };
            TelvidorRegistry.SaveFailOverValues(list);
        }
    }
}
