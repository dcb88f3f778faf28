/*
 * Validates a data server path entered through a WPF binding. Empty or non-string input fails with
 * the empty-path message; otherwise LocatorTokenizer.IsLocator decides between a valid result and
 * the invalid-path message.
 */
using System.Globalization;
using System.Windows.Controls;
using Daltemex.SyncManager.Properties;
using Daltemex.Data;

namespace Daltemex.SyncManager
{
	public class DataServerPathValidationRule : ValidationRule
	{
		#region Validate Method

		///<summary>
		///When overridden in a derived class, performs validation checks on a value.
		///</summary>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			// A value that is not a string becomes null here and so fails as empty.
			string DSPath = value as string;

			if (string.IsNullOrEmpty(DSPath))
			{
				return new ValidationResult(false, Resources.InvalidDataServerPathEmpty);
			}

			if (LocatorTokenizer.IsLocator(DSPath))
			{
				return ValidationResult.ValidResult;
			}
			else
			{
				return new ValidationResult(false, Resources.InvalidDataServerPath);
			}
		}

		#endregion Validate Method
	}
}
