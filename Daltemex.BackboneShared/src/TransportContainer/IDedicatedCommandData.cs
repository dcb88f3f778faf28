/*
 * One command entry: an item name paired with a string value.
 */
using System;

namespace Daltemex.BackboneShared.TransportContainer
{
    public interface IDedicatedCommandData
    {
        String Item { get; set; }
        String Value { get; set; }
    }
}
