/*
 * Static helpers for a grid's ColumnDefinition list: they share the width evenly across columns,
 * and capture or restore the widths as a GridLength array in column order, so a layout can be
 * saved and put back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Annotations;

namespace Daltemex.Presentation.Design
{
    public static class ColumnCollectionHelper
    {
        public static void DistributeColumns([NotNull] IList<ColumnDefinition> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            foreach (ColumnDefinition column in columns)
            {
                // Each column gets an equal star share; with 4 columns every width is 0.25*, and
                // because star sizes are relative this lays out the same as 1* each. An empty list
                // runs no iterations, so there is no division.
                column.Width = new GridLength(1D / columns.Count, GridUnitType.Star);
            }
        }

        [NotNull]
        public static GridLength[] GetColumnWidths([NotNull] IList<ColumnDefinition> columns)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            // Builds a new array in column order, which is the index order SetColumnWidths
            // expects.
            return columns.Select(column => column.Width).ToArray();
        }

        public static void SetColumnWidths([NotNull] IList<ColumnDefinition> columns, [NotNull] GridLength[] widths)
        {
            if (columns == null)
            {
                throw new ArgumentNullException("columns");
            }

            if (widths == null)
            {
                throw new ArgumentNullException("widths");
            }

            // Stops at the shorter of the two lengths. For example, 5 columns and 3 widths update
            // the first 3 columns only; extra widths are ignored.
            for (int i = 0; i < columns.Count && i < widths.Length; i++)
            {
                ColumnDefinition column = columns[i];
                column.Width = widths[i];
            }
        }
    }
}
