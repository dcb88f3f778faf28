/*
 * Exposes a readable and writable selection flag for an item.
 */
using System;

namespace Daltemex.MapBuilder.Controls
{
    public interface ISelectable
    {
        Boolean IsSelected { get; set; }
    }
}
