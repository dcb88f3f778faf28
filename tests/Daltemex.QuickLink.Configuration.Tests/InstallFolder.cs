using System;
using System.IO;
using Daltemex.QuickLink.DataAccess.ConnectionProvider;
using Microsoft.Win32;

/// <summary>
/// A QuickLink install folder in the temporary folder, recorded in the registry as the installer
/// records it (with a trailing separator). Under Mono the registry is a file tree; MONO_REGISTRY_PATH
/// points HKLM at a folder of this test run, read once before the first registry access.
/// </summary>
internal sealed class InstallFolder : IDisposable
{
    private const string QuickLinkKey = @"SOFTWARE\Daltemex\QuickLink";

    static InstallFolder()
    {
        string store = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "quicklink-registry-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(store);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", store);
    }

    public InstallFolder()
    {
        Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "quicklink-install-" + Guid.NewGuid().ToString("N")) + System.IO.Path.DirectorySeparatorChar;
        Directory.CreateDirectory(System.IO.Path.Combine(Path, "App_Data"));
        Registry.LocalMachine.DeleteSubKeyTree(QuickLinkKey, false);
        Set(QuickLinkKey, "InstallFolder", Path, RegistryValueKind.String);
    }

    public string Path { get; private set; }

    public static void Set(string key, string name, object value, RegistryValueKind kind)
    {
        using (var opened = Registry.LocalMachine.CreateSubKey(key))
        {
            opened.SetValue(name, value, kind);
        }
    }

    public string Folder(string name)
    {
        var folder = System.IO.Path.Combine(Path, name);
        Directory.CreateDirectory(folder);
        return folder;
    }

    public void Dispose()
    {
        SqlWrapper.Close();
        Directory.Delete(Path, true);
    }
}
