/*
 * Keeps the negative number patterns a dialog may offer for one display locale, together with the
 * pattern chosen from them. Setting Locale rebuilds the list, raises change notifications, and
 * moves the selection onto the list when needed.
 */
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using System.ComponentModel;

namespace Daltemex.Presentation.Controls.Dialogs
{
	public class NegativeNumberDisplayModel : System.ComponentModel.INotifyPropertyChanged
	{
		System.Globalization.CultureInfo 	_Locale; // The display locale 
		List<int>							_NegativeNumberPatterns;
		int									_SelectedNegativeNumberPattern = 1; // default

		public System.Globalization.CultureInfo Locale
		{
			get {return _Locale;}
			set
			{
				if(_Locale != value)
				{
					_Locale = value;
					OnPropertyChanged("Locale");

					OnLocaleChanged();
				}
			}
		}
				
		public int SelectedNegativeNumberPattern
		{
			get {return _SelectedNegativeNumberPattern;}
			set
			{
				if(_SelectedNegativeNumberPattern != value)
				{
					_SelectedNegativeNumberPattern = value;
					OnPropertyChanged("SelectedNegativeNumberPattern");
				}
			}
		}

		public IEnumerable<int> SupportedNegativeNumberPatterns
		{
			get {return _NegativeNumberPatterns;}
		}

		void OnLocaleChanged()
		{
			// changing the number locale; update supported patterns
			_NegativeNumberPatterns = GetNumberNegativePatternsSupported();
			OnPropertyChanged("SupportedNegativeNumberPatterns");

			// A selection of 0 is kept because 0 is always in the list; any other value is
			// replaced by the first entry, so a locale with pattern 1 gives the list [1, 0] and
			// selection 1.
			if(_NegativeNumberPatterns != null && _NegativeNumberPatterns.Count > 0 && SelectedNegativeNumberPattern != 0)
				SelectedNegativeNumberPattern = _NegativeNumberPatterns[0];
		}

		List<int> GetNumberNegativePatternsSupported()
		{
			var result = new List<int>();

			// The locale's own pattern comes first; with no locale the list is just [0], and a
			// locale whose pattern is already 0 yields 0 twice.
			if(_Locale != null)
				result.Add(Locale.NumberFormat.NumberNegativePattern);

			// to override some cultures that just support one pattern; e.g: am-ET
			result.Add(0);	// (0.00), required for every culture

			return result;
		}

		void OnPropertyChanged(string propertyName)
		{
			var handler = _PropertyChanged;
			if(handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Backing delegate behind the explicit PropertyChanged accessors, copied to a local in
		/// OnPropertyChanged before it is invoked.
		/// </summary>
		event PropertyChangedEventHandler _PropertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add {_PropertyChanged += value;}
			remove {_PropertyChanged -= value;}
		}
	}
}
