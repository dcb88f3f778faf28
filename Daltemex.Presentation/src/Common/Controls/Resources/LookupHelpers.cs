using System;
using Daltemex.BackboneShared;

namespace Daltemex.Presentation.Common.Controls.Resources
{
    /// <summary>The lookup notation of data-pipe range references: "...!A1:C9&lt;Lookup!C:@Field&gt;".</summary>
    public static class LookupHelpers
    {
        /// <summary>The column (from 1) the lookup takes its result from, the letters after "&lt;Lookup!"; 1 (A) when there is none.</summary>
        public static int GetLookupColumn(string locator)
        {
            if (string.IsNullOrEmpty(locator))
            {
                return 1;
            }
            var index = locator.IndexOf("<Lookup!", StringComparison.OrdinalIgnoreCase);
            if (index < 0)
            {
                return 1;
            }
            var rest = locator.Substring(index + "<Lookup!".Length);
            var end = rest.IndexOfAny(new[] { ':', '>' });
            var column = CellLocation.GetColumnFromString(end < 0 ? rest : rest.Substring(0, end));
            return column > 0 ? column : 1;
        }
    }
}
