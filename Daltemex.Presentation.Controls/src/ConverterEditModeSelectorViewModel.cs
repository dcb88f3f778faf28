/*
 * Lets the user choose between editing an already selected value converter and creating a new one,
 * either a lookup converter or a link to an external file converter. The constructor builds both
 * candidate new converters up front, then picks the starting mode from the first selected
 * converter. Setting CurrentEditMode validates the mode, then points NewConverter at the cached
 * instance for that mode. Each property raises PropertyChanged only when its value actually
 * changes. Close clears both converters and returns the mode to None.
 */
using Daltemex.Presentation.Data.Converters;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Data;

namespace Daltemex.Presentation.Controls
{
    public class ConverterEditModeSelectorViewModel : INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Built once by EnsureNewConverters with one clause already added, and handed to
        /// NewConverter whenever the mode becomes NewCopyFrom, so its edits survive switching away
        /// and back.
        /// </summary>
        LookUpConverter _NewStandAloneConverter;

        /// <summary>
        /// Built once by EnsureNewConverters and handed to NewConverter whenever the mode becomes
        /// LinkFrom.
        /// </summary>
        ExternalFileConverter _NewExternalConverter;

        #endregion Fields

        #region Constructor

        public ConverterEditModeSelectorViewModel(IList<IValueConverter> selectedList)
        {
            BuildStateFromSelection(selectedList);
        }

        #endregion Constructor

        #region Bindable Properties

        IValueConverter _ExistingConverter;
        public IValueConverter ExistingConverter
        {
            get { return _ExistingConverter; }
            // Only the constructor's selection and Close change this, and CurrentEditMode refuses
            // Existing while it is null.
            private set
            {
                if (!ReferenceEquals(_ExistingConverter, value))
                {
                    _ExistingConverter = value;
                    OnPropertyChanged(nameof(ExistingConverter));
                }
            }
        }

        IValueConverter _NewConverter;
        public IValueConverter NewConverter
        {
            get { return _NewConverter; }
            set
            {
                if (!ReferenceEquals(_NewConverter, value))
                {
                    _NewConverter = value;
                    OnPropertyChanged(nameof(NewConverter));
                }
            }
        }

        ConverterEditMode _CurrentEditMode;
        public ConverterEditMode CurrentEditMode
        {
            get { return _CurrentEditMode; }
            set
            {
                // Validation runs before the equality check, so assigning Existing while
                // ExistingConverter is null throws even if the mode is unchanged.
                ValidateCurrentEditModeChanges(value);
                if (_CurrentEditMode != value)
                {
                    _CurrentEditMode = value;
                    // NewConverter and ExistingOptionIsEnabled are updated before the
                    // CurrentEditMode notification is raised.
                    OnCurrentEditModeChangedInternal();
                    OnPropertyChanged(nameof(CurrentEditMode));
                }
            }
        }

        bool _ExistingOptionIsEnabled;
        public bool ExistingOptionIsEnabled
        {
            get { return _ExistingOptionIsEnabled; }
            set
            {
                if (_ExistingOptionIsEnabled != value)
                {
                    _ExistingOptionIsEnabled = value;
                    OnPropertyChanged(nameof(ExistingOptionIsEnabled));
                }
            }
        }
        
        #endregion Bindable Properties

        #region Public Methods

        /// <summary>
        /// ExistingConverter is cleared before the mode is set to None, which validation accepts
        /// because None is not Existing; the cached new converters are kept for reuse.
        /// </summary>
        public void Close()
        {
            ExistingConverter = null;
            NewConverter = null;
            CurrentEditMode = ConverterEditMode.None;
        }

        #endregion Public Methods

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        void OnPropertyChanged(string property)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property));
        }

        #endregion INotifyPropertyChanged
        #region Non Bindable Properties

        void OnCurrentEditModeChangedInternal()
        {
            // This class only ever sets the flag to true; other modes leave it as it was.
            if (_CurrentEditMode == ConverterEditMode.Existing)
            {
                ExistingOptionIsEnabled = true;
            }
            if (_CurrentEditMode == ConverterEditMode.NewCopyFrom)
            {
                NewConverter = _NewStandAloneConverter;
            }
            if (_CurrentEditMode == ConverterEditMode.LinkFrom)
            {
                NewConverter = _NewExternalConverter;
            }
        }

        #endregion Non Bindable Properties

        #region Builders

        void BuildStateFromSelection(IList<IValueConverter> selectedList)
        {
            //We need to pre-populate the NewConverter
            //in this way then when the user selects
            //a certain EditModeRadio button, the converter
            //will at least exist.
            EnsureNewConverters();

            if (selectedList == null || selectedList.Count == 0)
            {
                //We must create a new one since none are selected
                //...therefore the mode that required that condition
                //must be set.
                CurrentEditMode = ConverterEditMode.NewCopyFrom;
                ExistingConverter = null;
                return;
            }

            // Only the first selected converter is used, and ExistingConverter must be assigned
            // before the mode because the validator rejects Existing while it is null. If the
            // first item is null, neither is set and the mode keeps its default.
            if (selectedList[0] != null)
            {
                ExistingConverter = selectedList[0];
                CurrentEditMode = ConverterEditMode.Existing;
            }
        }

        void EnsureNewConverters()
        {
            if (_NewStandAloneConverter == null)
            {
                _NewStandAloneConverter = new LookUpConverter();
                _NewStandAloneConverter.Clauses.Add();
            }
            if (_NewExternalConverter == null)
            {
                _NewExternalConverter = new ExternalFileConverter();
            }
        }

        #endregion Builders

        #region Validators

        void ValidateCurrentEditModeChanges(ConverterEditMode newMode)
        {
            if (newMode == ConverterEditMode.Existing &&
                ExistingConverter == null)
            {
                throw new ArgumentException("is no valid since ExistingConverterProperty is null", nameof(newMode));
            }
        }

        #endregion Validators
    }
}
