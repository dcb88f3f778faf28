using System;
using System.Collections.Generic;

namespace Daltemex.Moxie.PropertyEditor
{
	/// <summary>Checks a value proposed for a property.</summary>
	public interface IPropertyValueValidator
	{
		/// <summary>Why the value is refused, or null when it is valid.</summary>
		string GetValidationMessage(object value);
	}

	/// <summary>The validators of the properties of an edited object, by property name.</summary>
	public class PropertyValueValidatorManager
	{
		private readonly Dictionary<string, List<IPropertyValueValidator>> _Validators = new Dictionary<string, List<IPropertyValueValidator>>(StringComparer.Ordinal);

		public void AddValueValidator(string propertyName, IPropertyValueValidator validator)
		{
			if (propertyName == null)
				throw new ArgumentNullException(nameof(propertyName));
			if (validator == null)
				throw new ArgumentNullException(nameof(validator));
			List<IPropertyValueValidator> list;
			if (!_Validators.TryGetValue(propertyName, out list))
				_Validators[propertyName] = list = new List<IPropertyValueValidator>();
			list.Add(validator);
		}

		public bool RemoveValueValidators(string propertyName)
		{
			return _Validators.Remove(propertyName);
		}

		public bool HasValidator(string propertyName)
		{
			return propertyName != null && _Validators.ContainsKey(propertyName);
		}

		/// <summary>The first refusal of the property's validators, in the order they were added; null when all accept.</summary>
		public string GetValidationMessage(string propertyName, object value)
		{
			List<IPropertyValueValidator> list;
			if (propertyName == null || !_Validators.TryGetValue(propertyName, out list))
				return null;
			foreach (var validator in list)
			{
				var message = validator.GetValidationMessage(value);
				if (message != null)
					return message;
			}
			return null;
		}

		public bool IsValid(string propertyName, object value)
		{
			return GetValidationMessage(propertyName, value) == null;
		}
	}
}
