/*
 * Describes a batch action: folder and item lists of objects, each with its own count property, a
 * parent guid, and an overwrite flag.
 */
using System;
using System.Collections.Generic;

namespace Daltemex.BackboneShared.TransportContainer
{
    public interface IActionInfo
    {
        List<object> Folders { get; set; }
        int FolderCount { get; set; }
        List<object> Items { get; set; }
        int ItemCount { get; set; }
        string ParentGuid { get; set; }
        Boolean Overwrite { get; set; }
    }
}
