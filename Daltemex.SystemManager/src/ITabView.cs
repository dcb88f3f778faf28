/*
 * Contract for a docked tab that hosts a view: it exposes columns, selection, filtering and
 * sorting, tracks unsaved changes through Modified, and round-trips its layout as XML through
 * ViewToXmlString and LoadViewFromXml.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using DevComponents.WpfDock;
using Daltemex.Data;

namespace Daltemex.SystemManager
{
	public interface ITabView
    {
		IColumnController Columns { get; }
		string DataServerItem { get; set; }
		LocalBackboneServer LocalServer { get; set; }
		bool Modified { get; set; }

		DockWindow ParentDockWindow { get; set; }
		IList SelectedItems { get; }
		string XMLFilter { get; set; }

		void CloseTabView();
		void CopySelectedItemsToClipboard();
        void DoManualGridSort();
        void FilterDialog();
		bool Filtered();

		[SuppressMessage("ReSharper", "UnusedParameter.Global")]
		void LoadViewFromXml(string xmlData);

		void RefreshFilterView();
		void RefreshView();
		string ViewToXmlString();
	}
}
