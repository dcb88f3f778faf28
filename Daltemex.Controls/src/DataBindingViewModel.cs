using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Data;

namespace Daltemex.Controls
{
    /// <summary>
    /// The view model for the Data Binding Dialog UI.
    /// </summary>
    public class DataBindingViewModel : INotifyPropertyChanged
    {
        public DataBindingViewModel()
        {
            // Never null; it starts empty with room for one converter, the usual case.
            SelectedConverters = new List<IValueConverter>(1);
        }

        /// <summary>
        /// Populate the list with the selected converters.  Selected converters are expected
        /// to be added to our shared db list, then added to this list.
        /// </summary>
        public IList<IValueConverter> SelectedConverters { get; private set; }

        /// <summary>
        /// Stores the converter embedded in the local widget object from which this dialog is invoked on.
        /// This must be present for the view-model to determine whether the embed button is enabled.
        /// </summary>
        public IValueConverter CurrentEmbededConverter { get; set; }

        /// <summary>
        /// Stores the converter linked in the local widget object from which this dialog is invoked on.
        /// This must be present for the view-model to determine whether the remove button and select button are enable.
        /// </summary>
        public IValueConverter CurrentLinkedConverter { get; set; }

        /// <summary>
        /// Store the current converter, because we expect to fill it out as soon as the open event is invoked.
        /// </summary>
        public IValueConverter CurrentConverter { get; set; }

        /// <summary>
        /// We could be using a deep copy of a linked converter, so
        /// store this info for proper handling.
        /// </summary>
        public bool CurrentConverterIsEmbeded { get; set; }

        /// <summary>
        /// OnPropertyChanged event used to update data elements already on the UI.
        /// </summary>
        private event PropertyChangedEventHandler _propertyChanged;

        /// <summary>
        /// Explicit accessors over a private event keep raising it inside OnPropertyChanged only.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Responds to the binding callback
        /// </summary>
        /// <param name="propertyName"></param>
        private void OnPropertyChanged(string propertyName)
        {
            // Copied to a local so that a handler removed between the null check and the call
            // cannot cause a null invocation.
            PropertyChangedEventHandler handler = _propertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is Animated enabled.
        /// If false, our checkbox  will not be on the control panel.
        /// </summary>
        /// <value>
        ///   <c>true</c> if [Animated is enabled]; otherwise, <c>false</c>.
        /// </value>
        private bool _animatedIsEnabled;
        public bool AnimatedIsEnabled
        {
            get { return _animatedIsEnabled; }
            set
            {
                // Notifies only on a real change, which avoids redundant refreshes and feedback
                // through two-way bindings. The other setters follow the same rule.
                if (_animatedIsEnabled != value)
                {
                    _animatedIsEnabled = value;
                    OnPropertyChanged("AnimatedIsEnabled");
                }
            }
        }
        /// <summary>
        /// Defaults to one second. It holds a TimeSpan despite the name.
        /// </summary>
        private TimeSpan _animationDurationInSeconds = TimeSpan.FromSeconds(1.0);
        /// <summary>
        /// Gets or sets the duration.
        /// </summary>
        /// <value>The animation duration in seconds.</value>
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
        /// <summary>
        /// Gets or sets a value indicating whether [Animated is checked].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [Animated is checked]; otherwise, <c>false</c>.
        /// </value>
        private bool _animatedIsChecked;
        public bool AnimatedIsChecked
        {
            get { return _animatedIsChecked; }
            set
            {
                if (_animatedIsChecked != value)
                {
                    _animatedIsChecked = value;
                    OnPropertyChanged("AnimatedIsChecked");
                    // Checking Animated also expands the update-type expander so the option is
                    // visible. Unchecking leaves the expander as it is.
                    if (value)
                    {
                        UpdateTypeExpanderIsOn = true;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets a value indicating whether [immediate is enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [immediate is enabled]; otherwise, <c>false</c>.
        /// </value>
        private bool _immediateIsChecked;
        /// <summary>
        /// Nothing in this class clears AnimatedIsChecked when this is set, or the reverse.
        /// </summary>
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
        /// <summary>
        /// Gets or sets a value indicating whether [use data converter is checked].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use data converter is checked]; otherwise, <c>false</c>.
        /// </value>
        private bool _useDataConverterIsChecked;
        public bool UseDataConverterIsChecked
        {
            get { return _useDataConverterIsChecked; }
            set
            {
                if (_useDataConverterIsChecked != value)
                {
                    _useDataConverterIsChecked = value;
                    OnPropertyChanged("UseDataConverterIsChecked");
                    // Checking the option expands the converter expander. Unchecking does not
                    // collapse it.
                    if (value)
                    {
                        UseConverterExpanderIsOn = true;
                    }
                }
            }
        }
        /// <summary>
        /// Gets or sets the data converter display text.  This is set by the callback after converter select.
        /// </summary>
        /// <value>
        /// The data converter display text.
        /// </value>
        private string _dataConverterDisplayText;
        public string DataConverterDisplayText
        {
            get { return _dataConverterDisplayText; }
            set
            {
                // String comparison is by value, so assigning an equal string raises no
                // notification.
                if (_dataConverterDisplayText != value)
                {
                    _dataConverterDisplayText = value;
                    OnPropertyChanged("DataConverterDisplayText");
                }
            }
        }

        /// <summary>
        /// Gets or sets the linked converter data path.
        /// </summary>
        /// <value>
        /// The linked converter data path.
        /// </value>
        private string _linkedConverterDataPath;
        public string LinkedConverterDataPath
        {
            get { return _linkedConverterDataPath; }
            set
            {
                // Null and empty are different values here, so switching between them raises a
                // notification.
                if (_linkedConverterDataPath != value)
                {
                    _linkedConverterDataPath = value;
                    OnPropertyChanged("LinkedConverterDataPath");
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether  enable the [remove button is enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [remove button is enabled]; otherwise, <c>false</c>.
        /// </value>
        private bool _removeButtonIsEnabled;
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
        /// <summary>
        /// Gets or sets a value indicating whether [select button is enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [select button is enabled]; otherwise, <c>false</c>.
        /// </value>
        private bool _selectButtonIsEnabled;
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
        /// <summary>
        /// Gets or sets a value indicating whether [view button is enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [view button is enabled]; otherwise, <c>false</c>.
        /// </value>
        private bool _viewButtonIsEnabled;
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
        /// <summary>
        /// Gets or sets a value indicating whether [embedded button is enabled].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [embedded button is enabled]; otherwise, <c>false</c>.
        /// </value>
        private bool _embedButtonIsEnabled;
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

        #region Expanders
        /// <summary>
        /// Stores whether the expander for update type is expanded or not, to be layed out when the View is generated
        /// </summary>
        private bool _updateTypeExpanderIsOn;
        /// <summary>
        /// Kept in the view model so the expanded state survives when the view is rebuilt.
        /// </summary>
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
        /// <summary>
        /// Stores whether the expander for converter is expanded or not, to be layed out when the View is generated
        /// </summary>
        private bool _useConverterExpanderIsOn;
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

        #endregion //Expanders
        /// <summary>
        /// Gets or sets the title text.
        /// </summary>
        /// <value>
        /// The title text.
        /// </value>
        private string _title;
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                // Compared by value, so an equal string does not re-raise Title.
                if (value != _title)
                {
                    _title = value;
                    OnPropertyChanged("Title");
                }
            }
        }
        /// <summary>
        /// Gets or sets the databinding source locator.
        /// </summary>
        /// <value>
        /// The databinding source locator.
        /// </value>
        private string _databindingSourceLocator;
        public string DatabindingSourceLocator
        {
            get
            {
                return _databindingSourceLocator;
            }
            set
            {
                if (value != _databindingSourceLocator)
                {
                    _databindingSourceLocator = value;
                    OnPropertyChanged("DatabindingSourceLocator");
                }
            }
        }
        /// <summary>
        /// Gets or sets the position of the Splitter between Action and the Tree in the DatabindingDialog
        /// </summary>
        /// <value>
        /// The Splitter Position.
        /// </value>
        private double _splitterPosition=-1;
        /// <summary>
        /// -1 means no position has been stored. The dialog restores the width only for other
        /// values, and the comparison is exact on doubles.
        /// </summary>
        public double SplitterPosition
        {
            get
            {
                return _splitterPosition;
            }
            set
            {
                if (value != _splitterPosition)
                {
                    _splitterPosition = value;
                    OnPropertyChanged("SplitterPosition");
                }
            }
        }

        #region Command interfaces
        /// <summary>
        /// The interface that executes actions on removing a converter from the UI
        /// and in the model.
        /// </summary>
        public ICommand RemoveConverterCommand { get; set; }
        /// <summary>
        /// The interface that presents the UI for selecting a converter, on the UI
        /// and in the model.
        /// </summary>
        public ICommand SelectConverterCommand { get; set; }
        /// <summary>
        /// The interface that presents the UI for editing the settings of the selected
        /// converter, on the UI and in the model.
        /// </summary>
        public ICommand ViewConverterCommand { get; set; }
        /// <summary>
        /// The interface that embeds the selected converter into the parent element.
        /// </summary>
        public ICommand EmbedConverterCommand { get; set; }

        #endregion //Command interfaces
    }
}
