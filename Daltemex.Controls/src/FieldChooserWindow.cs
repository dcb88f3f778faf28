/*
 * A PropertyWindow for picking fields wrapped in SelectorFieldWrapper, with two modes chosen by
 * the constructor. The parameterless constructor gives a check-list with per-field and per-group
 * toggle commands, and AllSelected tracks whether every field of the selected group is checked.
 * The list-taking constructor gives a search dialog: it filters and sorts the given wrappers by
 * name and closes with DialogResult true on the SelectField command. Commands raised by the
 * ResourceManager templates reach the handlers through each constructor's CommandBindings.
 * SelectedFields reads and sets check states over the current Properties view.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Collections;
using System.Windows.Controls;


namespace Daltemex.Controls
{	public sealed class FieldChooserWindow : PropertyWindow
	{
		#region Properties
		
		/// <summary>
		/// True when every wrapper in the selected group is checked. The toggle handlers and group
		/// changes keep it up to date.
		/// </summary>
		public bool AllSelected
		{	get { return (bool)GetValue(AllSelectedProperty); }
			set { SetValue(AllSelectedProperty, value); }
		}		
		/// <summary>
		/// The full unfiltered list from the list-taking constructor. It stays null with the
		/// parameterless constructor, which binds no TextChanged command, so ExecuteTextChanged
		/// never reads it there.
		/// </summary>
		private List<SelectorFieldWrapper> _originalMetadata;		public string SearchField
		{	get { return (string)GetValue(SearchFieldProperty); }
			set { SetValue(SearchFieldProperty, value); }
		}

		#endregion
	
		#region Constructor

		/// <summary>
		/// Binds only the two toggle commands, so the search and select commands are not handled in
		/// this mode.
		/// </summary>
		public FieldChooserWindow()
		{	CommandBindings.Add(new CommandBinding(SelectorFieldWrapperCommands.ToggleAllGroupFieldsSelection, new ExecutedRoutedEventHandler(ExecuteToggleAllFields)));
			CommandBindings.Add(new CommandBinding(SelectorFieldWrapperCommands.ToggleFieldSelection, new ExecutedRoutedEventHandler(ExecuteToggleField)));
			HeaderTemplate = ResourceManager.MetadataFieldSelectorHeaderTemplate;
			HeaderTemplateSelector = null;
			PropertyTemplate = ResourceManager.SelectorFieldWrapperDataTemplate;
			Title = Daltemex.Controls.Properties.Resources.MetadataPropertyWindowTitle;
		}
		
		/// <summary>
		/// Binds only the search and select commands, so the toggle handlers don't run in this
		/// mode.
		/// </summary>
		public FieldChooserWindow(List<SelectorFieldWrapper> OriginalMetadata)
		{	_originalMetadata = OriginalMetadata;
			
			CommandBindings.Add(new CommandBinding(SelectorFieldWrapperCommands.TextChangedCommand, new ExecutedRoutedEventHandler(ExecuteTextChanged)));
			CommandBindings.Add(new CommandBinding(SelectorFieldWrapperCommands.SelectField, new ExecutedRoutedEventHandler(ExecuteSelectField)));
			CommandBindings.Add(new CommandBinding(SelectorFieldWrapperCommands.CleanSearch, new ExecutedRoutedEventHandler(ExecuteCleanSearch), new CanExecuteRoutedEventHandler(CanExecuteCleanSearch)));
			
			HeaderTemplate = ResourceManager.MetadataFieldSelectorHeaderSearchTemplate;
			HeaderTemplateSelector = null;
			PropertyTemplate = ResourceManager.SelectorFieldSingleDataTemplate;
			Title = Daltemex.Controls.Properties.Resources.MetadataSelectWindowTitle;
		}

		#endregion

		#region Event Handling Methods

		private void CanExecuteCleanSearch(object sender, CanExecuteRoutedEventArgs e)
        {
			e.CanExecute = true;
        }
		
		private void ExecuteCleanSearch(object sender, ExecutedRoutedEventArgs e)
        {
			SearchField = string.Empty;
        }

		private void ExecuteSelectField(object sender, ExecutedRoutedEventArgs e)
		{		DialogResult = true;
				Close();
		}

		/// <summary>
		/// Reads the trimmed text of the TextBox that raised the command. Blank text shows every
		/// wrapper, sorted by field Name. Other text keeps the names that contain it, ignoring
		/// case, so "nam" matches "FileName". Each call replaces Properties with a new view.
		/// </summary>
		private void ExecuteTextChanged(object sender, ExecutedRoutedEventArgs e)
        {	
			TextBox txt = e.OriginalSource as TextBox;
			string searchText = string.Empty;
			
			if(txt != null)
            {	searchText = txt.Text.Trim();
            }
			else
            {	searchText = string.Empty; }
			
			if (string.IsNullOrWhiteSpace(searchText))
            {	Properties = new ListCollectionView(_originalMetadata.OrderBy(f => f.Field.Name.ToString()).ToList());  }
			else
			{	List<SelectorFieldWrapper> returnMetadata = _originalMetadata.Where(f => f.Field.Name.ToString().IndexOf(searchText, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(f => f.Field.Name.ToString()).ToList();
				Properties = new ListCollectionView(returnMetadata);
			}
        }

		private void ExecuteToggleAllFields(object sender, ExecutedRoutedEventArgs e)
		{	
			CheckBox chkBox = e.OriginalSource as CheckBox;
			
			// The parameter must be a boxed bool, or this cast throws.
			bool onOffBoolean = (bool)e.Parameter;
			
			if (chkBox != null)
			{	CollectionViewGroup group = chkBox.DataContext as CollectionViewGroup;
				
				if (group != null)
				{	foreach (SelectorFieldWrapper f in group.Items.OfType<SelectorFieldWrapper>())
					{	f.IsSelected = onOffBoolean;
					}
					// Takes the toggled value even when the toggled group isn't the selected one.
					AllSelected = onOffBoolean;
				}
			}
		}

		private void ExecuteToggleField(object sender, ExecutedRoutedEventArgs e)
		{	
			CheckBox chkBox = e.OriginalSource as CheckBox;
			
			bool onOffBoolean = (bool)e.Parameter;
			
			if (chkBox != null)
			{	SelectorFieldWrapper w = chkBox.DataContext as SelectorFieldWrapper;
				
				if (w != null)
				{	w.IsSelected = onOffBoolean;
				
					// Unchecking one field is enough to clear AllSelected. Checking one means the
					// rest of the selected group must be rescanned.
					if (onOffBoolean == false)
					{	AllSelected = false;	}
					else
					{	CollectionViewGroup group = SelectedGroup as CollectionViewGroup;
						UpdateAllSelectedFromGroupItems(group);
					}
				}
			}
		}

		#endregion

		#region Public Methods

		#endregion
		
		#region Private and Protected Methods

		protected override void OnSelectedGroupChanged()
		{	
			CollectionViewGroup GroupSelected = SelectedGroup as CollectionViewGroup;
			
			// The "All" and "Metadata" groups, matched ignoring case, use the sorted view. Every
			// other group uses the unsorted one.
			if (GroupSelected != null && (GroupSelected.Name.ToString().Equals("All", StringComparison.OrdinalIgnoreCase) || GroupSelected.Name.ToString().Equals("Metadata", StringComparison.OrdinalIgnoreCase)))
			{	Properties = FieldChooser.SortedPropertiesView;	}
			else
			{	Properties = FieldChooser.UnsortedPropertiesView;	}
				// Runs for both branches, so AllSelected reflects the new group before the base
				// handler runs.
				UpdateAllSelectedFromGroupItems(GroupSelected);
				base.OnSelectedGroupChanged();
		}

		public IList<LocalizedItem> SelectedFields
		{	get
			{	var selectedFields = Properties.OfType<SelectorFieldWrapper>().Distinct().Where(f => f.IsSelected).Select(f => f.Field);
				return selectedFields.ToList();
			}
			set
			{
				SelectFields(value);
			}
		}
		
		/// <summary>
		/// Null unchecks every wrapper. A list only checks matches and never unchecks others.
		/// Contains compares LocalizedItem by reference, so callers must pass the same instances
		/// the wrappers hold. Calling this before Properties is set throws.
		/// </summary>
		private void SelectFields(IList<LocalizedItem> fields)
		{	if (Properties != null)
			{	if (fields == null)
				{	foreach (var p in Properties.OfType<SelectorFieldWrapper>())
					{	p.IsSelected = false;	}
				}
				else
				{	IEnumerable<SelectorFieldWrapper> selectedProperties = Properties.OfType<SelectorFieldWrapper>().Where(p => fields.Contains(p.Field));
					
					foreach (var w in selectedProperties)
					{	w.IsSelected = true;	}
				}
			}
			else
			{	throw new InvalidOperationException("Properties must be assigned before assigning the selected fields.");	}
		}
		
		private void UpdateAllSelectedFromGroupItems(CollectionViewGroup group)
		{
			if (group != null)
			{	AllSelected = group.Items.OfType<SelectorFieldWrapper>().All(f => f.IsSelected);
			}
			else
			{	AllSelected = false;	}
		}


		#endregion
		
		#region Static

		public static readonly DependencyProperty AllSelectedProperty = DependencyProperty.Register("AllSelected", typeof(bool), typeof(FieldChooserWindow), new UIPropertyMetadata(false));
		/// <summary>
		/// Cleared by the CleanSearch command.
		/// </summary>
		public static readonly DependencyProperty SearchFieldProperty = DependencyProperty.Register("SearchField", typeof(string), typeof(FieldChooserWindow), new UIPropertyMetadata(string.Empty));

		#endregion
	}
}
