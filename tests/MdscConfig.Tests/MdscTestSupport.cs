using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Daltemex.Backbone;
using Daltemex.Backbone.Common;

/// <summary>
/// A registry (MONO_REGISTRY_PATH, read before the first registry access) and a data server
/// folder of this run: the MDSC program keeps the data server's database under the machine's
/// data folder (CommonApplicationData, under Mono /usr/share), which is removed afterwards when
/// this run made it.
/// </summary>
public abstract class MdscTestSupport : IDisposable
{
    protected static readonly string Registry = Path.Combine(Path.GetTempPath(), "mdsc-registry-" + Guid.NewGuid().ToString("N"));
    private static readonly string Daltemex = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Daltemex");
    private readonly bool _CreatedDaltemex = !Directory.Exists(Daltemex);

    static MdscTestSupport()
    {
        Directory.CreateDirectory(Registry);
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Registry);
    }

    /// <summary>
    /// A value under HKLM\SOFTWARE\Daltemex\Moxie as the MDSC process wrote it, read from Mono's
    /// registry files (this process would answer from the keys it already holds).
    /// </summary>
    protected static string RegistryValue(string key, string name)
    {
        var file = Path.Combine(Registry, "LocalMachine", "software", "daltemex", "moxie", key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
        if (!File.Exists(file))
        {
            return null;
        }
        foreach (var value in System.Xml.Linq.XElement.Load(file).Elements("value"))
        {
            if ((string)value.Attribute("name") == name)
            {
                return value.Value;
            }
        }
        return null;
    }

    protected static string MdscExe
    {
        get { return Path.Combine(Path.GetDirectoryName(typeof(MdscTestSupport).Assembly.Location), "MdscConfig.exe"); }
    }

    /// <summary>The data server's database file as the MDSC program finds it.</summary>
    protected static string DatabaseFile
    {
        get
        {
            var personal = TelvidorBackboneCommon.GetPersonalFolder(Assembly.LoadFrom(MdscExe));
            return TelvidorDataSQLite.LocalPath(personal.Substring(0, personal.ToLower().IndexOf(@"\mdsc")) + @"\DataServer\Backbone.db");
        }
    }

    /// <summary>Creates the database with one folder holding one item, and an item of a folder that is gone.</summary>
    protected static void CreateDatabase(params string[] statements)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(DatabaseFile));
        using (var data = new TelvidorDataSQLite(false, DatabaseTypeEnum.LocalSqlCe, "", "", "", Path.GetDirectoryName(DatabaseFile), "Backbone.db", 0, true, false, new TelvidorBackboneCommon(), false))
        {
            data.Open();
            foreach (var sql in statements)
            {
                using (var command = data.SQLiteCache.DatabaseProvider.Connection.CreateCommand())
                {
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }
        }
        System.Data.SQLite.SQLiteConnection.ClearAllPools();
    }

    protected static string Run(string settingsFile)
    {
        var start = new ProcessStartInfo("mono", "\"" + MdscExe + "\" \"" + settingsFile + "\"")
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            RedirectStandardError = true
        };
        start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Registry;
        start.EnvironmentVariables["MONO_IOMAP"] = "all";
        using (var process = Process.Start(start))
        {
            var output = process.StandardOutput.ReadToEndAsync();
            var error = process.StandardError.ReadToEndAsync();
            if (!process.WaitForExit(120000))
            {
                process.Kill();
                throw new TimeoutException("MdscConfig did not end: " + output.Result);
            }
            return output.Result + error.Result;
        }
    }

    public virtual void Dispose()
    {
        var folder = Path.GetDirectoryName(DatabaseFile);
        if (_CreatedDaltemex && Directory.Exists(Daltemex))
        {
            Directory.Delete(Daltemex, true);
        }
        else if (Directory.Exists(folder))
        {
            Directory.Delete(folder, true);
        }
    }
}
