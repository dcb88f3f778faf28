#region

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Linq;
using Daltemex.Data;
using Daltemex.Presentation.Controls.Dialogs.DataConverter;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Data.Converters;
using Daltemex.Presentation.Markup;

#endregion

namespace Daltemex.Presentation.Controls
{

	/// <summary>
	/// This is the view model class for the StaticConverter user control which provides access to the LookUpConverter class
	/// </summary>
	public class StaticConverterViewModel : IStaticConverterViewModel, INotifyPropertyChanged
	{
		#region Member declarations...

		#region declarations...

		/// <summary>Used here to hold the FallBackValue, we don't really need it.</summary>
		private string _FallbackValue = String.Empty;

		/// <summary>
		/// The clipboard format name under which converter clauses are copied and pasted.
		/// </summary>
		private const string _MoxieDataConverter = "Moxie Dataconverter";

		#endregion declarations...

		#region private readonly members...

		/// <summary>The IDialogManger used to show dialogs when executing commands.</summary>
		private readonly IDialogManager _DialogManager;

		/// <summary>The Target Type of the dataconverter.</summary>
		private readonly Type _TargetType;

		#endregion private readonly members...

		#region private members...

		/// <summary>The collection of convert clauses that the user will work with.</summary>
		private LookUpConverterClauseCollection _Clauses;

		/// <summary>Determines whether the fallback value is enabled</summary>
		private bool _IsFallbackValueEnabled;

		/// <summary>Determines whether the CollectionView is read only.</summary>
		private bool _IsReadOnly;

		/// <summary>The active LookUpConverter.</summary>
		private LookUpConverter _LookUpConverter;

		/// <summary>Determines whether the Show Brush Button and Show Locator Button are visible by default.</summary>
		private bool _ShowAllButtons;

		/// <summary>Keeps all the converters that are updatedwith this instance of the view model (eg. the LookUpConverter /external file.</summary>
		private IList<IValueConverter> _StorageForUpdatedConverters;

		/// <summary>Determines whether the fallback value is used if there are no matches.</summary>
		private bool _UseFallbackValue;

		/// <summary>Our view</summary>
		private IStaticConverterView _View;

		/// <summary>
		/// Backing field for IsReadOnlyVisibility; it is set only through the IsReadOnly setter, so
		/// it stays in step with _IsReadOnly.
		/// </summary>
		private Visibility _isReadOnlyVisibility;

		#endregion private members...
		#endregion Member declarations...

		#region Constructor

		/// <summary>
		/// Builds the working converter at once, so _LookUpConverter and Clauses are set before the
		/// view binds. A null storageForUpdatedConverters or selectedConverters throws inside
		/// SetupConverterStorage. The caller's storage list is cleared and refilled, and any edits
		/// made here land in the first entry of that list.
		/// </summary>
		public StaticConverterViewModel(Type targetType, IList<IValueConverter> selectedConverters, IList<IValueConverter> storageForUpdatedConverters, IDialogManager dialogManger, bool isReadOnly,
		                                bool showAllButtons = false)
		{
			if (targetType == null)
			{
				throw new ArgumentNullException("targetType");
			}

			_DialogManager = dialogManger;
			_TargetType = targetType;
			// Goes through the property and not the field, so IsReadOnlyVisibility follows it. It
			// must run before SetupConverterStorage, which reads _IsReadOnly to disable the
			// clauses.
			IsReadOnly = isReadOnly;
			_ShowAllButtons = showAllButtons;

			SetupConverterStorage(selectedConverters, storageForUpdatedConverters, targetType);

			// These getters depend on _TargetType and _ShowAllButtons, which are set above without
			// notification, so bindings are told here.
			OnPropertyChanged("IsTargetTypeBrush");
			OnPropertyChanged("IsTargetTypeLocator");
			OnPropertyChanged("ShowAllButtons");
		}

		#endregion Constructor

		#region public properties...

		#region Notifying properties...

		/// <summary>
		/// Gets or sets the collection of convert clauses that the user will work with.
		/// </summary>
		public LookUpConverterClauseCollection Clauses
		{
			get { return _Clauses; }
			private set
			{
				if (value != _Clauses)
				{
					_Clauses = value;
					OnPropertyChanged("Clauses");
				}
			}
		}

		/// <summary>
		/// Gets or sets the fallback value.
		/// </summary>
		/// <value>The fallback value.</value>
		public string FallbackValue
		{
			get { return _FallbackValue; }
			set
			{
				if (value != _FallbackValue)
				{
					_FallbackValue = value;
					// _LookUpConverter must be set before this setter runs. The constructor
					// guarantees that, because SetupConverterStorage throws when the first stored
					// converter is not a LookUpConverter.
					_LookUpConverter.FallbackValue = value;
					OnPropertyChanged("FallbackValue");
				}
			}
		}

		/// <summary>
		/// Gets whether the fallback value is enabled or not.
		/// </summary>
		/// <value>Whether the fallback value is enabled or not.</value>
		public bool IsFallbackValueEnabled
		{
			get { return _IsFallbackValueEnabled; }
			private set
			{
				if (value != _IsFallbackValueEnabled)
				{
					_IsFallbackValueEnabled = value;
					OnPropertyChanged("IsFallbackValueEnabled");
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the CollectionView is read only.
		/// </summary>
		/// <value>Whether the CollectionView is read only.</value>
		public bool IsReadOnly
		{
			get { return _IsReadOnly; }
			private set
			{
				if (value != _IsReadOnly)
				{
					_IsReadOnly = value;
					OnPropertyChanged("IsReadOnly");

					// Lets the view collapse the editing controls by binding to Visibility, with
					// no converter of its own.
					IsReadOnlyVisibility = _IsReadOnly ? Visibility.Collapsed : Visibility.Visible;
				}
			}
		}

		public Visibility IsReadOnlyVisibility
		{
			get { return _isReadOnlyVisibility; }
			private set
			{
				if (value != _isReadOnlyVisibility)
				{
					_isReadOnlyVisibility = value;
					OnPropertyChanged("IsReadOnlyVisibility");
				}
			}
		}

		/// <summary>
		/// Gets whether the target type of the converter is brush and hence whether to enable the brush button.
		/// </summary>
		/// <value>
		/// Whether the target type of the converter is brush.
		/// </value>
		public bool IsTargetTypeBrush
		{
			// ShowAllButtons forces this on whatever the target type. Changing ShowAllButtons
			// afterwards raises only "ShowAllButtons", not this property.
			get { return _ShowAllButtons || _TargetType == typeof (Brush); }
		}

		/// <summary>
		/// Gets whether the target type of the converter is locator and hence whether to enable the locator button.
		/// </summary>
		/// <value>
		/// Whether the target type of the converter is locator.
		/// </value>
		public bool IsTargetTypeLocator
		{
			get { return _ShowAllButtons || _TargetType == typeof (IMediaSelector); }
		}

		/// <summary>
		/// Gets or sets whether to always show the buttons, regardles of target type.
		/// </summary>
		/// <value>
		/// Whether to always show the buttons, regardles of target type.
		/// </value>
		public bool ShowAllButtons
		{
			get { return _ShowAllButtons; }
			set
			{
				// No equality check, so every set raises the notification. The value is not passed
				// on to _LookUpConverter.ShowAllButtons, which is copied only once at setup.
				_ShowAllButtons = value;
				OnPropertyChanged("ShowAllButtons");
			}
		}

		/// <summary>
		/// Gets or sets whether the fallback value is used if there are no matches.
		/// </summary>
		/// <value>Whether the fallback value is used if there are no matches.</value>
		public bool UseFallbackValue
		{
			get { return _UseFallbackValue; }
			set
			{
				if (value != _UseFallbackValue)
				{
					_UseFallbackValue = value;
					// The converter is updated together with the backing field, so what gets saved
					// matches what is shown.
					_LookUpConverter.UseFallbackValue = value;
					OnPropertyChanged("UseFallbackValue");
					// The fallback editor is enabled only while the fallback is in use.
					IsFallbackValueEnabled = UseFallbackValue;
				}
			}
		}

		/// <summary>
		/// Gets or sets the view.
		/// </summary>
		/// <value>The view.</value>
		public IStaticConverterView View
		{
			get { return _View; }
			set
			{
				if (_View != value)
				{
					_View = value;
					// The view shows its own dialogs through the same dialog manager, so it needs
					// it as soon as it is attached. Assigning null throws here.
					_View.DialogManager = _DialogManager;
					OnPropertyChanged("ShowAllButtons");
				}
			}
		}

		/// <summary>Gets the working converter.</summary>
		/// <value>The working converter.</value>
		public LookUpConverter WorkingConverter
		{
			get { return _LookUpConverter; }
		}

		#endregion Notifying properties...

		#endregion public properties...

		#region Event handlers...

		/// <summary>
		/// An explicit backing delegate, so OnPropertyChanged can raise the event through this
		/// field.
		/// </summary>
		private PropertyChangedEventHandler _PropertyChanged;

		/// <summary>
		/// Called when a client has attached an event handler to the PropertyChanged event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _PropertyChanged += value; }
			remove { _PropertyChanged -= value; }
		}

		#endregion Event handlers...

		#region public methods...

		/// <summary>
		/// The caller registers these on the view. Copy and Paste are taken over so that clauses go
		/// to the clipboard in a format of their own.
		/// </summary>
		public CommandBinding[] GetCommandBindings()
		{
			var bindings = new[]
				               {
					               new CommandBinding(
						               ConverterCommands.MoveLookupConverterClauseUp, ExecuteMoveUpConverter, CanExecuteMoveLookupConverterClauseUp),
					               new CommandBinding(
						               ConverterCommands.MoveLookupConverterClauseDown, ExecuteMoveDownConverter, CanExecuteMoveLookupConverterClauseDown),
					               new CommandBinding(
						               ConverterCommands.DeleteLookupConverterClause, ExecuteDeleteLookupClause, CanExecuteDeleteLookupConverterClause),
					               new CommandBinding(
						               ConverterCommands.InsertLookupConverterClause, ExecuteInsertLookupClause, CanExecuteInsertLookupConverterClause),
					               new CommandBinding(ConverterCommands.CopyConverter, ExecuteCopyConverter, CanExecuteCopyConverter),
					               new CommandBinding(ConverterCommands.SaveAsConverter, ExecuteSaveAsConverter, CanExecuteSaveAsConverter),
					               new CommandBinding(ConverterCommands.SaveConverter, ExecuteSaveConverter, CanExecuteSaveConverter),
					               new CommandBinding(ConverterCommands.ClearConverter, ExecuteClearConverter, CanExecuteClearConverter),
					               new CommandBinding(ApplicationCommands.Copy, ExecuteCopyToClipboard, CanExecuteCopyToClipboard),
					               new CommandBinding(ApplicationCommands.Paste, ExecutePasteFromClipboard, CanExecutePasteFromClipboard)
				               };

			return bindings;
		}

		#endregion public methods...

		#region private methods...

		#region Execute routed commands

		private void CanExecuteClearConverter(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _LookUpConverter != null;
		}

		private void CanExecuteCopyConverter(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _LookUpConverter != null;
		}

		private void CanExecuteCopyToClipboard(object sender, CanExecuteRoutedEventArgs e)
		{
			if (View != null)
			{
				var converterClause = e.Parameter as LookUpConverterClause;
				// Copy is allowed for a single clause passed as the parameter, or when several
				// rows are selected.
				if ((converterClause != null) || (View.IsMultiSelected))
				{
					e.CanExecute = true;
					return;
				}
			}
			e.CanExecute = false;
		}

		private void CanExecuteDeleteLookupConverterClause(object sender, CanExecuteRoutedEventArgs e)
		{
			bool canExecute = false;
			if (View == null)
			{
				canExecute = false;
			}
			else if (View.SelectedIndex == -1)
			{
				canExecute = false;
			}
			else
			{
				canExecute = true;
			}
			e.CanExecute = canExecute;
		}

		private void CanExecuteInsertLookupConverterClause(object sender, CanExecuteRoutedEventArgs e)
		{
			bool canExecute = false;
			if (View == null)
			{
				canExecute = false;
			}
			else if ((View.IsMultiSelected) && (!View.IsMultiSelectionContiguous))
			{
				canExecute = false;
			}
			else
			{
				canExecute = true;
			}
			e.CanExecute = canExecute;
		}

		private void CanExecuteMoveLookupConverterClauseDown(object sender, CanExecuteRoutedEventArgs e)
		{
			bool canExecute = false;
			if (View == null)
			{
				canExecute = false;
			}
			else if (View.IsMultiSelected)
			{
				canExecute = false;
			}
			else
			{
				LookUpConverterClause converterClause = GetSelectedItem() as LookUpConverterClause;
				if (converterClause != null)
				{
					// Clause.Index counts from 1: it is compared with 1 for the first clause and
					// with Count for the last, and the code subtracts 1 from it to get a view row.
					// With 3 clauses, the clause at Index 3 cannot move down.
					if (converterClause.Index == converterClause.Collection.Count)
					{
						canExecute = false;
					}
					else
					{
						canExecute = true;
					}
				}
			}
			e.CanExecute = canExecute;
		}

		private void CanExecuteMoveLookupConverterClauseUp(object sender, CanExecuteRoutedEventArgs e)
		{
			bool canExecute = false;
			if (View == null)
			{
				canExecute = false;
			}
			else if (View.IsMultiSelected)
			{
				canExecute = false;
			}
			else
			{
				LookUpConverterClause converterClause = GetSelectedItem() as LookUpConverterClause;
				if (converterClause != null)
				{
					// With a 1-based Index, the first clause cannot move up. When nothing is
					// selected, both moves stay disabled.
					if (converterClause.Index != 1)
					{
						canExecute = true;
					}
					else
					{
						canExecute = false;
					}
				}
			}
			e.CanExecute = canExecute;
		}

		private void CanExecutePasteFromClipboard(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = ClipboardHasMoxieClauses();
		}

		private void CanExecuteSaveAsConverter(object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = _LookUpConverter != null;
		}

		private void CanExecuteSaveConverter(object sender, CanExecuteRoutedEventArgs e)
		{
			// Save needs at least one clause, while Save As does not.
			e.CanExecute = (_LookUpConverter != null) && (_LookUpConverter.Clauses.Count > 0);
		}

		/// <summary>
		/// Clipboard access can throw when another process holds the clipboard. Any failure is
		/// reported as "nothing to paste", which keeps CanExecute from throwing.
		/// </summary>
		private bool ClipboardHasMoxieClauses()
		{
			try
			{
				var clipboardData = Clipboard.GetDataObject();
				if (clipboardData != null)
				{
					return clipboardData.GetDataPresent(_MoxieDataConverter);
				}
			}
			catch (Exception)
			{
			}
			return false;
		}

		private void ExecuteClearConverter(object sender, ExecutedRoutedEventArgs e)
		{
			MessageBoxResult clearConvertor = _DialogManager.ShowMessageBox("Are you sure you want to clear the converter?", "Clear converter", MessageBoxButton.YesNo,
			                                                                MessageBoxImage.Exclamation, MessageBoxResult.No);
			if (clearConvertor == MessageBoxResult.Yes)
			{
				// Clears the fallback first, so the converter ends up fully empty with no rules
				// and no fallback.
				UseFallbackValue = false;
				FallbackValue = String.Empty;
				Clauses.Clear();
			}
		}

		private void ExecuteCopyConverter(object sender, ExecutedRoutedEventArgs e)
		{
			IDataReference valueConverter;
			if (_DialogManager.SelectConverter(null, out valueConverter, true))
			{
				// A locator is resolved through its data item and the item's value is read as the
				// serialized converter. Any other pointer is read as a file path. A pointer that
				// is neither is ignored without a message.
				if (LocatorTokenizer.IsLocator(valueConverter.Pointer.ToString()))
				{
					IDataItem pitem = valueConverter.GetDataItem();
					ProcessCopyData(pitem.Value.ToString());
				}
				else if (File.Exists(valueConverter.Pointer.ToString()))
				{
					var valueConverterUri = new Uri(valueConverter.Pointer.ToString());
					using (var fileReader = new StreamReader(valueConverterUri.LocalPath))
					{
						ProcessCopyData(fileReader.ReadToEnd());
					}
				}
			}
		}

		private void ExecuteCopyToClipboard(object sender, ExecutedRoutedEventArgs e)
		{
			if (View == null)
			{
				throw new InvalidOperationException("View is null.");
			}

			DataObject dataObj;

			// The command sender is assumed to be the StaticConverterPage. Any other sender throws
			// an InvalidCastException.
			var data = (StaticConverterPage)sender;

			dataObj = new DataObject(_MoxieDataConverter, SelectedToXml(data.SelectedItems));

			//Make a few attempts before giving up to place on the clip board.
			var numberOfRetries = 5;
			while (numberOfRetries != 0)
			{
				try
				{
					if (dataObj != null)
					{
						Clipboard.Clear();
						Clipboard.SetDataObject(dataObj);
					}
				}
				catch (Exception)
				{
					numberOfRetries--;
					continue;
				}
				break;
			}
		}

		private void ExecuteDeleteLookupClause(object sender, ExecutedRoutedEventArgs e)
		{
			if (View == null)
			{
				throw new InvalidOperationException("View is null.");
			}
			var data = (StaticConverterPage)sender;
			// An explicit list in the parameter wins over the page selection. A parameter that is
			// not an IList gives null here.
			IList itemsToDelete = e.Parameter != null ? e.Parameter as IList : data.SelectedItems;
			LookUpConverterClause clauseToSelectAfterDelete = null;
			var lastSelectedClause = (LookUpConverterClause)View.LastSelectedItem;
			// The next row is picked before removal, while the indexes are still intact. It
			// prefers the first clause after the last selected one; failing that, it takes the
			// nearest earlier clause that is not being deleted. The first branch does not skip
			// clauses being deleted. LastSelectedItem must be set, or this throws.
			clauseToSelectAfterDelete =
				Clauses.OrderBy(item => item.Index).FirstOrDefault(item => item.Index > lastSelectedClause.Index)
				?? (Clauses.OrderBy(item => item.Index).Where(item => !itemsToDelete.Contains(item)).LastOrDefault(item => item.Index < lastSelectedClause.Index));
			_LookUpConverter.Clauses.Remove(itemsToDelete);

			if (clauseToSelectAfterDelete != null)
			{
				// The index is read after removal, when the collection has renumbered, and is
				// converted from 1-based to a 0-based row.
				View.EnsureItemIsSelectedBasedOnIndex(clauseToSelectAfterDelete.Index - 1);
			}
		}

		private void ExecuteInsertLookupClause(object sender, ExecutedRoutedEventArgs e)
		{
			if (View == null)
			{
				throw new InvalidOperationException("View is null.");
			}

			try
			{
				var converterClauseToAddAfter = e.Parameter as LookUpConverterClause;
				LookUpConverterClause clause = null;
				if (converterClauseToAddAfter != null)
				{
					// With a clause as the parameter, the new clause goes right after it; without
					// one, it is added at the end.
					clause = _LookUpConverter.Clauses.AddAfter(converterClauseToAddAfter);
				}
				else
				{
					clause = _LookUpConverter.Clauses.Add();
				}
				if (clause != null)
				{
					// Selects the new clause and scrolls it into view so that it can be edited
					// straight away.
					View.EnsureItemIsSelectedBasedOnIndex(clause.Index - 1);
					View.EnsureItemIsInView(clause);
				}
			}
			catch
			{
				throw;
			}
		}

		private void ExecuteMoveDownConverter(object sender, ExecutedRoutedEventArgs e)
		{
			if (View == null)
			{
				throw new InvalidOperationException("View is null.");
			}

			var converterClauseToMove = e.Parameter as LookUpConverterClause;
			if (converterClauseToMove != null)
			{
				_LookUpConverter.Clauses.MoveDown(converterClauseToMove);
			}
			// Scrolls to the moved clause, because after the move it may sit outside the visible
			// rows.
			View.EnsureItemIsInView(e.Parameter);
		}

		private void ExecuteMoveUpConverter(object sender, ExecutedRoutedEventArgs e)
		{
			if (View == null)
			{
				throw new InvalidOperationException("View is null.");
			}
			var converterClauseToMove = e.Parameter as LookUpConverterClause;
			if (converterClauseToMove != null)
			{
				_LookUpConverter.Clauses.MoveUp(converterClauseToMove);
			}
			View.EnsureItemIsInView(e.Parameter);
		}

		private void ExecutePasteFromClipboard(object sender, ExecutedRoutedEventArgs e)
		{
			try
			{
				var contents = string.Empty;
				// The format is checked again at paste time, since the clipboard may have changed
				// after CanExecute ran. Every failure below is swallowed, so a bad paste leaves
				// the clauses unchanged.
				if (ClipboardHasMoxieClauses())
				{
					var clipboardData = Clipboard.GetDataObject();
					if ((clipboardData != null) && (clipboardData.GetDataPresent(_MoxieDataConverter)))
					{
						contents = clipboardData.GetData(_MoxieDataConverter).ToString();
					}
				}
				if (!string.IsNullOrEmpty(contents))
				{
					List<LookUpConverterClause> newLookUpConverterClauses = GetClausesFromXML(contents);
					//Ok this is a bit dirty. Essentially scrub an auto inserted empty clause if there is one inserted.
					if (Clauses.Count == 1)
					{
						LookUpConverterClause clause = Clauses[0];
						if ((clause.Type == LookUpConverterClauseTypes.Is) && string.IsNullOrEmpty(clause.CompareTo) && string.IsNullOrEmpty(clause.ToValue))
						{
							Clauses.Clear();
						}
					}

					for (var i = 0; i < newLookUpConverterClauses.Count; i++)
					{
						LookUpConverterClause newLookUpClause = newLookUpConverterClauses[i];
						// Each pasted clause is added as a new clause built from its values, so
						// the collection owns the clause and numbers it.
						Clauses.Add(newLookUpClause.Type, newLookUpClause.CompareTo, newLookUpClause.ToValue);
					}
				}
			}
			catch (Exception) // Ignore..                                                        
			{
			}
		}

		private void ExecuteSaveAsConverter(object sender, ExecutedRoutedEventArgs e)
		{
			if (_LookUpConverter != null)
			{
				IDataReference pointerToSavedConverter;
				_DialogManager.SaveConverter(_LookUpConverter, out pointerToSavedConverter);
			}
		}

		private void ExecuteSaveConverter(object sender, ExecutedRoutedEventArgs e)
		{
			if (_LookUpConverter != null)
			{
				IDataReference pointerToSavedConverter;
				_DialogManager.SaveConverter(_LookUpConverter, out pointerToSavedConverter);
			}
		}

		#endregion Execute routed commands

		private List<LookUpConverterClause> GetClausesFromXML(string xmlData)
		{
			var clauses = new List<LookUpConverterClause>();

			if (!string.IsNullOrEmpty(xmlData))
			{
				try
				{
					// Expects the shape written by SelectedToXml: a root element holding a
					// "Converter" element with one element per clause. Malformed XML, or a root
					// without "Converter", returns the clauses parsed so far, which may be none.
					var moxieDataConverter = XElement.Parse(xmlData);

					if (moxieDataConverter.HasElements)
					{
						XElement converter = moxieDataConverter.Element("Converter");

						foreach (XElement clause in converter.Elements())
						{
							// Clause elements without attributes are skipped. Attribute names are
							// matched without regard to case.
							if (clause.HasAttributes)
							{
								var converterClause = new LookUpConverterClause();
								foreach (XAttribute atrribute in clause.Attributes())
								{
									if (string.Compare(atrribute.Name.ToString(), "Type", StringComparison.OrdinalIgnoreCase) == 0)
									{
										var type = 0;
										// A Type that does not parse leaves 0, cast to the enum's
										// zero value. Numbers out of range are cast unchecked.
										int.TryParse(atrribute.Value, out type);
										converterClause.Type = (LookUpConverterClauseTypes)type;
									}
									if (string.Compare(atrribute.Name.ToString(), "CompareTo", StringComparison.OrdinalIgnoreCase) == 0)
									{
										converterClause.CompareTo = atrribute.Value;
									}
									if (string.Compare(atrribute.Name.ToString(), "ToValue", StringComparison.OrdinalIgnoreCase) == 0)
									{
										converterClause.ToValue = atrribute.Value;
									}
								}
								clauses.Add(converterClause);
							}
						}
					}
				}
				catch (Exception) // Ignore..                                                        
				{
					return clauses;
				}
			}
			return clauses;
		}

		/// <summary>
		/// Gets the selected item if there is one.
		/// </summary>
		/// <returns></returns>
		private object GetSelectedItem()
		{
			if (View != null)
			{
				return View.SelectedItem;
			}
			return null;
		}

		/// <summary>
		/// Notifies all subscribers that a property has changed by calling OnPropertyChanged.
		/// </summary>
		/// <param name="propertyName">Name of the property.</param>
		private void OnPropertyChanged(string propertyName)
		{
			if (_PropertyChanged != null)
			{
				_PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Procees the xmlData and replaces the model of the collection view
		/// with the converter that as read from it
		/// </summary>
		/// <param name="xmlData"></param>
		private void ProcessCopyData(string xmlData)
		{
			string source = xmlData;
			IValueConverter valueConverter = null;
			try
			{
				// Deserialization failures other than PresentationLoadException propagate to the
				// caller. A null result is turned into one, so it gets the same message.
				valueConverter = ZoneSerializer.Deserialize<IValueConverter>(source, null);
				if (valueConverter == null)
				{
					throw new PresentationLoadException();
				}
			}
			catch (PresentationLoadException)
			{
				_DialogManager.ShowMessageBox(
					Properties.Resources.UnableToReadConverterFile, Properties.Resources.InvalidConverter, MessageBoxButton.OK, MessageBoxImage.Exclamation, MessageBoxResult.OK);
			}
			if (valueConverter != null)
			{
				var storedConvertor = valueConverter as LookUpConverter;
				//Merge it in with ours.
				if ((_LookUpConverter != null) && (storedConvertor != null))
				{
					/// check that we can merge the two converters first
					/// if one converter has otherwise rule and this converter has otherwise and they are not the same, then ask the user what to do
					if (storedConvertor.UseFallbackValue)
					{
						// Both converters have a fallback. Yes takes the incoming one, No keeps
						// the current one, and Cancel stops the whole import, so no clauses are
						// added.
						if (_LookUpConverter.UseFallbackValue)
						{
							MessageBoxResult fallBackResults = _DialogManager.ShowMessageBox(Dialogs.DataConverter.Resources.OtherwiseConflictMessage, Dialogs.DataConverter.Resources.OtherwiseRuleTitle, MessageBoxButton.YesNoCancel,
							                                                                 MessageBoxImage.Question, MessageBoxResult.Cancel);
							if (fallBackResults == MessageBoxResult.Cancel)
							{
								return;
							}
							if (fallBackResults == MessageBoxResult.Yes)
							{
								UseFallbackValue = storedConvertor.UseFallbackValue;
								FallbackValue = storedConvertor.FallbackValue;
							}
						}
						else
						{
							// The current converter has no fallback, so the incoming one is taken
							// without asking.
							UseFallbackValue = storedConvertor.UseFallbackValue;
							FallbackValue = storedConvertor.FallbackValue;
						}
					}
					//Ok this is a bit dirty. Essentially scrub an auto inserted empty clause if there is one inserted.
					if (Clauses.Count == 1)
					{
						LookUpConverterClause clause = Clauses[0];
						if ((clause.Type == LookUpConverterClauseTypes.Is) && string.IsNullOrEmpty(clause.CompareTo) && string.IsNullOrEmpty(clause.ToValue))
						{
							Clauses.Clear();
						}
					}

					// Incoming clauses are added after the existing ones, never replacing them.
					for (var i = 0; i < storedConvertor.Clauses.Count; i++)
					{
						LookUpConverterClause clause = storedConvertor.Clauses[i];
						Clauses.Add(clause.Type, clause.CompareTo, clause.ToValue);
					}
				}
			}
		}

		/// <summary>
		/// Controlls the copy command path.
		/// <para>
		/// Puts the collection of converter clauses in XML format on the clip board so
		/// that they can be pasted into a new converter.</para>
		/// </summary>
		/// <param name="selected">The collection of converter clauses.</param>
		/// <returns></returns>
		private string SelectedToXml(IList selected)
		{
			if (selected != null)
			{
				// The version attribute is written for reference only; GetClausesFromXML does not
				// read it.
				var moxieDataConverter = new XElement("MoxieDataconverter", new XAttribute("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString()));
				var converter = new XElement("Converter");
				// Every item must be a LookUpConverterClause, or the cast throws. Items are
				// written in selection order, and Type is written as its integer value.
				foreach (LookUpConverterClause item in selected)
				{
					var type = (int)item.Type;
					var clause = new XElement("Clause", new XAttribute("Type", type.ToString()), new XAttribute("CompareTo", item.CompareTo), new XAttribute("ToValue", item.ToValue));
					converter.Add(clause);
				}

				moxieDataConverter.Add(converter);
				return moxieDataConverter.ToString();
			}

			return String.Empty;
		}

		/// <summary>
		/// Takes a set of Selected Converters and the storage area from the calling class and inserts the correct converter into the storage area
		/// </summary>
		/// <param name="selectedConverters"></param>
		/// <param name="storageForUpdatedConverters"></param>
		/// <param name="targetType"></param>
		private void SetupConverterStorage(IList<IValueConverter> selectedConverters, IList<IValueConverter> storageForUpdatedConverters, Type targetType)
		{
			_StorageForUpdatedConverters = storageForUpdatedConverters;
			// Cleared before filling, so index 0 is always the converter created or cloned here.
			_StorageForUpdatedConverters.Clear();
			// With no selection, a new converter with one empty placeholder clause is created, so
			// the grid has a row to edit.
			if (selectedConverters.Count == 0)
			{
				var newConverter = new LookUpConverter();
				newConverter.Clauses.Add();
				newConverter.TargetType = targetType;
				_StorageForUpdatedConverters.Add(newConverter);
			}
			else
			{
				IEnumerable<LookUpConverter> lookupConverters = selectedConverters.OfType<LookUpConverter>().Where(l => l != null);

				foreach (LookUpConverter lookUpConverter in lookupConverters)
				{
					// Clones are stored so that edits do not touch the caller's converters until
					// the caller takes them from storage.
					LookUpConverter newConverter = lookUpConverter.Clone();
					newConverter.TargetType = targetType;
					_StorageForUpdatedConverters.Add(newConverter);
				}
				// An external file converter is copied only when it is the first selected
				// converter. If lookup converters were also present, it lands after them.
				var externalFileConverter = selectedConverters[0] as ExternalFileConverter;
				if (externalFileConverter != null)
				{
					var externalUpdatedConverter = new ExternalFileConverter();
					externalUpdatedConverter.ExternalFile = externalFileConverter.ExternalFile;
					_StorageForUpdatedConverters.Add(externalUpdatedConverter);
				}
			}
			// Only the first stored converter is edited. If it is not a LookUpConverter, for
			// example when only an external file converter was selected, construction fails.
			_LookUpConverter = _StorageForUpdatedConverters[0] as LookUpConverter;
			if (_LookUpConverter != null)
			{
				Clauses = _LookUpConverter.Clauses;
				// Set through the properties, so the view and IsFallbackValueEnabled pick them up.
				// FallbackValue is written back into the same converter it was read from.
				UseFallbackValue = _LookUpConverter.UseFallbackValue;
				FallbackValue = _LookUpConverter.FallbackValue;
				_LookUpConverter.ShowAllButtons = _ShowAllButtons;

				// If the control is read only then disable all the clauses so that they are not edittable..
				if (_IsReadOnly && Clauses != null)
				{
					foreach (LookUpConverterClause clause in Clauses)
					{
						clause.IsEnabled = false;
					}
				}
			}
			else
			{
				throw new PresentationLoadException();
			}
		}

		#endregion private methods...
	}
}
