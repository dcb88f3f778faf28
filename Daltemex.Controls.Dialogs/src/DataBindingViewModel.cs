/*
 * Holds the state of a data-binding dialog as bindable properties. Each setter stores the new
 * value and raises PropertyChanged with the property's name only when the value differs, so
 * writing back an equal value notifies no one. Checking AnimatedIsChecked or
 * UseDataConverterIsChecked also turns on its expander flag, which raises a second notification
 * after the first. Commands, the converter list and the current-converter properties are plain
 * auto-properties and raise nothing when reassigned.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace Daltemex.Controls.Dialogs
{
	public class DataBindingViewModel : INotifyPropertyChanged
{
	#region Events

	public event PropertyChangedEventHandler PropertyChanged;
	/// <summary>
	/// Copies the delegate to a local first, so a handler removed on another thread between the
	/// null test and the call cannot leave a null to invoke. With no subscribers nothing happens.
	/// </summary>
	private void OnPropertyChanged(String propertyName)
	{
		PropertyChangedEventHandler handler = PropertyChanged;
		if (handler != null)
		{
			handler(this, new PropertyChangedEventArgs(propertyName));
		}
	}

	#endregion Events
	#region Initialized Fields

	/// <summary>
	/// Holds a TimeSpan, not a number, and starts at one second. The TimeSpanToSecondsConverter in
	/// this document maps such a value to a seconds double and back; one second gives 1.0.
	/// </summary>
	private TimeSpan _animationDurationInSeconds = TimeSpan.FromSeconds(1);
	/// <summary>
	/// Starts at -1 rather than 0, so the first assignment of 0 still counts as a change and is
	/// announced.
	/// </summary>
	private double _splitterPosition = -1;
	#endregion Initialized Fields
	#region Private Fields

	private bool _animatedIsEnabled;
	private bool _animatedIsChecked;
	private bool _immediateIsChecked;
	private bool _useDataConverterIsChecked;
	private string _dataConverterDisplayText;
	private string _linkedConverterDataPath;
	private bool _removeButtonIsEnabled;
	private bool _selectButtonIsEnabled;
	private bool _viewButtonIsEnabled;
	private bool _embedButtonIsEnabled;
	private bool _updateTypeExpanderIsOn;
	private bool _useConverterExpanderIsOn;
	private string _title;
	private string _databindingSourceLocator;
	#endregion Private Fields
	#region Public Constructors

	public DataBindingViewModel()
	{
		// The setter of SelectedConverters is private, so this one list instance lasts for the
		// object's life. Callers change its contents, and adding or removing entries raises no
		// PropertyChanged.
		SelectedConverters = new List<IValueConverter>(1);
	}

	#endregion Public Constructors
	#region Public Properties

	public bool AnimatedIsEnabled
	{
		get { return _animatedIsEnabled; }
		set
		{
			if (_animatedIsEnabled != value)
			{
				_animatedIsEnabled = value;
				OnPropertyChanged("AnimatedIsEnabled");
			}
		}
	}
	public TimeSpan AnimationDurationInSeconds
	{
		get { return _animationDurationInSeconds; }
		set
		{
			if (_animationDurationInSeconds != value)
			{
				_animationDurationInSeconds = value;
				OnPropertyChanged("AnimationDurationInSeconds");
			}
		}
	}
	public bool AnimatedIsChecked
	{
		get { return _animatedIsChecked; }
		set
		{
			if (_animatedIsChecked != value)
			{
				_animatedIsChecked = value;
				OnPropertyChanged("AnimatedIsChecked");
				// Unchecking leaves UpdateTypeExpanderIsOn as it was, so the expander stays on
				// once opened. Its setter adds its own notification only if the expander was off.
				if (value)
				{
					//if checked then display the UpdateType Expander
					UpdateTypeExpanderIsOn = true;
				}
			}
		}
	}
	public bool ImmediateIsChecked
	{
		get { return _immediateIsChecked; }
		set
		{
			if (_immediateIsChecked != value)
			{
				_immediateIsChecked = value;
				OnPropertyChanged("ImmediateIsChecked");
			}
		}
	}
	public bool UseDataConverterIsChecked
	{
		get { return _useDataConverterIsChecked; }
		set
		{
			if (_useDataConverterIsChecked != value)
			{
				_useDataConverterIsChecked = value;
				OnPropertyChanged("UseDataConverterIsChecked");
				// As with AnimatedIsChecked, only a true value touches UseConverterExpanderIsOn,
				// and clearing this flag does not close the expander.
				if (value)
				{
					//if checked then display the UseConverter Expander
					UseConverterExpanderIsOn = true;
				}
			}
		}
	}
	public string DataConverterDisplayText
	{
		get { return _dataConverterDisplayText; }
		set
		{
			// String inequality compares contents, so assigning an equal string from elsewhere
			// raises nothing. Null and empty count as different values and do raise a change.
			if (_dataConverterDisplayText != value)
			{
				_dataConverterDisplayText = value;
				OnPropertyChanged("DataConverterDisplayText");
			}
		}
	}
	public string LinkedConverterDataPath
	{
		get { return _linkedConverterDataPath; }
		set
		{
			if (_linkedConverterDataPath != value)
			{
				_linkedConverterDataPath = value;
				OnPropertyChanged("LinkedConverterDataPath");
			}
		}
	}
	public bool RemoveButtonIsEnabled
	{
		get { return _removeButtonIsEnabled; }
		set
		{
			if (_removeButtonIsEnabled != value)
			{
				_removeButtonIsEnabled = value;
				OnPropertyChanged("RemoveButtonIsEnabled");
			}
		}
	}
	public bool SelectButtonIsEnabled
	{
		get { return _selectButtonIsEnabled; }
		set
		{
			if (_selectButtonIsEnabled != value)
			{
				_selectButtonIsEnabled = value;
				OnPropertyChanged("SelectButtonIsEnabled");
			}
		}
	}
	public bool ViewButtonIsEnabled
	{
		get { return _viewButtonIsEnabled; }
		set
		{
			if (_viewButtonIsEnabled != value)
			{
				_viewButtonIsEnabled = value;
				OnPropertyChanged("ViewButtonIsEnabled");
			}
		}
	}
	public bool EmbedButtonIsEnabled
	{
		get { return _embedButtonIsEnabled; }
		set
		{
			if (_embedButtonIsEnabled != value)
			{
				_embedButtonIsEnabled = value;
				OnPropertyChanged("EmbedButtonIsEnabled");
			}
		}
	}
	public bool UpdateTypeExpanderIsOn
	{
		get { return _updateTypeExpanderIsOn; }
		set
		{
			if (_updateTypeExpanderIsOn != value)
			{
				_updateTypeExpanderIsOn = value;
				OnPropertyChanged("UpdateTypeExpanderIsOn");
			}
		}
	}
	public bool UseConverterExpanderIsOn
	{
		get { return _useConverterExpanderIsOn; }
		set
		{
			if (_useConverterExpanderIsOn != value)
			{
				_useConverterExpanderIsOn = value;
				OnPropertyChanged("UseConverterExpanderIsOn");
			}
		}
	}
	public String Title
	{
		get { return _title; }
		set
		{
			if (value != _title)
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}
	}
	public string DatabindingSourceLocator
	{
		get { return _databindingSourceLocator; }
		set
		{
			if (value != _databindingSourceLocator)
			{
				_databindingSourceLocator = value;
				OnPropertyChanged("DatabindingSourceLocator");
			}
		}
	}
	public double SplitterPosition
	{
		get { return _splitterPosition; }
		set
		{
			if (value != _splitterPosition)
			{
				_splitterPosition = value;
				OnPropertyChanged("SplitterPosition");
			}
		}
	}
	/// <summary>
	/// These have no change notification, so they need to be assigned before a binding reads them;
	/// a later reassignment is not announced through PropertyChanged.
	/// </summary>
	public ICommand RemoveConverterCommand { get; set; }
	public ICommand SelectConverterCommand { get; set; }
	public ICommand ViewConverterCommand { get; set; }
	public ICommand EmbedConverterCommand { get; set; }
	public IList<IValueConverter> SelectedConverters { get; private set; }
	public IValueConverter CurrentEmbededConverter { get; set; }
	public IValueConverter CurrentLinkedConverter { get; set; }
	public IValueConverter CurrentConverter { get; set; }
	public bool CurrentConverterIsEmbeded { get; set; }

	#endregion Public Properties
}
}
