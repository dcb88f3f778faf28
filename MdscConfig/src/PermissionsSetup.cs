/*
 * Parses the permissions XML element: the Enabled and AutenticationType attributes, then the
 * ActiveDirectory, Ldap and AzureActiveDirectory child elements. All three elements and all of
 * their attributes are required, whichever authentication type is chosen. ProcessSettings returns
 * false at the first missing item. Only the section that matches the chosen type is echoed, and
 * only when permissions are enabled; passwords are masked. SaveChangesToRegistry writes the
 * enabled flag first, then the values of all three sections in one list.
 */
using System;
using System.Xml.Linq;
using Daltemex.BackboneShared;

namespace MdscConfig
{
    public class PermissionsSetup
    {
        private readonly XElement _xmlData;

        private bool _usePermissions;
        /// <summary>
        /// This default is replaced whenever ProcessSettings gets past the AutenticationType check.
        /// It stays in place only if processing was not run or stopped before that point.
        /// </summary>
        private string _permissionType = "NT Authentication";
        private string _adUser;
        private string _adDomain;
        private string _adPassword;

        private string _ldapServer;
        private string _ldapPath;
        private string _ldapUser;
        private string _ldapPassword;
        /// <summary>
        /// The int.TryParse call in ProcessSettings writes directly into this field. A non-numeric
        /// Port attribute therefore sets it to 0, not 389.
        /// </summary>
        private int _ldapPort = 389;
        private string _azureClientId;
        private string _azureTenantId;

        public PermissionsSetup(XElement xmlData)
        {
            _xmlData = xmlData;
        }

        public bool ProcessSettings()
        {
            //Enabled and Type
            if (_xmlData.HasAttributes && _xmlData.Attribute("Enabled") != null)
            {
                var enabled = _xmlData.Attribute("Enabled").Value;
                // bool.TryParse accepts "true" or "false" in any casing. Other text, such as "yes"
                // or "1", leaves the field false without an error.
                bool.TryParse(enabled, out _usePermissions);
                Console.WriteLine("  Use Permissions: " + (_usePermissions ? "True" : "False"));
            }
            else
            {
                Console.WriteLine("  Did not find Attribute Enabled");
                return false;
            }

            // The attribute is looked up under exactly this spelling, so the XML must spell it the
            // same way.
            if (_xmlData.HasAttributes && _xmlData.Attribute("AutenticationType") != null)
            {
                // The type is stored as written and saved verbatim. The later checks compare it
                // ignoring case, so "LDAP" still selects the LDAP echo.
                _permissionType = _xmlData.Attribute("AutenticationType").Value;
                if (_usePermissions)
                {
                    Console.WriteLine("  Permission Type: " + _permissionType);
                }
            }
            else
            {
                Console.WriteLine("  Did not find Attribute AutenticationType");
                return false;
            }

            // AD Settings
            if (_xmlData.HasElements && _xmlData.Element("ActiveDirectory") != null)
            {
                var adData = _xmlData.Element("ActiveDirectory");
                // Every AD attribute is required even when another authentication type is in use,
                // so a file for LDAP alone still needs a full ActiveDirectory element.
                if (adData.HasAttributes && adData.Attribute("Domain") != null)
                {
                    _adDomain = adData.Attribute("Domain").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Domain");
                    return false;
                }

                if (adData.HasAttributes && adData.Attribute("Username") != null)
                {
                    _adUser = adData.Attribute("Username").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Username");
                    return false;
                }

                if (adData.HasAttributes && adData.Attribute("Password") != null)
                {
                    _adPassword = adData.Attribute("Password").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Password");
                    return false;
                }

                // The password is always shown as eight asterisks, so its length is not revealed.
                if (_usePermissions && _permissionType.Equals("Active Directory", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("  Active Directory Domain: " + _adDomain);
                    Console.WriteLine("  Active Directory User: " + _adUser);
                    Console.WriteLine("  Active Directory Password: ********");
                }
            }
            else
            {
                Console.WriteLine("  Did not find Element ActiveDirectory");
                return false;
            }

            //Ldap Settings
            if (_xmlData.HasElements && _xmlData.Element("Ldap") != null)
            {
                var ldapData = _xmlData.Element("Ldap");
                if (ldapData.HasAttributes && ldapData.Attribute("Server") != null)
                {
                    _ldapServer = ldapData.Attribute("Server").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Server");
                    return false;
                }

                if (ldapData.HasAttributes && ldapData.Attribute("Path") != null)
                {
                    _ldapPath = ldapData.Attribute("Path").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Path");
                    return false;
                }

                // A Port attribute is required, but any text passes this check; the parse result
                // decides the stored port.
                if (ldapData.HasAttributes && ldapData.Attribute("Port") != null)
                {
                    var portSetting = ldapData.Attribute("Port").Value;
                    int.TryParse(portSetting, out _ldapPort);
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Port");
                    return false;
                }

                if (ldapData.HasAttributes && ldapData.Attribute("Username") != null)
                {
                    _ldapUser = ldapData.Attribute("Username").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Username");
                    return false;
                }

                if (ldapData.HasAttributes && ldapData.Attribute("Password") != null)
                {
                    _ldapPassword = ldapData.Attribute("Password").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute Password");
                    return false;
                }

                if (_usePermissions && _permissionType.Equals("ldap", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("  LDAP Server: " + _ldapServer);
                    Console.WriteLine("  LDAP Server Path: " + _ldapPath);
                    Console.WriteLine("  LDAP Server Port: " + _ldapPort);
                    Console.WriteLine("  Ldap User: " + _ldapUser);
                    Console.WriteLine("  Ldap Password: ********");
                }
            }
            else
            {
                Console.WriteLine("  Did not find Element Ldap");
                return false;
            }

            //Azure Active Directory Settings
            if (_xmlData.HasElements && _xmlData.Element("AzureActiveDirectory") != null)
            {
                var azureData = _xmlData.Element("AzureActiveDirectory");
                // These IDs are read as plain strings with no format check.
                if (azureData.HasAttributes && azureData.Attribute("MoxieStudioClientId") != null)
                {
                    _azureClientId = azureData.Attribute("MoxieStudioClientId").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute MoxieStudioClientId");
                    return false;
                }

                if (azureData.HasAttributes && azureData.Attribute("AADTenantId") != null)
                {
                    _azureTenantId = azureData.Attribute("AADTenantId").Value;
                }
                else
                {
                    Console.WriteLine("  Did not find Attribute AADTenantId");
                    return false;
                }

                // Matching ignores case, so "azure active directory" selects this echo too.
                if (_usePermissions && _permissionType.Equals("Azure Active Directory", StringComparison.OrdinalIgnoreCase))
                {
                    Console.WriteLine("  Studio Client Id: " + _azureClientId);
                    Console.WriteLine("  Studio Tenant Id: " + _azureTenantId);
                }
            }
            else
            {
                Console.WriteLine("  Did not find Element AzureActiveDirectory");
                return false;
            }


            return true;
        }


        public void SaveChangesToRegistry()
        {
            Console.WriteLine("  Saving Permissions settings changes");

            // All three sections go into the list whatever the authentication type is, so the
            // stored settings for inactive types are overwritten as well.
            var values = new System.Collections.Generic.List<TelvidorRegNameValuePair>
            {
                new TelvidorRegNameValuePair("UsePermissions", _usePermissions.ToString()),
                new TelvidorRegNameValuePair("AuthenticationType", _permissionType),
                new TelvidorRegNameValuePair("ActiveDirectoryDomain", _adDomain),
                new TelvidorRegNameValuePair("ActiveDirectoryUsername", _adUser),
                new TelvidorRegNameValuePair("ActiveDirectoryPassword", _adPassword),
                new TelvidorRegNameValuePair("LdapPath", _ldapPath),
                new TelvidorRegNameValuePair("LdapUsername", _ldapUser),
                new TelvidorRegNameValuePair("LdapPassword", _ldapPassword),
                new TelvidorRegNameValuePair("LdapServer", _ldapServer),
                new TelvidorRegNameValuePair("LdapPort", _ldapPort.ToString()),
                new TelvidorRegNameValuePair("AzureActiveDirectoryClientId", _azureClientId),
                new TelvidorRegNameValuePair("AzureActiveDirectoryTenantId", _azureTenantId),
            };

            // The enabled flag is saved through its own call, before the directory values.
            TelvidorRegistry.SaveUsePermissionValue(_usePermissions);
            TelvidorRegistry.SaveDirectoryServiceValues(values);
        }
    }
}
