/*
 * Checks how the session builds PowerShell argument lines and runs a script, reaching the session
 * type only through reflection. The run test puts a shell script named powershell first on PATH
 * and makes its folder the working folder. It then creates a session from a script path and an
 * argument string and subscribes to the error and output events. Finally it calls ExecuteCommand
 * and checks the returned thumbprint, the event texts, the command line the fake received and the
 * error log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using DPServerAuthConfig.ViewModel;
using Xunit;

/// <summary>
/// PowerShell and the product's scripts are not on these machines. The run of a script is
/// tested with a "powershell" of the test's own on PATH that prints what the real script prints.
/// </summary>
public class PowershellSessionTests
{
    /// <summary>
    /// The type is looked up by name, so renaming it or its members shows up as a run-time failure
    /// here, not a build error.
    /// </summary>
    private static readonly Type Session = typeof(ClientRecordModel).Assembly.GetType("DPServerAuthConfig.PowershellSession");

    [Fact]
    public void RemoveCommandLineQuotesEachValue()
    {
        var record = new ClientRecordModel { FriendlyName = "Kiosk \"7\"", Thumbprint = "AB12" };
        string args = (string)Session.GetMethod("BuildRemoveClientRecordCommandArguments").Invoke(null, new object[] { record, @"C:\Data\" });
        // Each value is quoted. Inner quotes become \" and the path's trailing backslash is
        // doubled, so it does not escape the closing quote.
        Assert.Equal(" -friendlyName \"Kiosk \\\"7\\\"\" -thumbprint \"AB12\" -thumbprintFilePath \"C:\\Data\\\\\"", args);
    }

    [Fact]
    public void ScriptRunReturnsThePrintedThumbprintAndReportsProblems()
    {
        string folder = Path.Combine(Path.GetTempPath(), "dpsauth-ps-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        string oldPath = Environment.GetEnvironmentVariable("PATH");
        string oldDir = Environment.CurrentDirectory;
        try
        {
            string fake = Path.Combine(folder, "powershell");
            // The fake saves its arguments to args.txt and prints a thumbprint line and a
            // tool:-prefixed line on standard output. It also prints one line on standard error.
            File.WriteAllText(fake, "#!/bin/sh\necho \"$@\" > \"$(dirname \"$0\")/args.txt\"\necho \"-thumbprint 11AA22BB\"\necho \"tool:certificate store is read-only\"\necho \"access denied\" >&2\n");
            Assert.Equal(0, System.Diagnostics.Process.Start("chmod", "+x \"" + fake + "\"").WaitForExitAndCode());
            // The colon is the Unix PATH separator, and putting the fake folder first makes it win
            // over any other powershell.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + oldPath);
            Environment.CurrentDirectory = folder;

            object session = Activator.CreateInstance(Session, BindingFlags.Public | BindingFlags.Instance, null,
                new object[] { Path.Combine(folder, "GenerateCertificate.ps1"), " -friendlyName \"x\"" }, null);
            var errors = new List<string>();
            var infos = new List<string>();
            Session.GetEvent("ErrorOccurred").AddEventHandler(session, new EventHandler<DPServerAuthConfig.PowershellOutputErrorArgs>((s, e) => errors.Add(e.Errors)));
            Session.GetEvent("OutputOccurred").AddEventHandler(session, new EventHandler<DPServerAuthConfig.PowershellOutputErrorArgs>((s, e) => infos.Add(e.Errors)));

            string thumbprint = (string)Session.GetMethod("ExecuteCommand").Invoke(session, null);

            // Only the text after -thumbprint is returned. The tool: line reaches OutputOccurred
            // with its prefix removed, and both event texts end with Environment.NewLine.
            Assert.Equal("11AA22BB", thumbprint);
            Assert.Equal(new[] { "certificate store is read-only" + Environment.NewLine }, infos);
            Assert.Equal(new[] { "access denied" + Environment.NewLine }, errors);
            // Fixed execution flags and -FILE with the script path come before the given
            // arguments. The quotes around x are gone because the shell parsed them.
            Assert.Equal("-ExecutionPolicy Unrestricted -NoLogo -NonInteractive -FILE " + Path.Combine(folder, "GenerateCertificate.ps1") + " -friendlyName x",
                File.ReadAllText(Path.Combine(folder, "args.txt")).Trim());
            // The error text is logged to error.log in the working folder.
            Assert.Equal("access denied" + Environment.NewLine, File.ReadAllText(Path.Combine(folder, "error.log")));
        }
        finally
        {
            // PATH and the working folder are process-wide, so they are restored even when an
            // assertion fails.
            Environment.CurrentDirectory = oldDir;
            Environment.SetEnvironmentVariable("PATH", oldPath);
            Directory.Delete(folder, true);
        }
    }
}

static class ProcessExtensions
{
    /// <summary>
    /// Waits for the process and returns its exit code, which is used to check that chmod
    /// succeeded.
    /// </summary>
    public static int WaitForExitAndCode(this System.Diagnostics.Process process)
    {
        process.WaitForExit();
        return process.ExitCode;
    }
}
