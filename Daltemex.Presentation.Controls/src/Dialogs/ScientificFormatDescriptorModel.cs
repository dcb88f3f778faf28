/*
 * Backs a dialog editor for a scientific number format: it holds a ScientificFormatDescriptor, a
 * list of cultures, a sample input string and the formatted sample shown to the user. When the
 * descriptor raises PropertyChanged or the sample input changes, EvaluateSampleOutValue reformats
 * the sample through Formatter.TryFormat and publishes the result, so the preview follows each
 * edit. Property setters raise PropertyChanged only when the stored value actually differs. Close
 * detaches from the descriptor and clears the held references, after which Descriptor and both
 * sample values read null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;

using Daltemex.Presentation.Data;
using Daltemex.Presentation.Controls.Resources;

namespace Daltemex.Presentation.Controls.Dialogs
{
    public class ScientificFormatDescriptorModel : IFormatDescriptorViewModel, INotifyPropertyChanged
    {
        #region Fields

        /// <summary>
        /// Filled by FormatDescriptorModelBuilder in the constructor and cleared by CloseInternal,
        /// both by writing the field directly.
        /// </summary>
        private IList<CultureInfo> _CultureInfoList;
        private ScientificFormatDescriptor _Descriptor;

        private bool _IsValid;
        private String _InvalidReason;

        /// <summary>
        /// Raw text typed for the preview; _SampleDisplayValue holds its formatted form or the
        /// can't-convert message.
        /// </summary>
        private String _SampleSourceValue;
        private String _SampleDisplayValue;

        #endregion

        public ScientificFormatDescriptorModel()
        {
            _CultureInfoList = FormatDescriptorModelBuilder.GetCultureList();

            // _IsValid starts false, so this flips it and raises IsValid, though no listener can
            // be attached yet inside the constructor.
            IsValid = true;
        }

        #region Properties

        public IList<CultureInfo> CultureInfoList
        {
            get
            {
                return _CultureInfoList;
            }
            private set
            {
                if (_CultureInfoList != value)
                {
                    _CultureInfoList = value;
                    this.OnPropertyChanged("CultureInfoList");
                }
            }
        }

        public ScientificFormatDescriptor Descriptor
        {
            get
            {
                return _Descriptor;
            }
            set
            {
                // Moves the PropertyChanged subscription from the old descriptor to the new one,
                // so only the current descriptor drives the preview and a replaced one keeps no
                // reference to this model; null is allowed on either side.
                if (_Descriptor != value)
                {
                    if (_Descriptor != null)
                    {
                        _Descriptor.PropertyChanged -= _Descriptor_PropertyChanged;
                    }

                    _Descriptor = value;
                    
                    if (_Descriptor != null)
                    {
                        _Descriptor.PropertyChanged += _Descriptor_PropertyChanged;
                    }

                    OnPropertyChanged("Descriptor");
                }
            }
        }

        public bool IsValid
        {
            get
            {
                return _IsValid;
            }
            set
            {
                if (_IsValid != value)
                {
                    _IsValid = value;
                    OnPropertyChanged("IsValid");
                }
            }
        }

        public String InvalidReason
        {
            get
            {
                return _InvalidReason;
            }
            set
            {
                // Case-insensitive compare: changing "Bad value" to "bad value" counts as no
                // change, so neither the field nor listeners are updated; two nulls also compare
                // equal.
                if (String.Compare(_InvalidReason, value, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _InvalidReason = value;
                    OnPropertyChanged("InvalidReason");
                }
            }
        }

        #endregion

        #region Internal

        /// <summary>
        /// Any descriptor property change, whatever its name, reruns the preview.
        /// </summary>
        void _Descriptor_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EvaluateSampleOutValue();
        }

        /// <summary>
        /// On failure the display falls back to the DataFormat resource message rather than keeping
        /// a stale result; writing through the SampleDisplayValue setter lets bindings hear the
        /// change.
        /// </summary>
        void EvaluateSampleOutValue()
        {
            String formattedValue = String.Empty;

            if (Formatter.TryFormat(_SampleSourceValue, _Descriptor, out formattedValue))
            {
                this.SampleDisplayValue = formattedValue;
            }
            else
            {
                this.SampleDisplayValue = DataFormat.SampleValueCantBeConverted;
            }
        }

        void CloseInternal()
        {
            // Unsubscribing before nulling removes this model from the descriptor's event list.
            // All fields here are written directly, so no PropertyChanged is raised for the
            // cleared values.
            if (_Descriptor != null)
            {
                _Descriptor.PropertyChanged -= _Descriptor_PropertyChanged;
                _Descriptor = null;
            }

            _CultureInfoList = null;

            _SampleDisplayValue = null;
            _SampleSourceValue = null;

            AdditionalCustomFormats = null;
        }

        #endregion

        #region IFormatDescriptorViewModel
        public void Close()
        {
            CloseInternal();
        }

        public FormatDescriptor GetFormatDescriptor()
        {
            return Descriptor;
        }

        /// <summary>
        /// This class neither sets nor reads the flag; it only stores it for callers.
        /// </summary>
        public Boolean AdditionalCustomFormatsChanged
        {
            get;
            set;
        }

        public IList<String> AdditionalCustomFormats
        {
            get;
            internal set;
        }

        public DataFormatDescriptorKind DataFormatKind
        {
            get { return DataFormatDescriptorKind.Scientific; }
        }

        public string SampleSourceValue
        {
            get { return _SampleSourceValue; }
            set
            {
                // Ignoring case means "1e5" replacing "1E5" is treated as unchanged: the field
                // keeps the old text and the preview is not recomputed.
                if (String.Compare(_SampleSourceValue, value, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    _SampleSourceValue = value;
                    OnPropertyChanged("SampleSourceValue");
                    EvaluateSampleOutValue();
                }
            }
        }

        public string SampleDisplayValue
        {
            get { return _SampleDisplayValue; }
            set
            {
                // Ordinal compare, unlike the sample source, so a case-only difference in the
                // formatted output still reaches the view.
                if (String.Compare(value, _SampleDisplayValue, StringComparison.Ordinal) != 0)
                {
                    _SampleDisplayValue = value;
                    OnPropertyChanged("SampleDisplayValue");
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        void OnPropertyChanged(String propertyName)
        {
            // Copying to a local means a handler removed on another thread between the null check
            // and the call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler handler = _PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private event PropertyChangedEventHandler _PropertyChanged;

        /// <summary>
        /// Forwards add and remove to the private backing event that OnPropertyChanged reads.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; }
        }

        #endregion
    }
}
