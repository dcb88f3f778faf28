using System.Linq;
using Daltemex.BackboneShared;
using Xunit;

/// <summary>
/// Spreadsheet cells: the text form a sheet's cells are kept in, and cell addresses. CellLocation
/// fills its shared column tables on first use without a lock, so the classes that touch cells
/// share one collection and never run at the same time.
/// </summary>
[Collection("CellLocation")]
public class CellTests
{
    [Fact]
    public void CollectionTextIsParsedBackIntoItsCells()
    {
        var cells = new TelvidorCellItemCollection();
        cells.Add(new TelvidorCellItem { Cell = "B12", IdType = 3, Value = "two\nlines" });
        cells.Add(new TelvidorCellItem { Cell = "AB2", IdType = 1, Value = "x" });
        cells.Add(new TelvidorCellItem { Cell = "C1", Value = "" });

        var parsed = TelvidorCellItemCollection.Parse(cells.ToString());

        // Empty cells are not written.
        Assert.Equal(new[] { "AB2", "B12" }, parsed.CellItems.Keys.OrderBy(k => k).ToArray());
        var b12 = parsed.FindCellItem("b12");
        Assert.Equal("two\nlines", b12.Value);
        Assert.Equal(3, b12.IdType);
        Assert.Equal(1, parsed.FindCellItem("AB2").IdType);
        Assert.Equal(TelvidorCellChangeState.Add, b12.StateChange);
    }

    [Fact]
    public void UnreadableOrEmptyTextGivesAnEmptyCollection()
    {
        Assert.Empty(TelvidorCellItemCollection.Parse("not a cell container").CellItems);
        Assert.Empty(TelvidorCellItemCollection.Parse(null).CellItems);
    }

    [Fact]
    public void AddingAnExistingCellModifiesIt()
    {
        var cells = new TelvidorCellItemCollection();
        cells.Add(new TelvidorCellItem { Cell = "A1", Value = "old" });
        cells.Add(new TelvidorCellItem { Cell = "A1", Value = "new" });

        var a1 = cells.FindCellItem("A1");
        Assert.Single(cells.CellItems);
        Assert.Equal("new", a1.Value);
        Assert.Equal(TelvidorCellChangeState.Modify, a1.StateChange);

        cells.EmptyAllValues();
        cells.DeleteEmptyCells();
        Assert.Empty(cells.CellItems);
    }

    [Theory]
    [InlineData("AB12", true, 12, 28, "AB12")]
    [InlineData("[Sheet1]C3", true, 3, 3, "C3")]
    [InlineData("12", false, -1, -1, "")]
    [InlineData("A1000", false, -1, -1, "")]
    public void CellAddressesParse(string text, bool ok, int row, int column, string back)
    {
        CellLocation location;
        Assert.Equal(ok, CellLocation.TryParse(text, out location));
        Assert.Equal(row, location.Row);
        Assert.Equal(column, location.Column);
        if (ok)
            Assert.Equal(back, location.ToString());
    }
}
