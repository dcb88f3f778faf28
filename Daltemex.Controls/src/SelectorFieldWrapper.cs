/*
 * Wraps a LocalizedItem field together with the groups it belongs to and two bindable flags.
 * IsEnabled and IsSelected raise PropertyChanged, so bound controls follow changes made in code,
 * as the field chooser's toggle handlers do.
 */
using System.ComponentModel;

namespace Daltemex.Controls
{	public class SelectorFieldWrapper : INotifyPropertyChanged
    {
		#region Properties
		
		public LocalizedItem Field { get; private set; }
		/// <summary>
		/// Read by SelectorFieldGroupDescription for grouping. Unlike Field, it can be replaced
		/// after construction.
		/// </summary>
		public LocalizedItem[] Groups { get; set; }		public bool IsEnabled
		{	get { return _IsEnabled; }
			set
			{	_IsEnabled = value;
				OnPropertyChanged("IsEnabled");
			}
		}
        public bool IsSelected
        {   get { return _IsSelected; }
            // Raises PropertyChanged on every set, even when the value is unchanged.
            set { _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }
		/// <summary>
		/// Fields start enabled and unselected.
		/// </summary>
		private bool _IsEnabled = true;
		private bool _IsSelected;
		#endregion

		#region Constructor

		public SelectorFieldWrapper(LocalizedItem field, LocalizedItem[] groups)
        {
            Field = field;
            Groups = groups;
        }
		
		#endregion
		
		#region Event Handling Methods
		#endregion

		#region Public Methods
		#endregion

		#region Private and Protected Methods
		
		void OnPropertyChanged(string propertyName)
		{	if (PropertyChanged != null)
			{	PropertyChanged(this, new PropertyChangedEventArgs(propertyName));	}
		}
		
		#endregion
		#region IPropertyChangedEvent Members
		
		public event PropertyChangedEventHandler PropertyChanged;

		#endregion
	}
}
