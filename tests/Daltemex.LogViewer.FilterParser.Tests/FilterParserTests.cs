/*
 * Loads saved filter sets through FilterXMLParser.TryLoad and checks the Filter objects it builds:
 * their bound type, restriction and bounds. It also checks how FitsFilter(string) judges a field's
 * text according to the filter's Type. A loaded set is read back with GetLimit and GetFilters. A
 * row passes the set when every filter passes its own field's text, which the first test checks by
 * pairing filters and texts by index.
 */
using System.Linq;
using Daltemex.Common;
using Daltemex.LogViewer.FilterParser;
using Xunit;

/// <summary>
/// The log viewer's saved filter sets. Filter.FitsFilter(LogListStructure) picks a row's field
/// (through the WPF converters for Event/PlayerMetadata fields) and hands its text to
/// Filter.FitsFilter(string); PresentationFramework does not load on Mono, so the rows are judged
/// here through FitsFilter(string) with the field texts a row carries.
/// </summary>
public class FilterParserTests
{
    /// <summary>
    /// The three filters give one bound kind each: LowerBounds with UpperBounds makes a range,
    /// LowerBounds alone a single bound, and Item elements a list of choices. The Restriction "
    /// contains " has spaces and lower case, yet it loads as Contains.
    /// </summary>
    private const string SavedSet =
        "<Filters Limit=\"250\">" +
        "<Filter Field=\"IncidentDateTime\" FullName=\"Incident date\" Type=\"date\" Restriction=\"IsInRange\" Table=\"\" LowerBounds=\"2024-01-01\" UpperBounds=\"2024-01-31\"/>" +
        "<Filter Field=\"Sender.FriendlyName\" FullName=\"Sender\" Type=\"string\" Restriction=\" contains \" Table=\"\" LowerBounds=\"Lobby\"/>" +
        "<Filter Field=\"Severity\" FullName=\"Severity\" Type=\"choice\" Restriction=\"Contains\" Table=\"Event\"><Item>Error</Item><Item>Warning</Item></Filter>" +
        "</Filters>";

    [Fact]
    public void RowsPassOnlyWhenEveryLoadedFilterPasses()
    {
        var parser = new FilterXMLParser();
        Assert.True(parser.TryLoad(SavedSet));
        Assert.Equal(250, parser.GetLimit());

        var filters = parser.GetFilters();
        Assert.Equal(new[] { BoundTypeEnum.Range, BoundTypeEnum.Single, BoundTypeEnum.Multiple }, filters.Select(f => f.BoundType).ToArray());
        Assert.Equal(FilterEvaluateEnum.Contains, filters[1].Restriction);
        Assert.Equal(new[] { "Error", "Warning" }, filters[2].Bounds);

        // The texts pair with the filters by index. 15 January at 09:30 falls within January 2024
        // even with a time of day. "Lobby Screen 2" contains "Lobby", and "Info,Error" holds the
        // choice Error. In the failing set only the date, 1 February, is outside the range, and
        // that alone fails the row.
        string[] passing = { "2024-01-15 09:30:00", "Lobby Screen 2", "Info,Error" };
        string[] failing = { "2024-02-01", "Lobby Screen 2", "Info,Error" };
        Assert.True(filters.Select((f, i) => f.FitsFilter(passing[i])).All(x => x));
        Assert.False(filters.Select((f, i) => f.FitsFilter(failing[i])).All(x => x));
        Assert.False(filters[1].FitsFilter("Kiosk"));
        // With a space after the comma the text no longer matches a choice, so the choices are
        // compared against the comma-separated parts as they stand.
        Assert.False(filters[2].FitsFilter("Info, Error"));
    }

    [Fact]
    public void AFilterSetWithoutFiltersPassesEveryRow()
    {
        var parser = new FilterXMLParser();
        Assert.True(parser.TryLoad("<Filters Limit=\"5\"/>"));
        // With no Filter elements the parser passes a row, here a LogListStructure with only
        // LogType set.
        Assert.True(parser.FitsFilter(new LogListStructure { LogType = "Event" }));
    }

    [Fact]
    public void BrokenSetsFailToLoad()
    {
        var parser = new FilterXMLParser();
        // An unclosed root fails to load, and so does a Filter element that has no attributes.
        Assert.False(parser.TryLoad("<Filters Limit=\"5\">"));
        Assert.False(parser.TryLoad("<Filters><Filter/></Filters>"));

        // A filter without FullName takes its Field as the full name.
        Assert.True(parser.TryLoad("<Filters Limit=\"1\">" +
            "<Filter Field=\"LogType\" FullName=\"Type\" Type=\"string\" Restriction=\"Is\" Table=\"\" LowerBounds=\"Error\"/>" +
            "<Filter Field=\"LogType\" Type=\"string\" Restriction=\"Is\" Table=\"\" LowerBounds=\"Error\"/></Filters>"));
        Assert.Equal(new[] { "Type", "LogType" }, parser.GetFilters().Select(f => f.FullName).ToArray());
    }

    private static Filter NewFilter(string type, FilterEvaluateEnum restriction, params string[] bounds)
    {
        // Builds a filter without the parser, so the tests below set Type, Restriction and Bounds
        // directly.
        return new Filter { Type = type, Restriction = restriction, Bounds = bounds.ToList() };
    }

    [Fact]
    public void DatesAndTimesCompareInTheirOwnFormats()
    {
        Assert.True(NewFilter("time", FilterEvaluateEnum.IsGreaterThan, "08:00:00").FitsFilter("09:15:00"));
        // Time texts must have the full hh:mm:ss form. "9:15" fails against "08:00:00" although
        // 9:15 is later.
        Assert.False(NewFilter("time", FilterEvaluateEnum.IsGreaterThan, "08:00:00").FitsFilter("9:15"));
        // A date filter compares only the date part, so 23:59 on 5 March is still 2024-03-05. A
        // datetime text without seconds does not match.
        Assert.True(NewFilter("date", FilterEvaluateEnum.Is, "2024-03-05").FitsFilter("2024-03-05 23:59:00"));
        Assert.False(NewFilter("datetime", FilterEvaluateEnum.Is, "2024-03-05 10:00:00").FitsFilter("2024-03-05 10:00"));
        // Two and a half minutes lies within the range of one to five minutes.
        Assert.True(NewFilter("timespan", FilterEvaluateEnum.IsInRange, "00:01:00", "00:05:00").FitsFilter("00:02:30"));
    }

    [Fact]
    public void NumbersCompareAndAnUnreadableBoundMatchesEverything()
    {
        // Numbers compare by value: 11 is greater than 10, and 6 lies outside 1 to 5. When either
        // the field text ("x") or the bound ("not a number") cannot be read as a number, the
        // filter passes.
        Assert.True(NewFilter("integer", FilterEvaluateEnum.IsGreaterThan, "10").FitsFilter("11"));
        Assert.False(NewFilter("integer", FilterEvaluateEnum.IsInRange, "1", "5").FitsFilter("6"));
        Assert.True(NewFilter("double", FilterEvaluateEnum.IsLessThan, "2.5").FitsFilter("x"));
        Assert.True(NewFilter("long", FilterEvaluateEnum.Is, "not a number").FitsFilter("123"));
    }

    [Fact]
    public void TextAndFlagsCompareIgnoringCase()
    {
        // String comparisons ignore case, so "ERROR 42" starts with "Err". A bound longer than the
        // text cannot match.
        Assert.True(NewFilter("string", FilterEvaluateEnum.StartsWith, "Err").FitsFilter("ERROR 42"));
        Assert.False(NewFilter("string", FilterEvaluateEnum.StartsWith, "Error").FitsFilter("Err"));
        Assert.True(NewFilter("string", FilterEvaluateEnum.EndsWith, "42").FitsFilter("error 42"));
        // IsIn passes for "Warn" although only "warning" is listed, so part of a listed choice is
        // enough.
        Assert.True(NewFilter("string", FilterEvaluateEnum.IsIn, "error,warning").FitsFilter("Warn"));
        // String filters do not order text: IsGreaterThan fails for "b" against "a".
        Assert.False(NewFilter("string", FilterEvaluateEnum.IsGreaterThan, "a").FitsFilter("b"));
        // An empty text counts as false for a bool filter. "no" counts as false too, so IsNot
        // false fails for it.
        Assert.True(NewFilter("bool", FilterEvaluateEnum.Is, "false").FitsFilter(""));
        Assert.False(NewFilter("bool", FilterEvaluateEnum.IsNot, "false").FitsFilter("no"));
        // GetEnumFromString trims and ignores case, so " isnot " reads as IsNot.
        Assert.Equal(FilterEvaluateEnum.IsNot, Filter.GetEnumFromString(" isnot ", FilterEvaluateEnum.Is));
        Assert.Equal(FilterEvaluateEnum.Is, Filter.GetEnumFromString("3", FilterEvaluateEnum.Is));
    }
}
