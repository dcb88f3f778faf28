using System;
using Daltemex.BackboneShared;

namespace Daltemex.Data
{
    public partial class BackboneDataPointer
    {
        /// <summary>Characters a folder or item name may not hold.</summary>
        public static readonly char[] IllegalCharacters = { Separator, CellSeparator, '\\', '/', ':', '*', '?', '"', '<', '>' };
    }
}
