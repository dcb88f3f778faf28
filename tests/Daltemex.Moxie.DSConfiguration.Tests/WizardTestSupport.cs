using System;
using System.IO;
using Microsoft.Win32;

/// <summary>
/// A registry of this run (MONO_REGISTRY_PATH, set before the first registry access) whose
/// HKLM\SOFTWARE\Daltemex\Moxie starts empty for each test, and the WPF enums the pages need (WpfTypes).
/// </summary>
public abstract class WizardTestSupport : IDisposable
{
    private static readonly string RegistryFolder = Path.Combine(Path.GetTempPath(), "dsconfig-registry-" + Guid.NewGuid().ToString("N"));

    static WizardTestSupport()
    {
        Directory.CreateDirectory(RegistryFolder);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", RegistryFolder);
        WpfTypes.Register();
    }

    protected WizardTestSupport()
    {
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Daltemex\Moxie", false);
    }

    /// <summary>A value as the settings store keeps it: HKLM\SOFTWARE\Daltemex\Moxie\section\name, value name.</summary>
    protected static string Stored(string section, string name)
    {
        using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Daltemex\Moxie\" + section + @"\" + name))
        {
            return key == null ? null : key.GetValue(name) as string;
        }
    }

    public virtual void Dispose()
    {
        Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Daltemex\Moxie", false);
    }
}
