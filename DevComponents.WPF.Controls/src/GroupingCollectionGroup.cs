/*
 * A group of rows whose Items list is a read-only view over a deferring collection. Both update
 * methods run inside a deferral, so Items listeners see one notification per call. That
 * notification is either the single change's arguments or a Reset.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;

namespace DevComponents.WPF.Controls
{
    internal class GroupingCollectionGroup
    {
        readonly DeferableObservableCollection<object> _Items = new DeferableObservableCollection<object>();

        public GroupingCollectionGroup(string groupingPropertyName, object name, int level)
        {
            GroupingPropertyName = groupingPropertyName;
            Name = name;
            Level = level;
            Items = new ReadOnlyObservableCollection<object>(_Items);
        }

        public bool HasSubGroups{ get; internal set; }

        public int Level { get; private set; }
        public object Name { get; private set; }
        public string GroupingPropertyName { get; private set; }

        public object GroupedColumnHeader { get; set; }
        public ColumnDefinition GroupedColumn { get; internal set; }

        public ReadOnlyObservableCollection<object> Items { get; private set; }

        /// <summary>
        /// Brings _Items into the order of newItems with removals, inserts and moves rather than a
        /// rebuild. For example, [A,B,C] becomes [C,A,D]: B is removed, C is moved to 0, and D is
        /// inserted at 2.
        /// </summary>
        internal void UpdateItems(IList<object> newItems)
        {
            using (_Items.DeferCollectionChanged())
            {
                // 移除不在新項目中的既有項目
                var removeItems = _Items.Except(newItems).ToArray();

                foreach (var row in removeItems)
                {
                    _Items.Remove(row);
                }

                // 對於每個新項目
                var newItemIndex = 0;
                foreach (var newItem in newItems)
                {
                    // 取得項目在既有項目中的索引
                    var existingItemIndex = _Items.IndexOf(newItem);
                    if (existingItemIndex < 0)
                    {
                        // 並不存在,因此插入它
                        _Items.Insert(Math.Min(newItemIndex, _Items.Count), newItem);
                    }
                    else if (existingItemIndex != newItemIndex)
                    {
                        // 如果列的索引是錯誤的,那麼就移動它
                        _Items.Move(existingItemIndex, newItemIndex);
                    }

                    newItemIndex++;
                }
            }

        }

        internal void ReplaceItems(System.Collections.IEnumerable items)
        {
            // Clear and the Adds are batched into one Reset for listeners.
            using (_Items.DeferCollectionChanged())
            {
                _Items.Clear();
                foreach (var item in items)
                {
                    _Items.Add(item);
                }
            }
        }
    }
}
