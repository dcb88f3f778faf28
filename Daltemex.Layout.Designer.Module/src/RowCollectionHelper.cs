/*
 * Static helpers for a grid's RowDefinition list: they give every row an equal star height, and
 * capture or restore the heights as a GridLength array in row order, so a layout can be saved and
 * put back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Annotations;

namespace Daltemex.Presentation.Design
{
    public static class RowCollectionHelper
    {
        public static void DistributeRows([NotNull] IList<RowDefinition> rows)
        {
            if (rows == null)
            {
                throw new ArgumentNullException("rows");
            }

            foreach (RowDefinition row in rows)
            {
                // For example, 3 rows get about 0.333* each, which lays out the same as 1* each.
                // An empty list runs no iterations and avoids the division.
                row.Height = new GridLength(1D / rows.Count, GridUnitType.Star);
            }
        }

        [NotNull]
        public static GridLength[] GetRowHeights([NotNull] IList<RowDefinition> rows)
        {
            if (rows == null)
            {
                throw new ArgumentNullException("rows");
            }

            // Builds a new array in row order, matching the indexes SetRowHeights uses.
            return rows.Select(row => row.Height).ToArray();
        }

        public static void SetRowHeights([NotNull] IList<RowDefinition> rows, [NotNull] GridLength[] heights)
        {
            if (rows == null)
            {
                throw new ArgumentNullException("rows");
            }

            if (heights == null)
            {
                throw new ArgumentNullException("heights");
            }

            // Uses the shorter length, so rows without a matching height keep their current value
            // and extra heights are ignored.
            for (int i = 0; i < rows.Count && i < heights.Length; i++)
            {
                RowDefinition row = rows[i];
                row.Height = heights[i];
            }
        }
    }
}
