/*
 * Checks Silent's command-line handling and the TelvidorServices helpers without touching a real
 * service: help output is captured from the console, options are matched token by token, service
 * names are mapped to executables, and stop failures are collected for each service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CleanSweep;
using Xunit;

public class SilentTests
{
    [Fact]
    public void HelpPrintsTheOptionsAndStopsBeforeAnythingElse()
    {
        // Console.Out is swapped for a StringWriter and restored in finally, so later code writes
        // to the real console even if Execute throws.
        var old = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            // "/c" beside "/?" does not run: help ends the run before services are listed,
            // which under Mono would throw.
            Silent.Execute(new[] { "/c", "/?" });
        }
        finally
        {
            Console.SetOut(old);
        }
        string text = output.ToString();
        Assert.StartsWith("Daltemex Moxie CleanSweep", text);
        // The expected help text holds the literal characters "/t" as separators, not tab
        // characters.
        Assert.Contains("/t c /t Clean all databases, queues and restart services", text);
        Assert.Contains("/t x /t Stop all services", text);
    }

    [Fact]
    public void OptionsMatchWholeTokensIgnoringCase()
    {
        // An option counts only with a "/" prefix and as the whole token. Case is ignored, so "/X"
        // matches "x" while "-x" and "/xq" do not. Null arguments give false instead of throwing.
        Assert.True(Silent.CheckOption(new[] { "/X" }, "x"));
        Assert.False(Silent.CheckOption(new[] { "-x" }, "x"));
        Assert.False(Silent.CheckOption(new[] { "/xq" }, "x"));
        Assert.True(Silent.IsSilent(new[] { "/c", "/Q" }));
        Assert.False(Silent.IsSilent(null));
    }

    [Fact]
    public void ServiceNamesMapToTheirExecutablesInFixedOrder()
    {
        var exes = new List<string>();
        // The output follows a fixed order, not the input order. The lower-case "daltemex moxie
        // agent" still maps, and "unknown" adds nothing.
        new TelvidorServices().FindAllServiceExecutables(
            new List<string> { "Daltemex Moxie Log Server", "unknown", "daltemex moxie agent", "Daltemex Moxie Data Proxy" }, ref exes);
        Assert.Equal(new[] { "Agent.exe", "DataProxy.exe", "Daltemex Moxie Log Server.exe" }, exes);
    }

    [Fact]
    public void EachServiceThatFailsToStopIsReportedAndTheRestAreTried()
    {
        List<string> stopped = null, errors = null;
        // Both lists start null. Each failure adds "name : …" in input order, so the second
        // service is still tried after the first fails.
        new TelvidorServices().StopServices(new List<string> { "No Such Service A", "No Such Service B" }, ref stopped, ref errors);
        Assert.Empty(stopped);
        Assert.Equal(2, errors.Count);
        Assert.StartsWith("No Such Service A : ", errors[0]);
        Assert.StartsWith("No Such Service B : ", errors[1]);
    }
}
