using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Data.Converters;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Effects;
using Daltemex.Presentation.Transitions;

namespace Daltemex.Presentation.Controls
{
	/// <summary>
	/// Result of a modal dialog. SaveAs is distinct from Save so that callers can choose a new
	/// location.
	/// </summary>
	public enum DialogModalResult
	{
		Save,
		SaveAs,
		Cancel,
		Done,
	}

	public interface IDialogManager
	{
		/// <summary>
		/// Every bool-returning Select method reports whether the user confirmed; the out value
		/// only holds a selection when it returns true.
		/// </summary>
		bool SelectFile(
			string dialogId,
			string currentLocation,
			IEnumerable<string> validExtensions,
			out string selectedLocation);

		/// <summary>
		/// This overload works on data references and file filters instead of raw path strings and
		/// extensions.
		/// </summary>
		bool SelectFile(
					string dialogId,
					IDataReference defaultStartLocation,
					IEnumerable<string> fileFilters,
					out IDataReference selectedLocation);

		/// <summary>
		/// Opens the select folder dialog to select the path
		/// </summary>
		/// <param name="currentFolder">The current folder.</param>
		/// <param name="newFolder">The new.</param>
		bool SelectFolder(string currentFolder, out BackboneDataPointer newFolder);

		/// <summary>
		/// Opens the select folder dialog to select the path
		/// </summary>
		/// <param name="currentFolder">The current folder.</param>
		/// <param name="newReference">The new reference.</param>
		bool SelectFolder(string currentFolder, out ValueReference newReference);

		/// <summary>
		/// Opens the data binding dialog with the specified property.
		/// </summary>
		/// <param name="currentBinding">The current binding.</param>
		/// <param name="property">The property.</param>
		/// <param name="binding">The binding.</param>
		bool SelectDataBinding(
			PropertyBinding currentBinding,
			DependencyProperty property,
			out PropertyBinding binding,
			bool allowLookupRange = true);

		/// <summary>
		/// Opens the data binding dialog with the specified property, currentBinding as the initial value
		/// and the targets to use for previewing the data flow.
		/// </summary>
		/// <param name="currentBinding">The current binding.</param>
		/// <param name="property">The property.</param>
		/// <param name="targets">The targets.</param>
		/// <param name="binding">The binding.</param>
		bool SelectDataBinding(
			PropertyBinding currentBinding,
			DependencyProperty property,
			IEnumerable<DependencyObject> targets,
			out PropertyBinding binding,
			bool allowLookupRange = true);

		/// <summary>
		/// Opens the data selector.
		/// </summary>
		/// <param name="currentLocation">The current location.</param>
		/// <param name="restrictionHandler">The restriction handler.</param>
		/// <param name="pointer">The pointer.</param>
		bool SelectData(
			IDataReference currentLocation,
			Predicate<IDataReference> restrictionHandler,
			out IDataReference pointer,
			bool allowLookupRange = true);

		/// <summary>
		/// This overload takes the start location as a string rather than as a data reference.
		/// </summary>
		bool SelectData(
		string currentLocation,
		Predicate<IDataReference> restrictionHandler,
		out IDataReference pointer,
		bool allowLookupRange = true);

		/// <summary>
		/// Displays a file selection dialog for selecting a converter from either 
		/// the local filesystem or the filemanager.
		/// </summary>
		/// <param name="currentLocation">The current location.</param>
		/// <param name="selectedLocation">The selected location.</param>
		/// <remarks>The return value indicates whether or not a location was selected.</remarks>
		bool SelectConverter(IDataReference currentLocation,
												 out IDataReference selectedLocation,
												 bool localFileSystem = false);

		/// <summary>
		/// Displays a file save dialog for saving a converter to either the local file
		/// system or the filemanager.
		/// </summary>
		/// <param name="converter">The converter.</param>
		/// <param name="location">The location.</param>
		/// <remarks>The return value indicates whether or not a location was selected.</remarks>
		bool SaveConverter(IValueConverter converter,
											 out IDataReference location);

		/// <summary>
		/// Opens the selected converter.
		/// </summary>
		/// <param name="converter">Converter to be modified.</param>
		/// <param name="filename">The filename.</param>
		/// <returns>
		/// The dialog result
		/// </returns>
		DialogModalResult ShowConverterDialog(
			ref IValueConverter converter,
			string filename);

		/// <summary>
		/// Shows a message box.
		/// </summary>
		/// <param name="messageBoxText">The message box text.</param>
		/// <param name="messageBoxTitle">The message box title.</param>
		/// <param name="button">The button.</param>
		/// <param name="icon">The icon.</param>
		/// <param name="defaultResult">The default result.</param>
		MessageBoxResult ShowMessageBox(string messageBoxText,
																		string messageBoxTitle,
																		MessageBoxButton button,
																		MessageBoxImage icon,
																		MessageBoxResult defaultResult);

		/// <summary>
		/// Opens the transition dialog box.
		/// </summary>
		/// <param name="Transition">The current transition.</param>
		/// <param name="newTransition">The selected transition.</param>
		bool SelectTransition(Transition Transition, out Transition newTransition);
	}

}
