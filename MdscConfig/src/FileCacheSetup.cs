/*
 * Reads the data server file cache location and impersonation credentials from an XML element,
 * checks the folder, and then saves the values through TelvidorRegistry. ProcessSettings must fill
 * the fields before SaveChangesToRegistry copies them. The cache location is required, along with
 * a UseImpersonation element that carries Enabled, Username and Password. Without impersonation,
 * this process creates the folder if needed and fails if it still does not exist. With
 * impersonation, the folder is left untouched for the data server to check.
 */
using System;
using System.Collections.Generic;
using Daltemex.BackboneShared;
using System.Xml.Linq;
using System.IO;

namespace MdscConfig
{
    public class FileCacheSetup
    {
        private string _fileCacheLocation;
        private string _impersonationPassword;
        private string _impersonationUser;
        private bool _useImpersonation;
        private readonly XElement _xmlData;

        public FileCacheSetup(XElement xmlData)
        {
            _xmlData = xmlData;
        }

        public bool ProcessSettings()
        {
            if (_xmlData.HasAttributes && _xmlData.Attribute("DataServerCacheLocation") != null)
            {
                _fileCacheLocation = _xmlData.Attribute("DataServerCacheLocation").Value;
                Console.WriteLine("  File Cache Location: " + _fileCacheLocation);
            }
            else
            {
                Console.WriteLine("  Could not locate Attribute DataServerCacheLocation");
                return false;
            }

            if (_xmlData.HasElements && _xmlData.Element("UseImpersonation") != null)
            {
                var impersonationElement = _xmlData.Element("UseImpersonation");
                if (impersonationElement.HasAttributes && impersonationElement.Attribute("Enabled") != null)
                {
                    string attribute = impersonationElement.Attribute("Enabled").Value;
                    // bool.TryParse yields false for anything but "true" or "false" text in some
                    // casing. A false result also sends processing into the local directory check
                    // below.
                    bool.TryParse(attribute, out _useImpersonation);
                    Console.WriteLine($"  Use Impersonation: {(_useImpersonation ? "True" : "False")}");
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Enabled");
                    return false;
                }

                // Username and Password are required even when Enabled is false, because both are
                // saved either way.
                if (impersonationElement.HasAttributes && impersonationElement.Attribute("Username") != null)
                {
                    _impersonationUser = impersonationElement.Attribute("Username").Value;
                    // The user name is echoed only when impersonation is on; the password is never
                    // printed.
                    if (_useImpersonation)
                    {
                        Console.WriteLine("  Impersonation User Name: " + _impersonationUser);
                    }
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Username");
                    return false;
                }

                if (impersonationElement.HasAttributes && impersonationElement.Attribute("Password") != null)
                {
                    _impersonationPassword = impersonationElement.Attribute("Password").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Password");
                    return false;
                }
            }
            else
            {
                Console.WriteLine("  Did not find Attribute UseDedicatedDataPipe");
                return false;
            }

            // Without impersonation, the folder is checked and created with this process's own
            // rights.
            if (_useImpersonation == false)
            {
                try
                {
                    // CreateDirectory also creates any missing parent folders. For example,
                    // D:\Cache\Files is built in one call even when D:\Cache does not exist yet.
                    if (!Directory.Exists(_fileCacheLocation))
                    {
                        Directory.CreateDirectory(_fileCacheLocation);
                        Console.WriteLine("  Create Directory: " + _fileCacheLocation);
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("  File Cache Directory Creation failed. Error: " + ex.Message);
                }

                if (Directory.Exists(_fileCacheLocation))
                {
                    Console.WriteLine("  File Cache Directory Exists: " + _fileCacheLocation);
                }
                else
                {
                    Console.WriteLine("  Could not locate: " + _fileCacheLocation);
                    return false;
                }
            }
            else
            {
                // impersonation we let the data server validate the target folder
                Console.WriteLine("  Data Server will use impersonation in order to access the folder: " + _fileCacheLocation);
            }
            return true;
        }

        public void SaveChangesToRegistry()
        {
            Console.WriteLine("  Saving File Cache changes");

            // CacheNC1 holds the password and CacheNC2 the user name. Impersonate is stored as
            // "True" or "False" from bool.ToString.
            var list = new List<TelvidorRegNameValuePair>
            {
                new TelvidorRegNameValuePair("CacheLocation", _fileCacheLocation),
                new TelvidorRegNameValuePair("CacheNC1", _impersonationPassword),
                new TelvidorRegNameValuePair("CacheNC2", _impersonationUser),
                new TelvidorRegNameValuePair("Impersonate", _useImpersonation.ToString())
            };
            TelvidorRegistry.SaveCacheValues(list);
        }
    }
}
