/*
 * Routed commands that the field chooser's templates raise and FieldChooserWindow handles through
 * its command bindings. The window binds the two toggle commands in its parameterless constructor,
 * and the search, clean and select commands in the list-taking one. The toggle commands need a
 * bool parameter.
 */
using System.Windows.Input;

namespace Daltemex.Controls
{	public static class SelectorFieldWrapperCommands
	{
		#region Properties
		#endregion

		#region Constructor
		#endregion
		
		#region Event Handling Methods

		#endregion

		#region Public Methods
		#endregion

		#region Private and Protected Methods
		#endregion
		
		#region Static
		
		public static readonly RoutedCommand ToggleFieldSelection = new RoutedCommand("ToggleFieldSelection", typeof(SelectorFieldWrapperCommands));
		public static readonly RoutedCommand ToggleAllGroupFieldsSelection = new RoutedCommand("ToggleAllGroupFieldsSelection", typeof(SelectorFieldWrapperCommands));              
        public static readonly RoutedCommand TextChangedCommand = new RoutedCommand("TextChangedCommand", typeof(SelectorFieldWrapperCommands));
		public static readonly RoutedCommand CleanSearch = new RoutedCommand("CleanSearch", typeof(SelectorFieldWrapperCommands));
		public static readonly RoutedCommand SelectField = new RoutedCommand("SelectField", typeof(SelectorFieldWrapperCommands));
		#endregion
	}
}
