/*
 * Group tree membership: an item's Id, its parent's Id, a group flag and child items.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.MapBuilder.Controls
{
    internal interface IGroupable
    {
        Guid Id { get; }
        Guid ParentId { get; set; }
        Boolean IsGroup {get; set;}
        IList<IGroupable> Children {get; set;}
    }
}
