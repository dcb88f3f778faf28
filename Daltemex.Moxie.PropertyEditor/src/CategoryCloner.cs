using System;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>
	///     Helper class that can construct a same-type same-settings copy of a category given the source category and a
	///     new name for the target.
	/// </summary>
	public static class CategoryCloner
	{
		/// <summary>
		/// Constructs a same-type same-settings copy of a category given the source category 
		/// and a new name for the target.
		/// </summary>
		/// <param name="original">Source to copy settings from.</param>
		/// <param name="newName">New name for the copy.</param>
		public static Category GetClone(Category original, string newName)
		{
			// Both checks run before any copying, so a bad argument never yields a half-built
			// category.
			if (original == null) { throw new ArgumentNullException(nameof(original)); }
			if (newName == null) { throw new ArgumentNullException(nameof(newName)); }
			if (string.IsNullOrWhiteSpace(newName))
				throw new ArgumentException("Parameter cannot be empty or whitespace.", nameof(newName));

			// Only the listed settings carry over; the name always comes from newName, never from
			// the original.
			Category retVal = new Category(newName)
			{
				DisplayName = original.DisplayName,
				Description = original.Description,
				HelpId = original.HelpId,
				IconSource = original.IconSource,
				IsExpanded = original.IsExpanded,
				IsSelectable = original.IsSelectable,
				IsVisible = original.IsVisible,
				SortKey = original.SortKey
			};
			return retVal;
		}
	}
}
