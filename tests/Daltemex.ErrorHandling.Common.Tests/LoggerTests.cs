/*
 * Checks Logger's trace output through CapturingListener, which records each trace event as
 * "type|message". Each test logs a unique marker and reads the last captured line containing it,
 * so lines left by other tests do not disturb the check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Daltemex.ErrorHandling.Common;
using Xunit;

/// <summary>Listener named in App.config for the "Daltemex.ErrorHandling" source.</summary>
public class CapturingListener : TraceListener
{
    /// <summary>
    /// Static and shared by all tests; every access locks it because trace calls may come from
    /// other threads.
    /// </summary>
    public static readonly List<string> Lines = new List<string>();
    /// <summary>
    /// Partial writes are ignored; only whole lines and trace events are recorded.
    /// </summary>
    public override void Write(string message) { }
    public override void WriteLine(string message) { lock (Lines) Lines.Add(message); }
    public override void TraceEvent(TraceEventCache eventCache, string source, TraceEventType eventType, int id, string message)
    {
        lock (Lines) Lines.Add(eventType + "|" + message);
    }
}

public class LoggerTests
{
    private static string LastLine(string marker)
    {
        lock (CapturingListener.Lines) return CapturingListener.Lines.Last(l => l.Contains(marker));
    }

    [Fact]
    public void LogMessageFormatsWithTimestampAndType()
    {
        Logger.LogMessage("started {0} of {1}", "msg-1", 3);
        // Expected shape is the event type, a bracketed timestamp of two-digit fields with
        // hundredths of a second, then the formatted text.
        Assert.Matches(@"^Information\|\[\d\d/\d\d/\d\d \d\d:\d\d:\d\d\.\d\d\] started msg-1 of 3$", LastLine("msg-1"));

        Logger.LogMessage(TraceEventType.Warning, "no args msg-2");
        Assert.StartsWith("Warning|", LastLine("msg-2"));
    }

    [Fact]
    public void LogExceptionWalksInnerExceptions()
    {
        Logger.LogException(new InvalidOperationException("outer-ex", new ArgumentException("inner-ex")));
        string line = LastLine("outer-ex");
        Assert.StartsWith("Critical|", line);
        Assert.Contains("inner-ex", line);
    }

    [Fact]
    public void BadFormatLogsOnlyTheFormatError()
    {
        // The format names {1} but gets one argument, so the test expects the "Unable to Log
        // message" line instead of the text.
        Logger.LogMessage("broken {1} msg-3", "one");
        string line = LastLine("Unable to Log message");
        Assert.DoesNotContain("msg-3", line);
    }

    [Fact]
    public void LogExceptionKeepsBracesInTheMessage()
    {
        // The test expects braces in an exception message to be logged as-is, not read as format
        // placeholders.
        Logger.LogException(new InvalidOperationException("bad item {id} msg-4"));
        Assert.StartsWith("Critical|", LastLine("msg-4"));
    }
}
