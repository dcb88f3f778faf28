/*
 * Checks how an IReport command line is split into a processing type and a dictionary of
 * /name:value options, and how ReportOptions and RestartOptions then read that dictionary. Each
 * test first calls TryExtractFromCommandLine and then passes args.Arguments to an
 * ExtractFromDictionary method, so option reading only sees what the first step split out.
 */
using Daltemex.ErrorHandling.IReport;
using Xunit;

public class StartupArgumentsTests
{
    [Fact]
    public void RestartOfServiceTakesServiceNameAsProcessPath()
    {
        // As 075's IReport.RestartService writes it.
        Assert.True(ProcessStartupArguments.TryExtractFromCommandLine("\"C:\\Tools\\ireport.exe\" RESTART /service:\"Moxie Player\" /args:\"a b\"", out var args));
        Assert.Equal(ProcessingType.Restart, args.ProcessingType);

        var restart = RestartOptions.ExtractFromDictionary(args.Arguments);
        Assert.Equal("Moxie Player", restart.ServiceName);
        // Only /service was given, yet ProcessPath also reads back the service name, and AreValid
        // passes with neither a pid nor a path supplied.
        Assert.Equal("Moxie Player", restart.ProcessPath);
        Assert.Equal("a b", restart.RestartArgs);
        Assert.True(restart.AreValid());
    }

    [Fact]
    public void FlagsWithoutValueAreTrueAndBadNumbersDefault()
    {
        // The lower-case "report" is accepted here and the upper-case RESTART in the first test.
        // /silent has no colon and reads as true.
        Assert.True(ProcessStartupArguments.TryExtractFromCommandLine("\"ireport.exe\" report /error:\"C:\\e.xml\" /pid:abc /silent", out var args));

        Assert.True(ReportOptions.ExtractFromDictionary(args.Arguments).Silent);
        var restart = RestartOptions.ExtractFromDictionary(args.Arguments);
        // /pid:abc does not parse as a number, so ProcessID is left at 0.
        Assert.Equal(0, restart.ProcessID);
        Assert.False(restart.AreValid());
    }

    [Theory]
    [InlineData("ireport.exe report /error:\"C:\\e.xml\"")]   // program path not quoted
    [InlineData("\"ireport.exe\" report")]                    // no options
    [InlineData("\"ireport.exe\" upload /error:\"C:\\e.xml\"")] // unknown type
    [InlineData("")]
    public void RejectedCommandLines(string commandLine)
    {
        // Each rejected line, the empty one included, leaves args null rather than partly filled.
        Assert.False(ProcessStartupArguments.TryExtractFromCommandLine(commandLine, out var args));
        Assert.Null(args);
    }
}
