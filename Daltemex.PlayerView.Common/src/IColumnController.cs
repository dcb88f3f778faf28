using System;
using System.ComponentModel;
using System.Windows.Controls;
using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.PlayerView.Common
{
    /// <summary>
    /// Columns are named either by a metadata item or by an ApplicationColumnsEnum property; index,
    /// width and sort take either as an object.
    /// </summary>
    public interface IColumnController
    {
        /// <summary>
        /// Disable all columns on the Grid
        /// </summary>
        void DisableAllColumns();

        /// <summary>
        /// Disable a specific column in the Grid
        /// </summary>
        void DisableColumn(LocalizedItem metadata);

        /// <summary>
        /// Disable a specific property column in the Grid
        /// </summary>
        void DisableColumn(ApplicationColumnsEnum column);

        /// <summary>
        /// Enable a specific column in the Grid (defaults to off)
        /// </summary>
        void EnableColumn(LocalizedItem metadata, MetaDataStorage metaDataStorage);

        /// <summary>
        /// Enable a specific property column in the Grid (defaults to off)
        /// </summary>
        void EnableColumn(ApplicationColumnsEnum column);

        /// <summary>
        /// Sets a columns index
        /// </summary>
        /// <param name="columnId"> identifier for column (metadata path or ApplicationColumnsEnum</param>
        /// <param name="index">zero based index</param>
        void SetColumnIndex(object columnId, Int32 index);

        /// <summary>
        /// Sets a columns width
        /// </summary>
        /// <param name="columnId"> identifier for column (metadata path or ApplicationColumnsEnum</param>
        /// <param name="length">column width</param>
        void SetColumnWidth(object columnId, DataGridLength length);

        /// <summary>
        /// Sets a columns sort direction
        /// </summary>
        /// <param name="columnId"> identifier for column (metadata path or ApplicationColumnsEnum</param>
        /// <param name="sort">sort direction</param>
        void SetSortDirection(object columnId, ListSortDirection? sort);

        /// <summary>
        /// Updates columns with the correct currently set culture to ensure that the metadata has the correct culture specific column header.
        /// </summary>
        /// <param name="metaDataStorage">metadata storage</param>
        void UpdateColumnCulture(MetaDataStorage metaDataStorage);

        /// <summary>
        /// Getter for enabled Metadata columns.
        /// </summary>
        LocalizedItem[] EnabledMetadataColumns { get; }

        /// <summary>
        /// Getter for enabled properties of applications columns enum.
        /// </summary>
        ApplicationColumnsEnum[] EnabledPropertyColumns { get; }
    }
}
