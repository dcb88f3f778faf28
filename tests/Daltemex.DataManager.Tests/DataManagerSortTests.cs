/*
 * Checks that BackboneMetadataComparer sorts items by a user metadata field whose values mix whole
 * and decimal numbers, once ascending and once descending.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Daltemex.Data;
using Xunit;

namespace Daltemex.DataManager.Tests
{
    /// <summary>The order the Data Manager's list gives items by their user metadata.</summary>
    public sealed class DataManagerSortTests
    {
        /// <summary>
        /// Builds an item with an empty string value and a single "Size" user metadata field
        /// holding the boxed size, which may be int or double.
        /// </summary>
        private static BackboneDataItem Item(string name, object size)
        {
            var item = new BackboneDataItem(name, string.Empty, BackboneDataType.StringDataType);
            item.UserMetadata.Add("Size", new MetaDataField("Size", size));
            return item;
        }

        [Fact]
        public void MetadataSort_OfAFieldHoldingWholeAndDecimalNumbers_OrdersItInBothDirections()
        {
            foreach (var direction in new[] { ListSortDirection.Ascending, ListSortDirection.Descending })
            {
                var items = new object[] { Item("a", 5), Item("b", 2.5), Item("c", 3) };
                // The sizes 5, 2.5 and 3 must compare by numeric value across types. Ascending
                // gives b (2.5), c (3), a (5), and descending gives the reverse.
                Array.Sort(items, new BackboneMetadataComparer(new Dictionary<string, ListSortDirection?> { { "Size", direction } }));
                var names = items.Cast<BackboneDataItem>().Select(i => i.Name);
                Assert.Equal(direction == ListSortDirection.Ascending ? new[] { "b", "c", "a" } : new[] { "a", "c", "b" }, names);
            }
        }
    }
}
