/*
 * Tests the cell-location model. DataPipeCell parses and formats two notations: a sheet-qualified
 * form with column letters and a row, and a numeric S-R-C form. CellRange builds ranges either
 * from text or from numbers. DataPipeLocal keeps one shared static store of cells keyed by
 * position, so its tests clear it before they begin.
 */
using System;
using System.Linq;
using Daltemex.QuickLink.DataPipe.Model;
using Xunit;

public class DataPipeCellTests
{
    [Fact]
    public void UserInterfaceLocationIsParsedAndFormatted()
    {
        // A named sheet before the exclamation mark gives Sheet -1, while a numeric prefix such as
        // 3 gives sheet 3. Lower-case letters are accepted: ab is 1×26+2 = 28.
        var cell = new DataPipeCell("Sheet1!ab12", CellLocationType.UserInterfaceCellLocation);
        Assert.Equal(-1, cell.Sheet);
        Assert.Equal(28, cell.Column);
        Assert.Equal(12, cell.Row);
        // Formatting leaves out the sheet and writes the column letters in upper case.
        Assert.Equal("AB12", cell.ToString(CellLocationType.UserInterfaceCellLocation));

        Assert.Equal(3, new DataPipeCell("3!A1", CellLocationType.UserInterfaceCellLocation).Sheet);
    }

    [Fact]
    public void DataPipeLocationIsParsedAndFormatted()
    {
        // S, R and C prefix the sheet, row and column, in that order.
        var cell = new DataPipeCell("S2R15C4", CellLocationType.DataPipeCellLocation);
        Assert.Equal(2, cell.Sheet);
        Assert.Equal(15, cell.Row);
        Assert.Equal(4, cell.Column);
        Assert.Equal("S2R15C4", cell.ToString(CellLocationType.DataPipeCellLocation));
    }

    [Fact]
    public void TryParseTellsTheNotation()
    {
        CellLocationType type;
        Assert.True(DataPipeCell.TryParse("s1r1c1", out type));
        Assert.Equal(CellLocationType.DataPipeCellLocation, type);
        Assert.True(DataPipeCell.TryParse("Prices!B7", out type));
        Assert.Equal(CellLocationType.UserInterfaceCellLocation, type);
        // Text without a sheet prefix matches neither notation, so TryParse returns false. An
        // empty string throws ArgumentNullException instead.
        Assert.False(DataPipeCell.TryParse("B7", out type));
        Assert.Throws<ArgumentNullException>(() => DataPipeCell.TryParse("", out type));
    }

    [Fact]
    public void LocationOutsideThePatternIsRejected()
    {
        var ui = CellLocationType.UserInterfaceCellLocation;
        // Row 0, three column letters and a four-digit row are all rejected, as is sheet-qualified
        // text parsed as the numeric notation. A null location throws ArgumentNullException.
        Assert.Throws<InvalidOperationException>(() => new DataPipeCell("Sheet1!A0", ui));
        Assert.Throws<InvalidOperationException>(() => new DataPipeCell("Sheet1!ABC1", ui));
        Assert.Throws<InvalidOperationException>(() => new DataPipeCell("Sheet1!A1000", ui));
        Assert.Throws<InvalidOperationException>(() => new DataPipeCell("Sheet1!A1", CellLocationType.DataPipeCellLocation));
        Assert.Throws<ArgumentNullException>(() => new DataPipeCell(null, ui));
    }

    [Fact]
    public void ColumnLettersAndNumbersConvertBothWays()
    {
        var cell = new DataPipeCell();
        // The pairs follow bijective base 26: AA is 26+1 = 27 and ZZ is 26×26+26 = 702.
        foreach (var pair in new[] { Tuple.Create("A", 1), Tuple.Create("Z", 26), Tuple.Create("AA", 27), Tuple.Create("AB", 28), Tuple.Create("ZZ", 702) })
        {
            Assert.Equal(pair.Item2, cell.ColumnToNumber(pair.Item1));
            Assert.Equal(pair.Item1, cell.NumberToColumn(pair.Item2));
        }
        // Digits in the column text throw ArgumentException. Column 0 has no letters and throws
        // ArgumentOutOfRangeException.
        Assert.Throws<ArgumentException>(() => cell.ColumnToNumber("A1"));
        Assert.Throws<ArgumentOutOfRangeException>(() => cell.NumberToColumn(0));
    }
}

public class CellRangeTests
{
    [Fact]
    public void UserInterfaceRangeIsParsedAndFormatted()
    {
        var range = new CellRange("Sheet1!A1:B2");
        Assert.Equal(1, range.Start.Column);
        Assert.Equal(2, range.End.Column);
        Assert.Equal(2, range.End.Row);
        Assert.Equal("Sheet1!A1:B2", range.GetUserInterfaceRange(false, "Sheet1"));
    }

    [Fact]
    public void SingleCellRangeRepeatsOnlyWhenExtended()
    {
        var range = new CellRange("Sheet1!C4");
        // A single cell makes Start and End the same object, so changing one also changes the
        // other.
        Assert.Same(range.Start, range.End);
        Assert.Equal("Prices!C4", range.GetUserInterfaceRange(false, "Prices"));
        // With the extend flag, a single cell is written as a one-cell range. In both forms the
        // sheet name is the one passed in, not the one parsed.
        Assert.Equal("Prices!C4:C4", range.GetUserInterfaceRange(true, "Prices"));
    }

    [Fact]
    public void NumericRangeIsFormattedInBothNotations()
    {
        // 2 and 3 give B3, and 27 and 10 give AA10, so the arguments run start column, start row,
        // end column, end row, then sheet.
        Assert.Equal("Data!B3:AA10", new CellRange(2, 3, 27, 10, 1).GetUserInterfaceRange(false, "Data"));

        // Column 3, row 2 and sheet 1 yield S1R2C3, which TryParse then recognises as the numeric
        // notation.
        string dataPipe = new CellRange(3, 2, 1).GetDataPipeRange(false);
        Assert.Equal("S1R2C3", dataPipe);
        CellLocationType type;
        Assert.True(DataPipeCell.TryParse(dataPipe, out type));
        Assert.Equal(CellLocationType.DataPipeCellLocation, type);
    }

    [Fact]
    public void EmptyRangeIsRejected()
    {
        Assert.Throws<ArgumentNullException>(() => new CellRange(""));
    }
}

public class DataPipeLocalTests
{
    [Fact]
    public void CellsAreStoredOncePerPosition()
    {
        DataPipeLocal.RemoveAllDataPipeCell();
        DataPipeLocal.AddDataPipeCell(new DataPipeCell(1, 2, 3, "old"));
        DataPipeLocal.AddDataPipeCell(new DataPipeCell(1, 2, 4, "other"));
        // This cell has the same position as the first one, so its value replaces the old one and
        // the count stays at two. The third constructor argument is the column.
        DataPipeLocal.AddDataPipeCell(new DataPipeCell(1, 2, 3, "new"));

        var cells = DataPipeLocal.DataPipeCellCollection.ToList();
        Assert.Equal(2, cells.Count);
        Assert.Equal("new", cells.Single(c => c.Column == 3).Value);

        DataPipeLocal.RemoveAllDataPipeCell();
        Assert.Empty(DataPipeLocal.DataPipeCellCollection);
        // A null cell throws ArgumentNullException.
        Assert.Throws<ArgumentNullException>(() => DataPipeLocal.AddDataPipeCell(null));
    }

    [Fact]
    public void CollectionIsASnapshot()
    {
        DataPipeLocal.RemoveAllDataPipeCell();
        DataPipeLocal.AddDataPipeCell(new DataPipeCell(1, 1, 1, "a"));
        // The property returns a copy, so clearing the store afterwards leaves the snapshot with
        // its one cell.
        var snapshot = DataPipeLocal.DataPipeCellCollection;
        DataPipeLocal.RemoveAllDataPipeCell();
        Assert.Single(snapshot);
    }
}
