/*
 * Carries a property name and its new value as event data, set once in the constructor and never
 * checked for null.
 */
using System;
using System.Reactive.Subjects;

namespace Daltemex.Moxie.PropertyEditor
{
	public class PropertyValueChangedNotifierEventArgs : EventArgs
	{
		public string PropertyName { get; private set; }
		public object NewValue { get; private set; }

		public PropertyValueChangedNotifierEventArgs(string propertyName, object newValue)
		{
			NewValue = newValue;
			PropertyName = propertyName;
		}
	}
}
