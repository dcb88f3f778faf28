/*
 * Edits one named metadata field across several metadata dictionaries at once, as a single
 * editable item. The constructor picks an editor template from the field's type descriptor, sets
 * IsMultiple when more than one dictionary is given, and then calls Initialize. GetSourceValue
 * reads the field from every dictionary and shows a value only when all of them agree, with a
 * default for the field's type when none has a value. The overridden commit hooks add missing
 * fields, write the edited value back with type coercion, or remove the field everywhere when
 * DeleteField is set; rollback clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using Daltemex.Data;

namespace Daltemex.Controls
{
    public sealed class MetadataFieldItem : EditPropertyItem
    {
        /// <summary>
        /// Converter that maps equality with the converter parameter to a bool and back: true
        /// converts back to the parameter, false converts back to null.
        /// </summary>
        private class ValuesEqualConverter : IValueConverter
        {
            public object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
            {
                // Gives true when the bound value equals the parameter, using the value's own
                // Equals.
                return value.Equals(parameter);
            }

            public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
            {
                // Unboxes the incoming value; a true flag yields the parameter as the source
                // value, and anything false yields null.
                bool shouldSelect = (bool)value;
                if (shouldSelect)
                    return parameter;
                else
                    return null;
            }
        }

        /// <summary>
        /// One plain TextBox template built in the static constructor and shared by all instances;
        /// it is used for string fields, for unknown types and when there is no descriptor.
        /// </summary>
        private static readonly DataTemplate _EditorTemplate;

        // Attributes
        private Daltemex.Data.MetadataFieldTypeFormat _TypeAndFormatDescriptor;

        // Dependency Properties
        public static readonly DependencyProperty DeleteFieldProperty = DependencyProperty.Register(
            "DeleteField", typeof(Boolean), typeof(MetadataFieldItem), new UIPropertyMetadata(false, DeleteFieldPropertyChanged)
        );

        // Properties
        /// <summary>
        /// Gets or sets the field deletion flag.
        /// </summary>
        public Boolean DeleteField
        {
            get { return (Boolean)GetValue(DeleteFieldProperty); }
            set { SetValue(DeleteFieldProperty, value); }
        }

        /// <summary>
        /// Gets the data item metadata dictionary.
        /// </summary>
        [Obsolete]
        public IEnumerable<ISupportsMetadata> DataItems { get; private set; }
        /// <summary>
        /// Every dictionary gets the same edit. The sequence is enumerated many times (Count, and
        /// one foreach per hook), so a lazy projection such as the one in the obsolete constructor
        /// is evaluated again each time.
        /// </summary>
        public IEnumerable<MetaDataDictionary> Dictionaries { get; private set; }

        /// <summary>
        /// Gets, if the item has a string value format
        /// </summary>
        public bool IsStringFormat => _TypeAndFormatDescriptor.FieldType == BackboneDataType.StringDataType;

        // Constructors
        static MetadataFieldItem()
        {
            _EditorTemplate = new DataTemplate(typeof(MetadataFieldItem));

            FrameworkElementFactory _Editor = new FrameworkElementFactory(typeof(TextBox));
            _Editor.SetValue(TextBox.HorizontalAlignmentProperty, HorizontalAlignment.Stretch);
            // ForceFocus follows the item's IsFocused one way, so the focus state comes from the
            // item and the TextBox never writes it back.
            _Editor.SetBinding(FocusBehaviour.ForceFocusProperty, new Binding
            {
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Path = new PropertyPath(IsFocusedProperty)
            });
            // TwoWay with PropertyChanged pushes each keystroke into Value immediately instead of
            // waiting for the TextBox to lose focus.
            _Editor.SetBinding(TextBox.TextProperty, new Binding
            {
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Path = new PropertyPath(ValueProperty)
            });
            _Editor.SetBinding(TextBox.IsEnabledProperty, new Binding
            {
                Mode = BindingMode.OneWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
                Path = new PropertyPath("IsEnabled")
            });

            _EditorTemplate.VisualTree = _Editor;
        }

        /// <summary>
        /// Projects each data item to its UserMetadata and forwards to the storage-based
        /// constructor.
        /// </summary>
        [Obsolete("Use MetadataFieldItem(IEnumerable<MetaDataDictionary> dictionaries, string fieldName).")]
        public MetadataFieldItem(IEnumerable<ISupportsMetadata> dataItems, string fieldName, MetaDataStorage metaDataStorage) :
            this(dataItems.Select(m => m.UserMetadata), fieldName, metaDataStorage)
        {
        }

        /// <summary>
        /// The editor is chosen first because the choice types also set Format there. Initialize
        /// runs last, so Dictionaries, Name and the descriptor are already set when it runs.
        /// </summary>
        public MetadataFieldItem(IEnumerable<MetaDataDictionary> dictionaries, string fieldName, MetadataFieldTypeFormat formatHolder)
        {
            Dictionaries = dictionaries;
            Name = fieldName;
            _TypeAndFormatDescriptor = formatHolder;
            SetEditorForMetadataField();
            // Count enumerates the whole sequence; one dictionary gives false, two or more give
            // true.
            IsMultiple = dictionaries.Count() > 1;
            IsEnabled = true;
            Initialize();
        }

        /// <summary>
        /// Resolves the field's type and format from the storage by field name, then defers to the
        /// main constructor.
        /// </summary>
        public MetadataFieldItem(IEnumerable<MetaDataDictionary> dictionaries, string fieldName, MetaDataStorage metaDataStorage) :
            this(dictionaries, fieldName, MetadataFieldTypeFormat.GetFieldTypeFormat(fieldName, metaDataStorage))
        {
        }

        /// <summary>
        /// The base commit runs first. After it, a set DeleteField removes the key from every
        /// dictionary, so the field ends up deleted even if the base commit wrote to it.
        /// </summary>
        protected override void CommitOperation()
        {
            base.CommitOperation();
            if (DeleteField)
            {
                foreach (var item in Dictionaries)
                {
                    item.Remove(Name);
                }
            }
        }

        /// <summary>
        /// Writes only into dictionaries that already hold the field; a dictionary without the key
        /// is skipped here and left to EnsureSourceExists. The branch is chosen by the stored
        /// field's own DataType, not by the descriptor.
        /// </summary>
        protected override void CommitSourceValue(object value)
        {
            if (!DeleteField)
            {
                foreach (MetaDataDictionary item in Dictionaries)
                {
                    if (item.TryGetValue(Name, out MetaDataField outValue))
                    {
                        // Integer fields take an int as is or a truncated double. A value of any
                        // other type leaves the stored value unchanged.
                        if (outValue.DataType == BackboneDataType.IntegerDataType)
                        {
                            if (value is int)
                            {
                                int ival = (int)value;
                                outValue.Value = ival;
                            }
                            else if (value is double)
                            {
                                double ival = (double)value;
                                // The cast truncates toward zero, so 3.7 becomes 3 and -2.5
                                // becomes -2.
                                outValue.Value = (int)ival;
                            }
                        }
                        else if (value is TimeSpan && outValue.DataType == BackboneDataType.TimeSpanDataType)
                        {
                            TimeSpan ival = (TimeSpan)value;
                            outValue.Value = ival;
                        }
                        else if (outValue.DataType == BackboneDataType.StringChoiceDataType ||
                            outValue.DataType == BackboneDataType.StringSingleChoiceDataType)
                        {
                            // A null choice is ignored, so clearing the selection keeps the
                            // previously stored choice.
                            if (value != null)
                            {
                                outValue.Value = value;
                            }
                        }
                        else
                        {
                            outValue.Value = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only a change to true has an effect: it marks the item modified and flags it for update,
        /// so the commit runs even when Value itself is unchanged. Setting the flag back to false
        /// leaves both flags as they are.
        /// </summary>
        private static void DeleteFieldPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            MetadataFieldItem item = d as MetadataFieldItem;
            if ((Boolean)e.NewValue == true)
            {
                item.UpdateOnCommit = true;
                item.IsModified = true;
            }
        }

        /// <summary>
        /// When not deleting, creates the field in each dictionary that lacks it, using the current
        /// Value and the descriptor's field type.
        /// </summary>
        protected override void EnsureSourceExists()
        {
            if (!DeleteField)
            {
                foreach (var item in Dictionaries)
                {
                    if (!item.ContainsKey(Name))
                    {
                        item.Add(Name, new MetaDataField(Name, Value, _TypeAndFormatDescriptor.FieldType));
                    }
                }
            }
        }

        /// <summary>
        /// Computes one value shared by all dictionaries. A dictionary without the field counts as
        /// null. The first dictionary sets the candidate, and any later one that differs in
        /// presence or string form returns null at once. For example, 2, 2, 3 gives null, while an
        /// int 5 and a string "5" count as equal.
        /// </summary>
        protected override object GetSourceValue()
        {
            bool firstIsSet = false;
            object commonValue = null;
            foreach (var item in Dictionaries)
            {
                MetaDataField parameter;
                object curVal = null;

                if (item.TryGetValue(Name, out parameter))
                {
                    curVal = parameter.Value;
                }

                if (!firstIsSet)
                {
                    commonValue = curVal;
                    firstIsSet = true;
                }
                else
                {
                    // When both values are null they agree, so the loop continues.
                    if (curVal != null || commonValue != null) 
                    {
                        if (commonValue == null && curVal != null)
                        {
                            return null;
                        }
                        if (commonValue != null && curVal == null)
                        {
                            return null;
                        }
                        if (commonValue != null && curVal != null && commonValue.ToString() != curVal.ToString())
                        {
                            return null;
                        }                            
                    }
                }
            }

            // Reached when no dictionary has a value, or there are no dictionaries at all. A type
            // default is then shown instead of an empty editor.
            if (commonValue == null)
            {
                if (_TypeAndFormatDescriptor == null)
                {
                    return commonValue;
                }
                // Integer fields default to a double 0.0, the same type that the integer branch
                // below returns.
                if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.IntegerDataType)
                {
                    return Convert.ToDouble(0);
                }
                else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.DoubleDataType)
                {
                    return Convert.ToDouble(0);
                }
                else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.DateTimeDataType)
                {
                    // Today's local midnight, converted to UTC.
                    return DateTime.Today.ToUniversalTime();
                }
                else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.TimeSpanDataType)
                {
                    return new TimeSpan(0, 0, 0);
                }
                else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.BooleanDataType)
                {
                    return false;
                }
                // Strings, choices and other types have no default and stay null.
                return commonValue;
            }

            // Integer values are returned as doubles: an int 4 becomes 4.0, a double is returned
            // unchanged, and any other type becomes 0.0.
            if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.IntegerDataType)
            {
                double ival = 0;
                if (commonValue != null)
                {
                    if (commonValue is int)
                    {
                        ival = (int)commonValue;
                        return Convert.ToDouble(ival);
                    }
                    if (commonValue is double)
                    {
                        ival = (double)commonValue;
                        return Convert.ToDouble(ival);
                    }
                    return Convert.ToDouble(ival);
                }
            }
            else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.TimeSpanDataType)
            {
                // A TimeSpan is returned as is; any other value falls through and is returned
                // unchanged.
                if (commonValue != null)
                {
                    if (commonValue is TimeSpan)
                    {
                        return (TimeSpan)commonValue;
                    }
                }
            }

            return commonValue;
        }

        protected override void RollBackOperation()
        {
            // Cleared before the base rollback, so a pending deletion is discarded together with
            // the other edits.
            DeleteField = false;
            base.RollBackOperation();
        }

        /// <summary>
        /// Maps the descriptor's field type to an editor template. Most templates are looked up by
        /// key in ResourceManager.Resources, and the as cast gives null when the entry is not a
        /// DataTemplate.
        /// </summary>
        private void SetEditorForMetadataField()
        {
            if (_TypeAndFormatDescriptor == null || _TypeAndFormatDescriptor.FieldType == BackboneDataType.StringDataType)
            {
                Editor = _EditorTemplate;
            }
            else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.IntegerDataType)
            {
                Editor = ResourceManager.Resources["IntEditor"] as DataTemplate;
            }
            else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.BooleanDataType)
            {
                Editor = ResourceManager.BooleanEditor;
            }
            else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.DoubleDataType)
            {
                Editor = ResourceManager.Resources["DoubleEditor"] as DataTemplate;
            }
            else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.DateTimeDataType)
            {
                Editor = ResourceManager.Resources["DateEditor"] as DataTemplate;
            }
            else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.TimeSpanDataType)
            {
                Editor = ResourceManager.Resources["TimeSpanEditor"] as DataTemplate;
            }
            else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.StringChoiceDataType)
            {
                Editor = ResourceManager.Resources["ChoiceEditor"] as DataTemplate;
                BeginUpdate();
                // Both choice types also copy the descriptor's FieldFormat into Format, between
                // BeginUpdate and EndUpdate.
                Format = _TypeAndFormatDescriptor.FieldFormat;
                EndUpdate();
            }
            else if (_TypeAndFormatDescriptor.FieldType == BackboneDataType.StringSingleChoiceDataType)
            {
                Editor = ResourceManager.Resources["SingleChoiceEditor"] as DataTemplate;
                BeginUpdate();
                Format = _TypeAndFormatDescriptor.FieldFormat;
                EndUpdate();
            }
            else
            {
                Editor = _EditorTemplate;
            }
        }
    }
}
