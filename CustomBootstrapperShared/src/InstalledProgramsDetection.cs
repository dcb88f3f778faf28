using System;
using System.Collections.Generic;
using System.Linq;
using CustomBootstrapperShared.Properties;
using Microsoft.Win32;

namespace CustomBootstrapperShared
{
    /// <summary>
    /// Looks for installed programs among the machine's uninstall entries (HKLM, 64- and 32-bit views).
    /// </summary>
    public static class InstalledProgramsDetection
    {
        private const string UninstallKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall";

        /// <summary>
        /// True when a program of this display name is installed; installLocation then takes its
        /// install folder.
        /// </summary>
        public static bool IsProgramInstalled(string displayName, ref string installLocation)
        {
            foreach (string[] program in InstalledPrograms())
            {
                if (string.Equals(program[0], displayName, StringComparison.OrdinalIgnoreCase))
                {
                    installLocation = program[2];
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// True when a Visual C++ runtime whose version starts with the given text is installed
        /// (for example "12." for 2013); with x64Only, only its 64-bit edition counts.
        /// </summary>
        public static bool IsRedistributableInstalled(string version, bool x64Only)
        {
            return InstalledPrograms().Any(program => program[0] != null && program[0].Contains("Visual C++")
                && (!x64Only || program[0].Contains("x64"))
                && program[1] != null && program[1].StartsWith(version, StringComparison.Ordinal));
        }

        /// <summary>
        /// True when a Moxie product other than the given one is installed.
        /// </summary>
        public static bool IsAnotherMoxieProductInstalled(MoxieProduct product)
        {
            var displayNames = new Dictionary<MoxieProduct, string>
            {
                { MoxieProduct.Moxie, Resources.MoxieApp },
                { MoxieProduct.Player, Resources.PlayerApp },
                { MoxieProduct.Studio, Resources.StudioApp }
            };
            displayNames.Remove(product);
            return InstalledPrograms().Any(program => displayNames.Values.Any(name => string.Equals(program[0], name, StringComparison.OrdinalIgnoreCase)));
        }

        /// <summary>
        /// DisplayName, DisplayVersion and InstallLocation of each uninstall entry.
        /// </summary>
        private static IEnumerable<string[]> InstalledPrograms()
        {
            foreach (RegistryView view in new[] { RegistryView.Registry64, RegistryView.Registry32 })
            {
                using (RegistryKey uninstall = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view).OpenSubKey(UninstallKey, false))
                {
                    if (uninstall == null)
                        continue;
                    foreach (string name in uninstall.GetSubKeyNames())
                    {
                        using (RegistryKey entry = uninstall.OpenSubKey(name, false))
                        {
                            if (entry != null)
                                yield return new[] { entry.GetValue("DisplayName") as string, entry.GetValue("DisplayVersion") as string, entry.GetValue("InstallLocation") as string };
                        }
                    }
                }
            }
        }
    }
}
