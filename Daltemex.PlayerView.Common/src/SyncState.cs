/*
 * Flags for a player's sync role; the two bits combine, so AsBoth is 3.
 */
using System;

namespace Daltemex.PlayerView.Common
{
    [Flags]
    public enum SyncState
    {
        None = 0,
        AsChild = 1 << 0,
        AsParent = 1 << 1,
        AsBoth = AsChild | AsParent
    }
}
