/*
 * Wraps a list of locator strings for data binding. The list passed in is kept as the same object,
 * so later changes by the caller show through Locators.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Daltemex.Controls.Dialogs
{
	public class RelationshipItems : INotifyPropertyChanged
	{
		#region Events

		public event PropertyChangedEventHandler PropertyChanged
		{
			add { _propertyChanged += value; }
			remove { _propertyChanged -= value; }
		}
		private event PropertyChangedEventHandler _propertyChanged;

		#endregion Events

		#region Properties

		public List<String> Locators { get; private set; }

		#endregion Properties

		#region Constructors
		public RelationshipItems(List<String> locators)
		{
			Locators = locators;
		}
		#endregion Constructors

		#region Methods

		/// <summary>
		/// Copies the delegate before the null test so a concurrent unsubscribe cannot cause a null
		/// call.
		/// </summary>
		private void OnPropertyChanged(String propertyName)
		{
			var handler = _propertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion Methods
	}
}
