/*
 * Holds one named metadata value with its data type, and raises PropertyChanged whenever Value is
 * set to something unequal to what it holds. When no type is given, the type is taken from the
 * value's runtime type through TypeOf, and a null value or any unmatched type counts as string.
 */
using System;
using System.ComponentModel;

namespace Daltemex.Data
{
    /// <summary>
    /// One named metadata value of a data-server folder or item.
    /// </summary>
    public partial class MetaDataField : INotifyPropertyChanged
    {
        private object _Value;

        /// <summary>
        /// The type comes from the value itself: 42 gives IntegerDataType, and a null value gives
        /// StringDataType.
        /// </summary>
        public MetaDataField(string name, object value)
            : this(name, value, value == null ? BackboneDataType.StringDataType : TypeOf(value))
        {
        }

        public MetaDataField(string name, object value, BackboneDataType dataType)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("A metadata field needs a name.", "name");
            }
            Name = name;
            // A null dataType falls back to string, so DataType is never null after construction.
            DataType = dataType ?? BackboneDataType.StringDataType;
            _Value = value;
        }

        public string Name { get; private set; }

        public BackboneDataType DataType { get; set; }

        public object Value
        {
            get { return _Value; }
            set
            {
                // The static object.Equals compares boxed values by value, so setting 5 over a
                // held 5, or null over null, raises no event.
                if (Equals(_Value, value))
                {
                    return;
                }
                _Value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only these exact runtime types match: a boxed long, float or decimal is not an int or a
        /// double, so 3L gives StringDataType.
        /// </summary>
        internal static BackboneDataType TypeOf(object value)
        {
            if (value is int) return BackboneDataType.IntegerDataType;
            if (value is double) return BackboneDataType.DoubleDataType;
            if (value is bool) return BackboneDataType.BooleanDataType;
            if (value is DateTime) return BackboneDataType.DateTimeDataType;
            if (value is TimeSpan) return BackboneDataType.TimeSpanDataType;
            if (value is Guid) return BackboneDataType.GuidDataType;
            return BackboneDataType.StringDataType;
        }

        public override string ToString()
        {
            // A null Value prints as nothing after the equals sign, as in "Speed=".
            return Name + "=" + Value;
        }
    }
}
