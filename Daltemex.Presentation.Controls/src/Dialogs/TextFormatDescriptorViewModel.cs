/*
 * Backs a dialog editor for a text format: it holds a TextFormatDescriptor, a sample input string
 * and the formatted sample that previews it. The preview is recomputed by EvaluateSampleOutValue
 * when the descriptor is replaced, when the current descriptor raises PropertyChanged, and when
 * the sample input changes, each time through Formatter.TryFormat. Setters raise PropertyChanged
 * only on a real change, and Close detaches from the descriptor and clears the held values without
 * notifying.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using Daltemex.Presentation.Data;
using Daltemex.Presentation.Controls.Resources;

namespace Daltemex.Presentation.Controls.Dialogs
{
    public class TextFormatDescriptorViewModel : IFormatDescriptorViewModel, INotifyPropertyChanged
    {
        #region Fields

        private TextFormatDescriptor _Descriptor;

        /// <summary>
        /// Starts valid through the initializer, so no IsValid notification is raised at
        /// construction.
        /// </summary>
        private bool _IsValid = true;
        private String _InvalidReason;

        private String _SampleSourceValue;
        private String _SampleDisplayValue;

        #endregion

        #region Methods

        public TextFormatDescriptor Descriptor
        {
            get
            {
                return _Descriptor;
            }
            set
            {
                // Swaps the PropertyChanged subscription from the old descriptor to the new one so
                // only the current descriptor drives the preview; null is allowed on either side.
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

                    // Runs after resubscribing and after the Descriptor notification, so listeners
                    // see the new descriptor first and then the matching SampleDisplayValue
                    // change.
                    EvaluateSampleOutValue();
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
                // Case-insensitive compare: "Bad value" replacing "bad value" is treated as
                // unchanged and raises nothing; two nulls compare equal.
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
        /// When formatting fails, the display shows the DataFormat resource message instead of
        /// keeping the previous result; the setter notifies bindings.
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
            // Unsubscribing before nulling drops this model from the descriptor's event list;
            // fields are then cleared directly, without notifications.
            if (_Descriptor != null)
            {
                _Descriptor.PropertyChanged -= _Descriptor_PropertyChanged;
                _Descriptor = null;
            }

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

        /// <summary>
        /// Stored for callers only; nothing in this class sets or reads it.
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

        public FormatDescriptor GetFormatDescriptor()
        {
            return Descriptor;
        }

        public DataFormatDescriptorKind DataFormatKind
        {
            get { return DataFormatDescriptorKind.Text; }
        }

        public string SampleSourceValue
        {
            get { return _SampleSourceValue; }
            set
            {
                // Ordinal compare: "abc" replacing "ABC" counts as a change, so the field updates
                // and the preview is recomputed.
                if (String.Compare(_SampleSourceValue, value, StringComparison.Ordinal) != 0)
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
                // Ordinal as well, so any change in the formatted text, including case alone,
                // reaches the view.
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
