/*
 * Contract for a task grid's column layout: enabling or disabling TaskColumnsEnum columns, and
 * setting a column's index, width and sort direction through an untyped column id.
 */
namespace Daltemex.Tasks.Common
{
	using System.ComponentModel;
	using System.Windows.Controls;

	public interface ITaskColumnController
	{
		void DisableAllColumns();

		void DisableColumn(TaskColumnsEnum column);

		void EnableColumn(TaskColumnsEnum column);

		void SetColumnIndex(object columnId, int index);

		void SetColumnWidth(object columnId, DataGridLength length);

		void SetSortDirection(object columnId, ListSortDirection? sort);

		TaskColumnsEnum[] EnabledPropertyColumns { get; }
	}
}
