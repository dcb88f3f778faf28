using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Daltemex.Controls.Dialogs;
using Daltemex.Presentation.Data;

namespace Daltemex.Presentation.Controls
{
	public partial class DialogManager
	{
		/// <summary>The objects a data binding picked next is set on (the designer sets them around SelectDataBinding).</summary>
		public IEnumerable<DependencyObject> SelectedItems { get; set; }

		/// <summary>
		/// Picks a file on the data server or the disk, starting in the default directory (or at the current location)
		/// with the default item selected; the filters are dialog filters ("label|patterns", several pairs in one text
		/// allowed) or extensions.
		/// </summary>
		public virtual bool SelectFile(string dialogId, string defaultDirectory, string defaultItemName, string currentLocation, IEnumerable<string> fileFilters,
			bool showLocalFileSystem, bool isOpenDialog, out IDataReference selectedLocation)
		{
			selectedLocation = null;
			var dialog = new FileOpenSaveDialog(dialogId, null, null, showLocalFileSystem, isOpenDialog, LocalBackboneServer, FileOpenSaveDialog.FileViews.Details);
			dialog.ModuleReference = ModuleReference;
			if (!string.IsNullOrEmpty(defaultDirectory))
				dialog.DefaultDirectory = defaultDirectory;
			if (!string.IsNullOrEmpty(currentLocation))
				dialog.InitialDirectory = currentLocation;
			if (!string.IsNullOrEmpty(defaultItemName))
				dialog.InitialDirectorySelectedItemName = defaultItemName;
			AddFilters(dialog, fileFilters);
			if (ShowDialog(dialog) != true)
				return false;
			selectedLocation = ToReference(dialog.SelectedItemFullName);
			return selectedLocation != null;
		}

		/// <summary>Adds each "label|patterns" pair of the filters to the dialog, and the bare extensions as one filter (all files when there is none).</summary>
		static void AddFilters(FileOpenSaveDialog dialog, IEnumerable<string> filters)
		{
			var extensions = new List<string>();
			bool added = false;
			foreach (var filter in (filters ?? Enumerable.Empty<string>()).Where(f => !string.IsNullOrEmpty(f)))
			{
				if (filter.IndexOf('|') < 0)
				{
					extensions.Add(filter);
					continue;
				}
				var parts = filter.Split('|');
				for (int i = 0; i + 1 < parts.Length; i += 2)
				{
					dialog.AddFileFilter(parts[i].Trim() + "|" + parts[i + 1].Trim());
					added = true;
				}
			}
			var combined = BuildFilter(extensions);
			if (combined != null)
				dialog.AddFileFilter(combined);
			else if (!added)
				dialog.AddAllFilesFilter();
		}
	}
}
