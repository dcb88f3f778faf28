/*
 * Exercises ListStructure's two text forms and its child operations. The line form is a "1" line,
 * a count line, then one GUID per line in the 32-digit N format, all ended by CR LF. The XML form
 * holds ChildGuid elements. TryParse recognises either form on read.
 */
using System;
using System.Linq;
using Daltemex.ListXml;
using Xunit;

public class ListStructureTests
{
    private static readonly Guid First = new Guid("0f8fad5b-d9cb-469f-a165-70867728950e");
    private static readonly Guid Second = new Guid("7c9e6679-7425-40de-944b-e07fc1f90ae7");

    /// <summary>
    /// Sorting makes each comparison independent of the order in which ItemChildren returns the
    /// children.
    /// </summary>
    private static Guid[] Children(ListStructure list)
    {
        return list.ItemChildren.Select(c => c.ChildGuid).OrderBy(g => g).ToArray();
    }

    private static ListStructure TwoChildren()
    {
        var list = new ListStructure();
        list.AddChild(First, "first");
        // Second is added through the string overload but reads back as the same GUID that the
        // Guid overload gives.
        list.AddChild(Second.ToString(), "second");
        return list;
    }

    [Fact]
    public void LineFormIsWrittenWithCrLfAndReadBack()
    {
        string text = TwoChildren().ToString();
        // The first six characters are the "1" line and the count 2, each ended by CR LF.
        Assert.Equal("1\r\n2\r\n", text.Substring(0, 6));
        Assert.Contains(First.ToString("N") + "\r\n", text);

        ListStructure copy;
        Assert.True(ListStructure.TryParse(text, out copy));
        Assert.Equal(Children(TwoChildren()), Children(copy));
    }

    [Fact]
    public void XmlFormIsWrittenAndRecognisedOnRead()
    {
        string xml = TwoChildren().ToXMLString();
        Assert.Contains("<ChildGuid>" + First + "</ChildGuid>", xml);
        Assert.Contains("<ChildGuid>" + Second + "</ChildGuid>", xml);

        ListStructure copy;
        Assert.True(ListStructure.TryParse(xml, out copy));
        Assert.Equal(Children(TwoChildren()), Children(copy));
    }

    [Fact]
    public void ChildrenAreAddedOnceAndDeleted()
    {
        var list = TwoChildren();
        // Adding a GUID that is already present leaves the count at 2, and ModifyChild returns
        // true for an existing child.
        list.AddChild(First, "again");
        Assert.Equal(2, list.ItemChildren.Count);
        Assert.True(list.ModifyChild(First, "x"));

        // DeleteChild takes the N form of the GUID here. Afterwards ModifyChild returns false for
        // the removed GUID.
        list.DeleteChild(First.ToString("N"));
        Assert.False(list.ChildExists(First));
        Assert.False(list.ModifyChild(First, "x"));
        Assert.True(list.ChildExists(Second, "second"));
    }

    [Fact]
    public void ItemChildrenIsACopyUntilAssigned()
    {
        var list = TwoChildren();
        var children = list.ItemChildren;
        // Each read of ItemChildren gives a separate list, so removing from it leaves the
        // structure at 2 children. Only assigning the list back replaces them.
        children.RemoveAt(0);
        Assert.Equal(2, list.ItemChildren.Count);

        list.ItemChildren = children;
        Assert.Single(list.ItemChildren);
    }

    [Fact]
    public void LineFormRejectsEmptyOrZeroCount()
    {
        ListStructure list;
        Assert.False(ListStructure.TryParse("", out list));
        Assert.Null(list);
        // A count of 0, a count that is not a number, and text with no line break after the first
        // line are all rejected.
        Assert.False(ListStructure.TryParse("1\r\n0\r\n", out list));
        Assert.False(ListStructure.TryParse("1\r\nmany\r\n" + First.ToString("N"), out list));
        Assert.False(ListStructure.TryParse("1", out list));
    }

    [Fact]
    public void LineFormSkipsBadAndMissingGuidLines()
    {
        ListStructure list;
        // The count 3 exceeds the GUID lines present, and "not-a-guid" cannot be parsed. Neither
        // fails the parse; they are passed over, which leaves only Second.
        Assert.True(ListStructure.TryParse("1\r\n3\r\nnot-a-guid\r\n" + Second.ToString("N"), out list));
        Assert.Equal(new[] { Second }, Children(list));
    }

    [Fact]
    public void LineFormKeepsARepeatedGuidOnce()
    {
        ListStructure list;
        string guid = First.ToString("N");
        // Two identical GUID lines under a count of 2 yield a single child.
        Assert.True(ListStructure.TryParse("1\r\n2\r\n" + guid + "\r\n" + guid, out list));
        Assert.Equal(new[] { First }, Children(list));
    }

    [Fact]
    public void UnreadableTextParsesToEmptyList()
    {
        // Unlike TryParse, Parse returns a list even for unrecognised XML or null, with no
        // children in it.
        Assert.Empty(new ListStructure().Parse("<NotAList/>").ItemChildren);
        Assert.Empty(new ListStructure().Parse(null).ItemChildren);
    }
}
