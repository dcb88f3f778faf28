using System;
using System.Diagnostics;
using Daltemex.Common;
using Daltemex.Studio.Diagnostics;

namespace Daltemex.Studio.Modules
{
    /// <summary>
    /// Provides filtering to indicate whether a given module is valid
    /// for the current product license.
    /// </summary>
    internal sealed class ModuleProductTypeFilter
    {
        /// <summary>
        /// Provides information about the current product license.
        /// </summary>
        private readonly Func<LicenseInformation> _GetLicenseInfo;

        /// <summary>
        /// Specifies modules that shoud not be loaded at runtime for commercial/"Pro" products.
        /// </summary>
        /// <remarks>
        /// This list must be manually maintained and updated to reflect the required
        /// modules for all versions for which commmercial-only support is desired.
        /// </remarks>
        private static string[] _CommercialExcludedModules = 
        {
            "Daltemex.Permission.Manager.Module",
            "Daltemex.Script.Manager.Module",
            "Daltemex.Script.Editor.Module",
            "Daltemex.Sync.Manager.Module"
        };

        /// <summary>
        /// getLicenseInfo is called again on every check, so a change in the licence applies to
        /// later queries.
        /// </summary>
        public ModuleProductTypeFilter(Func<LicenseInformation> getLicenseInfo)
        {
            if (getLicenseInfo == null)
            {
                throw new ArgumentNullException("getLicenseInfo");
            }

            _GetLicenseInfo = getLicenseInfo;
        }

        /// <summary>
        /// Returns true or false indicating whether the specified module is allowed
        /// to execute for the current product license type.
        /// </summary>
        /// <param name="moduleDataItemName">The module data item name.</param>
        public bool IsModuleValidForCurrentLicense(string moduleDataItemName)
        {
            bool isModuleValid = IsModuleValidForCurrentLicenseInternal(moduleDataItemName);
            return isModuleValid;
        }

        private bool IsCommercialLicense()
        {
            bool isCommercial = false;
            var licenseInfo = this._GetLicenseInfo();
            if (licenseInfo != null)
            {
                 // Missing licence info leaves isCommercial false, so every named module is
                 // allowed (enterprise behaviour).
                 isCommercial = MoxieProductType.IsCommercial(licenseInfo.BackOfficeType);
                StudioTraceSources.ModuleLoading.TraceInformation("License type is {0} . Is Commercial flag value {1}", licenseInfo.BackOfficeType, isCommercial);
            }
            else
            {
                StudioTraceSources.ModuleLoading.TraceEvent(TraceEventType.Error, 0, "License info is not available, assume is enterprise case.");
            }
            return isCommercial;
        }

        private bool IsModuleValidForCurrentLicenseInternal(string moduleDataItemName)
        {
            // A null or empty name is always rejected, whatever the licence.
            if (string.IsNullOrEmpty(moduleDataItemName))
            {
                return false;
            }

            bool isModuleValid = true;
            if (IsCommercialLicense())
            {
                // List of the modules that need to be excluded when running commercial/"Pro".
                foreach (string excludedModule in _CommercialExcludedModules)
                {
                    // Prefix match ignoring case, so an exclusion entry also covers any name that
                    // begins with it, for example "Daltemex.Script.Manager.Module.X".
                    if (moduleDataItemName.StartsWith(excludedModule, StringComparison.OrdinalIgnoreCase))
                    {
                        isModuleValid = false;
                        break;
                    }
                }
            }
            else
            {
                isModuleValid = true;
            }
            return isModuleValid;
        }
    }
}
