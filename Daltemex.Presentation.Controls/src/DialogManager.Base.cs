using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Transitions;

namespace Daltemex.Presentation.Controls
{
	/// <summary>
	/// The dialogs the designers share (the Map, Layout and Playlist builders derive their own from it): picking files,
	/// folders and data on the data server or the disk, data bindings, converters (saved as XAML items or files),
	/// transitions and message boxes, shown over the module's main window.
	/// </summary>
	public partial class DialogManager : IDialogManager
	{
		public const string ConverterFileExtension = ".xaml";

		public DialogManager(LocalBackboneServer localBackboneServer, Window mainWindow, AddInBase moduleReference)
		{
			LocalBackboneServer = localBackboneServer;
			MainWindow = mainWindow;
			ModuleReference = moduleReference;
		}

		public LocalBackboneServer LocalBackboneServer { get; private set; }

		public Window MainWindow { get; protected set; }

		public AddInBase ModuleReference { get; private set; }

		/// <summary>The data server the dialogs browse (the module's current connection).</summary>
		public BackboneConnection CurrentConnection { get; set; }

		/// <summary>The actions of the module's events, for the action dialogs.</summary>
		public IActionManager ActionManager { get; set; }

		protected BackboneConnection Connection
		{
			get
			{
				if (CurrentConnection == null && LocalBackboneServer != null && LocalBackboneServer.DataServers.Count > 0)
					CurrentConnection = LocalBackboneServer.Connect(LocalBackboneServer.DataServers[0]);
				return CurrentConnection;
			}
		}

		/// <summary>Shows the dialog over the window on top of the window stack (the main window when no dialog is open).</summary>
		public bool? ShowDialog(Window dialog)
		{
			if (dialog == null)
				throw new ArgumentNullException("dialog");
			var owner = WindowStack.Count > 0 ? WindowStack.Peek() : null;
			if (dialog.Owner == null && owner != null && !ReferenceEquals(dialog, owner))
			{
				dialog.Owner = owner;
				dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
			}
			WindowStack.Push(dialog);
			try
			{
				return dialog.ShowDialog();
			}
			finally
			{
				WindowStack.Pop();
			}
		}

		/// <summary>The filter text of the extensions ("*.png;*.jpg"), or null for all files.</summary>
		public static string BuildFilter(IEnumerable<string> extensions)
		{
			var list = (extensions ?? Enumerable.Empty<string>()).Where(e => !string.IsNullOrEmpty(e))
				.Select(e => e.StartsWith("*", StringComparison.Ordinal) ? e : "*" + (e.StartsWith(".", StringComparison.Ordinal) ? e : "." + e)).ToArray();
			return list.Length == 0 ? null : string.Join(";", list);
		}

		public virtual bool SelectFile(string dialogId, string currentLocation, IEnumerable<string> validExtensions, out string selectedLocation)
		{
			var dialog = new FileOpenSaveDialog(dialogId, null, null, true, true, LocalBackboneServer, FileOpenSaveDialog.FileViews.Details);
			dialog.ModuleReference = ModuleReference;
			if (!string.IsNullOrEmpty(currentLocation))
				dialog.InitialDirectory = currentLocation;
			AddFilters(dialog, validExtensions);
			selectedLocation = null;
			if (ShowDialog(dialog) != true)
				return false;
			selectedLocation = dialog.SelectedItemFullName;
			return !string.IsNullOrEmpty(selectedLocation);
		}

		public virtual bool SelectFile(string dialogId, IDataReference defaultStartLocation, IEnumerable<string> fileFilters, out IDataReference selectedLocation)
		{
			selectedLocation = null;
			string path;
			string start = defaultStartLocation == null || defaultStartLocation.Pointer == null ? null : defaultStartLocation.Pointer.FullPath;
			if (!SelectFile(dialogId, start, fileFilters, out path))
				return false;
			selectedLocation = ToReference(path);
			return selectedLocation != null;
		}

		public virtual bool SelectFolder(string currentFolder, out BackboneDataPointer newFolder)
		{
			newFolder = null;
			ValueReference reference;
			if (!SelectFolder(currentFolder, out reference))
				return false;
			newFolder = reference.Pointer as BackboneDataPointer;
			return newFolder != null;
		}

		public virtual bool SelectFolder(string currentFolder, out ValueReference newReference)
		{
			newReference = null;
			var connection = Connection;
			var dialog = new OpenFolderDialog { Server = connection };
			if (!string.IsNullOrEmpty(currentFolder))
				dialog.InitialFolder = currentFolder;
			if (ShowDialog(dialog) != true || dialog.SelectedFolder == null)
				return false;
			newReference = new ValueReference(connection, dialog.SelectedFolder);
			return true;
		}

		public bool SelectDataBinding(PropertyBinding currentBinding, DependencyProperty property, out PropertyBinding binding, bool allowLookupRange = true)
		{
			return SelectDataBinding(currentBinding, property, SelectedItems, out binding, allowLookupRange);
		}

		/// <summary>Picks the data a property is bound to; the binding keeps the current one's converter and format.</summary>
		public virtual bool SelectDataBinding(PropertyBinding currentBinding, DependencyProperty property, IEnumerable<DependencyObject> targets, out PropertyBinding binding, bool allowLookupRange = true)
		{
			binding = null;
			IDataReference reference;
			if (!SelectData(currentBinding == null ? null : currentBinding.DataReference, null, out reference, allowLookupRange))
				return false;
			binding = currentBinding == null ? new PropertyBinding() : currentBinding.Clone();
			binding.DataReference = reference;
			return true;
		}

		public bool SelectData(IDataReference currentLocation, Predicate<IDataReference> restrictionHandler, out IDataReference pointer, bool allowLookupRange = true)
		{
			return SelectData(currentLocation == null || currentLocation.Pointer == null ? null : currentLocation.Pointer.FullPath, restrictionHandler, out pointer, allowLookupRange);
		}

		/// <summary>Picks an item, cell or range of the data server; a selection the restriction refuses is not taken.</summary>
		public virtual bool SelectData(string currentLocation, Predicate<IDataReference> restrictionHandler, out IDataReference pointer, bool allowLookupRange = true)
		{
			pointer = null;
			var dialog = new SelectBackboneDataDialog(MainWindow, allowLookupRange) { LocalServer = LocalBackboneServer };
			if (!string.IsNullOrEmpty(currentLocation))
				dialog.Selection = currentLocation;
			if (restrictionHandler != null)
				dialog.IsSelectionValidFilter = path => restrictionHandler(ToReference(path));
			if (ShowDialog(dialog) != true || string.IsNullOrEmpty(dialog.Selection))
				return false;
			pointer = ToReference(dialog.Selection);
			return pointer != null && (restrictionHandler == null || restrictionHandler(pointer));
		}

		public virtual bool SelectConverter(IDataReference currentLocation, out IDataReference selectedLocation, bool localFileSystem = false)
		{
			return SelectFile("Converter", currentLocation, new[] { ConverterFileExtension }, out selectedLocation);
		}

		/// <summary>Saves the converter as XAML: into a data item of the data server, or a file on the disk.</summary>
		public virtual bool SaveConverter(IValueConverter converter, out IDataReference location)
		{
			location = null;
			if (converter == null)
				return false;
			var dialog = new FileOpenSaveDialog("Converter", null, null, true, false, LocalBackboneServer, FileOpenSaveDialog.FileViews.Details);
			dialog.ModuleReference = ModuleReference;
			dialog.AddFileFilter(BuildFilter(new[] { ConverterFileExtension }));
			if (ShowDialog(dialog) != true || string.IsNullOrEmpty(dialog.SelectedItemFullName))
				return false;
			var xaml = ZoneSerializer.Serialize(converter);
			if (dialog.SelectedIsFromBackbone && dialog.SelectedBackboneConnection != null)
			{
				var connection = dialog.SelectedBackboneConnection;
				var folder = dialog.SelectedBackboneDataFolder;
				var item = new BackboneDataItem(dialog.SelectedItemName, xaml, BackboneDataType.StringDataType);
				connection.AppendPublishItem(folder, item);
				location = new ValueReference(connection, item.Pointer);
			}
			else
			{
				File.WriteAllText(dialog.SelectedItemFullName, xaml);
				location = new ValueReference(FileSystemDataSource.Local, FileSystemDataSource.Local.ResolvePointer(dialog.SelectedItemFullName));
			}
			return true;
		}

		/// <summary>The converter editor over the converter (named for its file); what the user chose: Save, SaveAs or Cancel.</summary>
		public virtual DialogModalResult ShowConverterDialog(ref IValueConverter converter, string filename)
		{
			var dialog = new ConverterEditorDialog(this) { Converter = converter, Filename = filename };
			ShowDialog(dialog);
			return dialog.ConverterDialogModalResult;
		}

		/// <summary>The converter shown read only (a converter of another kind or in a read-only place); Done or Cancel.</summary>
		public virtual DialogModalResult ShowReadOnlyConverterDialog(ref IValueConverter converter, string filename)
		{
			var dialog = new ReadOnlyConverterEditorDialog(this, false) { Converter = converter, Filename = filename };
			ShowDialog(dialog);
			converter = dialog.Converter;
			return dialog.ConverterDialogModalResult;
		}

		public virtual MessageBoxResult ShowMessageBox(string messageBoxText, string messageBoxTitle, MessageBoxButton button, MessageBoxImage icon, MessageBoxResult defaultResult)
		{
			return MainWindow == null
				? MessageBox.Show(messageBoxText, messageBoxTitle, button, icon, defaultResult)
				: MessageBox.Show(MainWindow, messageBoxText, messageBoxTitle, button, icon, defaultResult);
		}

		public virtual bool SelectTransition(Transition transition, out Transition newTransition)
		{
			var wizard = new SelectTransitionWizard { Transition = transition };
			newTransition = transition;
			if (wizard.ShowWizard(MainWindow) != true)
				return false;
			newTransition = wizard.Transition;
			return true;
		}

		/// <summary>A reference to a path: a data-server locator ("||...") of the current connection, else a file or folder.</summary>
		protected IDataReference ToReference(string path)
		{
			if (string.IsNullOrEmpty(path))
				return null;
			if (path.StartsWith(BackboneDataPointer.RootPath, StringComparison.Ordinal))
			{
				var connection = Connection;
				return connection == null ? null : new ValueReference(connection, connection.ResolvePointer(path));
			}
			return new ValueReference(FileSystemDataSource.Local, FileSystemDataSource.Local.ResolvePointer(path));
		}
	}
}
