/*
 * Reads the machine's domain, forest and workgroup names from the WMI Win32_ComputerSystem class,
 * and falls back to Environment.UserDomainName when a query throws. GetCurrentDomain and
 * GetForestName keep their first non-empty result in static fields and answer later calls from
 * those fields, so WMI is queried again only while the cached value is null or empty.
 * GetDomainSecondCall shares GetCurrentDomain's cache, while GetDomains and GetWorkgroupName query
 * WMI on every call. GetCurrentDomainWithoutLabel asks the Active Directory API first and drops to
 * GetWorkgroupName when that throws.
 */
using System;
using System.Collections.Generic;
using System.DirectoryServices.ActiveDirectory;
using System.Management;

namespace Daltemex.Moxie.ContentLogging.ActiveDirectory
{
    public static class ActiveDirectoryHelper
    {
        /// <summary>
        /// Cache for GetForestName, filled after its first query that does not throw.
        /// </summary>
        private static string _MachineForest;
        private static string _MachineDomain;
        private static string _MachineComputerName;

        /// <summary>
        /// Returns the cached domain when one is set; otherwise it reads PartOfDomain and Domain
        /// from Win32_ComputerSystem and keeps the Domain value of the last instance enumerated.
        /// </summary>
        public static string GetCurrentDomain()
        {
            // An empty result does not count as cached, so a query that yields an empty Domain
            // makes every later call run WMI again.
            if (!string.IsNullOrEmpty(_MachineDomain))
            {
                return _MachineDomain;
            }

            try
            {
                SelectQuery query = new SelectQuery("Win32_ComputerSystem");
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    bool partOfDomain = false;
                    // Each call to searcher.Get() runs the query again. This loop keeps the
                    // PartOfDomain flag of the last instance, and a value that fails to parse sets
                    // the flag to false.
                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        string retval = managementObject["PartOfDomain"].ToString();
                        bool.TryParse(retval, out partOfDomain);
                    }

                    string ret = string.Empty;
                    if (partOfDomain)
                    {
                        foreach (ManagementObject managementObject in searcher.Get())
                        {
                            ret = managementObject["Domain"].ToString();
                        }
                    }
                    else
                    {
                        foreach (ManagementObject managementObject in searcher.Get())
                        {
                            ret = managementObject["Domain"].ToString();
                        }
                    }
                    // Stored before returning so the next call skips WMI; the exception path below
                    // returns without caching.
                    _MachineDomain = ret;
                    return ret;
                }
            }
            catch (Exception)
            {
                // Falls back to the domain of the current user rather than of the machine.
                return Environment.UserDomainName;
            }
        }

        /// <summary>
        /// Builds a list of Domain values: one per enumerated instance when the machine is
        /// domain-joined, and only the first instance's value otherwise. Nothing is cached.
        /// </summary>
        public static List<string> GetDomains()
        {
            var ret = new List<string>();
            try
            {
                SelectQuery query = new SelectQuery("Win32_ComputerSystem");
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    bool partOfDomain = false;
                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        string retval = managementObject["PartOfDomain"].ToString();
                        bool.TryParse(retval, out partOfDomain);
                    }

                    if (partOfDomain)
                    {
                        foreach (ManagementObject managementObject in searcher.Get())
                        {
                            ret.Add(managementObject["Domain"].ToString());
                        }
                    }
                    else
                    {
                        foreach (ManagementObject managementObject in searcher.Get())
                        {
                            ret.Add(managementObject["Domain"].ToString());
                            break;
                        }
                    }
                    return ret;
                }
            }
            catch
            {
                // The list is created before the try, so any names added before an exception stay
                // in it and the user's domain is appended after them.
                ret.Add(Environment.UserDomainName);
                return ret;
            }
        }

        /// <summary>
        /// Reads PartOfDomain from the first instance only, then returns the WMI Domain value and
        /// caches it in _MachineForest on both branches.
        /// </summary>
        public static string GetForestName()
        {
            if (!string.IsNullOrEmpty(_MachineForest))
            {
                return _MachineForest;
            }

            try
            {
                string ret = string.Empty;

                SelectQuery query = new SelectQuery("Win32_ComputerSystem");
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    bool partOfDomain = false;

                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        string retval = managementObject["PartOfDomain"].ToString();
                        bool.TryParse(retval, out partOfDomain);
                        break;
                    }

                    if (partOfDomain)
                    {
                        foreach (ManagementObject managementObject in searcher.Get())
                        {
                            // Each instance overwrites the cache, so the last one enumerated wins.
                            // At least one instance exists here, because the first loop had to
                            // find one to set partOfDomain.
                            _MachineForest = managementObject["Domain"].ToString();
                        }
                        return _MachineForest;
                    }
                    else
                    {
                        foreach (ManagementObject managementObject in searcher.Get())
                        {
                            ret = managementObject["Domain"].ToString();
                            break;
                        }
                    }
                    _MachineForest = ret;
                    return ret;
                }
            }
            catch
            {
                // The fallback is not cached, so a later call retries WMI.
                return Environment.UserDomainName;
            }
        }

        /// <summary>
        /// Delegates to GetCurrentDomain and therefore shares its cached value.
        /// </summary>
        public static string GetDomainSecondCall()
        {
            return GetCurrentDomain();
        }

        /// <summary>
        /// Returns the Domain property of the last instance, with no PartOfDomain check and no
        /// caching; for a machine outside a domain, WMI reports the workgroup name in that
        /// property.
        /// </summary>
        public static string GetWorkgroupName()
        {
            try
            {
                string ret = string.Empty;

                SelectQuery query = new SelectQuery("Win32_ComputerSystem");
                using (var searcher = new ManagementObjectSearcher(query))
                {
                    foreach (ManagementObject managementObject in searcher.Get())
                    {
                        ret = managementObject["Domain"].ToString();
                    }
                    return ret;
                }
            }
            catch
            {
                return Environment.UserDomainName;
            }
        }

        /// <summary>
        /// Domain.GetComputerDomain throws when the computer is not joined to a domain or the
        /// domain cannot be reached, which sends control to the workgroup lookup; a null or empty
        /// name instead yields the user's domain.
        /// </summary>
        internal static string GetCurrentDomainWithoutLabel()
        {
            try
            {
                Domain domain = Domain.GetComputerDomain();

                if (domain == null || String.IsNullOrEmpty(domain.Name))
                {
                    return Environment.UserDomainName;
                }

                return domain.Name;
            }
            catch
            {
                return GetWorkgroupName();
            }
        }
    }
}
