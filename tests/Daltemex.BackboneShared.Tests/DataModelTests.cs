/*
 * Checks DataItem and DataFolder rules: which values CopyItemValues carries across, when the Dirty
 * flag is raised, that ExactClone keeps a clean state, and how CreateNewFolder links a child to
 * its parent.
 */
using Daltemex.BackboneShared;
using Xunit;

/// <summary>Data-server items and folders: change tracking and the copy rules the server uses.</summary>
public class DataModelTests
{
    [Fact]
    public void CopyKeepsAFileItemsValueUnlessTheFileIsUpdated()
    {
        var source = new DataItem { Name = "Logo", DataType = (int)mtnDaltemex.ComData.DataType.File, Value = "Cache|logo-v2.png" };
        var target = new DataItem { DataType = (int)mtnDaltemex.ComData.DataType.File, Value = "Cache|logo-v1.png" };

        // With the third argument false, a file item keeps its own value while the name is still
        // copied. With true, the source's file value is taken.
        DataItem.CopyItemValues(source, target, false, false);
        Assert.Equal("Logo", target.Name);
        Assert.Equal("Cache|logo-v1.png", target.Value);

        DataItem.CopyItemValues(source, target, true, false);
        Assert.Equal("Cache|logo-v2.png", target.Value);

        // A non-file item takes the source value even with both flags false.
        var text = new DataItem { Value = "old" };
        DataItem.CopyItemValues(new DataItem { Value = "new" }, text, false, false);
        Assert.Equal("new", text.Value);
    }

    [Fact]
    public void ItemsTurnDirtyOnlyOnARealChange()
    {
        var item = new DataItem();
        Assert.False(item.Dirty);
        item.Id = -1;
        Assert.False(item.Dirty);
        item.Id = 5;
        Assert.True(item.Dirty);

        var folder = new DataFolder { Name = "Reports" };
        folder.Dirty = false;
        // Changing only the case does not mark the folder dirty, so names are compared without
        // regard to case.
        folder.Name = "REPORTS";
        Assert.False(folder.Dirty);
    }

    [Fact]
    public void ExactCloneOfACleanItemIsClean()
    {
        var source = new DataItem { Name = "Price", Value = "12.5", Owner = "ds1" };
        // The initializer sets properties through their setters, so the flag is cleared here, and
        // the clone must come out clean as well.
        source.Dirty = false;

        var clone = DataItem.ExactClone(source);
        Assert.Equal("12.5", clone.Value);
        Assert.False(clone.Dirty);
    }

    [Fact]
    public void NewFolderIsLinkedToItsParent()
    {
        var parent = new DataFolder { Id = 8, Guid = System.Guid.NewGuid().ToString() };
        var child = DataFolder.CreateNewFolder(parent, "Child");

        Assert.Equal(8, child.Parent);
        Assert.Equal(parent.Guid, child.ParentGuid);
        Assert.Equal(System.Guid.Parse(child.Guid), child.GuidAsGuid);
    }
}
