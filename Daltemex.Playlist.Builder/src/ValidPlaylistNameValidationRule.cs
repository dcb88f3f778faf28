using System;
using System.Windows.Controls;
using Daltemex.Playlists.Builder.Properties;

namespace Daltemex.Playlists.Builder
{
	/// <summary>
	/// Validates that a playlist name is not null or empty
	/// </summary>
	public sealed class ValidPlaylistNameValidationRule : ValidationRule
	{
		#region Methods

		/// <summary>
		/// Called when value is subject to validation
		/// </summary>
		/// <param name="value">the value to validate</param>
		/// <remarks>Validate a playlist name as valid or not;
		///			Valid - name must be not null or empty.</remarks>
		/// <returns>indication of whether name is valid or not</returns>
		public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
		{
			// A value that is not a string becomes null here, so it fails validation the same way
			// a missing or empty name does.
			string inputValue = value as string;
			// Only null and empty are rejected; a name made only of whitespace passes.
			if (String.IsNullOrEmpty(inputValue))
			{
				return new ValidationResult(false, Resources.ErrorPlaylistNameEmpty);
			}
			return ValidationResult.ValidResult;
		}

		#endregion // Methods
	}
}
