using System.Collections.Generic;
using System.Collections.Specialized;
using DevComponents.WPF.Controls;
using Xunit;

public class DeferableObservableCollectionTests
{
    [Fact]
    public void DeferredChangesGoOutOnDisposeAsOneNotice()
    {
        var items = new DeferableObservableCollection<int>();
        var notices = new List<NotifyCollectionChangedAction>();
        items.CollectionChanged += (s, e) => notices.Add(e.Action);

        using (items.DeferCollectionChanged())
        {
            items.Add(1);
            items.Add(2);
            items.Remove(1);
            Assert.Empty(notices);
        }
        Assert.Equal("Reset", string.Join(",", notices));

        // A single change is sent as it is, and once the scope is closed changes go out at once.
        using (items.DeferCollectionChanged())
            items.Add(3);
        items.Add(4);
        Assert.Equal("Reset,Add,Add", string.Join(",", notices));
        Assert.Equal(new[] { 2, 3, 4 }, items);
    }
}
