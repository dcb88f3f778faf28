using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Windows;
using System.ComponentModel;

namespace Daltemex.Presentation.Controls.Dialogs
{
	/// <summary>
	/// Offers the display locale's own negative currency pattern plus one alternative, and keeps
	/// the selection in step when the locale changes.
	/// </summary>
	public class NegativeCurrencyDisplayModel : System.ComponentModel.INotifyPropertyChanged
	{
		System.Globalization.CultureInfo 	_Locale; // The display locale 
		List<int>							_NegativeCurrencyPatterns;
		int									_SelectedNegativeCurrencyPattern = 1; // default

		public System.Globalization.CultureInfo Locale
		{
			get {return _Locale;}
			set
			{
				if(_Locale != value)
				{
					_Locale = value;
					OnPropertyChanged("Locale");

					// Runs after the Locale notification, so listeners see the new locale before
					// the pattern list and the selection change.
					OnLocaleChanged();
				}
			}
		}
				
		public int SelectedNegativeCurrencyPattern
		{
			get {return _SelectedNegativeCurrencyPattern;}
			set
			{
				if(_SelectedNegativeCurrencyPattern != value)
				{
					_SelectedNegativeCurrencyPattern = value;
					OnPropertyChanged("SelectedNegativeCurrencyPattern");
				}
			}
		}

		public IEnumerable<int> SupportedNegativeCurrencyPatterns
		{
			get {return _NegativeCurrencyPatterns;}
		}

		void OnLocaleChanged()
		{
			// save the currently selected index
			int selIdx = 0;

			// The previous selection is kept by its position in the list, not by its value; a
			// value missing from the old list gives -1 and is not restored.
			if( _NegativeCurrencyPatterns != null )
				selIdx = _NegativeCurrencyPatterns.IndexOf( SelectedNegativeCurrencyPattern );

			// changing the currency locale; update supported patterns
			_NegativeCurrencyPatterns = GetCurrencyNegativePatternsSupported();
			OnPropertyChanged("SupportedNegativeCurrencyPatterns");

			// if the currently selected index is in range then select it 
			if( _NegativeCurrencyPatterns != null && selIdx >= 0 && _NegativeCurrencyPatterns.Count > selIdx )
				SelectedNegativeCurrencyPattern = _NegativeCurrencyPatterns[selIdx];
	
			// for patterns with only one option - use that	
			if(_NegativeCurrencyPatterns != null && _NegativeCurrencyPatterns.Count == 1)
				SelectedNegativeCurrencyPattern = _NegativeCurrencyPatterns[0];
		}

		/// <summary>
		/// The locale's own pattern always comes first, so when a previous selection sat at
		/// position 0, the new locale's native pattern is selected.
		/// </summary>
		List<int> GetCurrencyNegativePatternsSupported()
		{
			var result = new List<int>();

			// With no locale the list is empty, so the current selection is left unchanged.
			if(_Locale == null) 
				return result;	// empty
				
			// Required Patterns for Currency 
			// 0 - ($n), 1 - -$n, 2 - $-n, 3 - $n-, 4 - (n$), 5 - -n$, 6 - n-$, 7 - n$-, 
			// 12 - $- n, 13 - n- $, 14 - ($ n), 15 - (n $) 

			// note. the above patterns may not be supported for some culture, so here we need to find patterns that are
			int curPatVal = Locale.NumberFormat.CurrencyNegativePattern;	// 0..15
			// Patterns outside the rules below, for example 10, get a list of one, which
			// OnLocaleChanged then selects.
			result.Add(curPatVal);	// always add

			// add 0 ($n), - ADD IF: CurPatVal in [1, 2, 3]
			if(curPatVal == 1 || curPatVal == 2 || curPatVal == 3)
				result.Add(0);

			// add 1 -$n - ADD IF: CurPatVal in [0]
			if(curPatVal == 0)
				result.Add(1);

			// add 4 (n$) - ADD IF: CurPatVal in[5, 6, 7]
			if(curPatVal == 5 || curPatVal == 6 || curPatVal == 7)
				result.Add(4);
				
			// add 5 -n$ - ADD IF: CurPatVal in [4]
			if(curPatVal == 4)
				result.Add(5);

			// add 14 ($ n) - ADD IF: CurPatVal in [9, 11, 12]
			if(curPatVal == 9 || curPatVal == 11 || curPatVal == 12)
				result.Add(14);
			
			// add 9 (-$ n) - ADD IF: CurPatVal in [14]
			if(curPatVal == 14)
				result.Add(9);

			// add 15 (n $) - ADD IF: CurPatVal in [8, 10, 13]
			if(curPatVal == 8 || curPatVal == 10 || curPatVal == 13)
				result.Add(15);

			// add 8 (-n $) - ADD IF: CurPatVal in [15]
			if(curPatVal == 15)
				result.Add(8);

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

		event PropertyChangedEventHandler _PropertyChanged;
		public event PropertyChangedEventHandler PropertyChanged
		{
			add {_PropertyChanged += value;}
			remove {_PropertyChanged -= value;}
		}
	}
}
