/*
 * Contract for showing, hiding, ordering, sizing and sorting grid columns. Metadata columns are
 * keyed by LocalizedItem and property columns by plain string names.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using Daltemex.Controls;
using Daltemex.Data;

namespace Daltemex.SystemManager
{
	public interface IColumnController
    {
		LocalizedItem[] EnabledMetadataColumns { get; }
		List<string> EnabledPropertyColumns { get; }
		List<string> DefinedPropertyColumns { get; }

		void DisableAllColumns();
		void DisableColumn(LocalizedItem metadata);
		void DisableColumn(string column);
		/// <summary>
		/// Enabling a metadata column needs a MetaDataStorage, and so does refreshing the column
		/// culture; enabling a property column by name does not.
		/// </summary>
		void EnableColumn(LocalizedItem metadata, MetaDataStorage metaDataStorage);
		void EnableColumn(string column);
		void SetColumnIndex(LocalizedItem columnId, int index);
		void SetColumnWidth(LocalizedItem columnId, DataGridLength length);
		void SetSortDirection(LocalizedItem columnId, ListSortDirection? sort);
		void UpdateColumnCulture(MetaDataStorage metaDataStorage);
	}
}
