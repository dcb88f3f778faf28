using System;

namespace Daltemex.Data
{
    /// <summary>
    /// A named, typed value of the data server. Setting Value converts it to the item's type,
    /// writes it to the store the item is kept in and raises ValueChanged.
    /// </summary>
    public partial class BackboneDataItem : BackboneData, IDataItem
    {
        private object _Value;

        public BackboneDataItem(string name, object value, BackboneDataType dataType)
            : base(name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentException("An item needs a name.", "name");
            }
            DataType = dataType ?? BackboneDataType.StringDataType;
            _Value = DataType.Coerce(value);
            AttachSheet();
        }

        public event EventHandler ValueChanged;

        public BackboneDataType DataType { get; set; }

        public override object Value
        {
            get { return _Value; }
            set
            {
                var newValue = DataType.Coerce(value);
                if (Equals(_Value, newValue))
                {
                    return;
                }
                DetachSheet();
                _Value = newValue;
                AttachSheet();
                if (Store != null)
                {
                    Store.WriteValue(this);
                }
                OnValueChanged();
            }
        }

        /// <summary>True once SubscribeToFile was called and until UnsubscribeToFile.</summary>
        public bool IsSubscribedToFile { get; private set; }

        /// <summary>
        /// Asks to be kept up to date with the item's value (its file or sheet) as others change it.
        /// </summary>
        public void SubscribeToFile()
        {
            IsSubscribedToFile = true;
            var connection = Store as BackboneConnection;
            if (connection != null)
            {
                connection.FetchFile(this);
            }
        }

        public void UnsubscribeToFile()
        {
            IsSubscribedToFile = false;
        }

        internal override PointerType PointerType
        {
            get { return PointerType.Item; }
        }

        IDataPointer IDataItem.Pointer
        {
            get { return Pointer; }
        }

        /// <summary>The value as text, as the data server stores it.</summary>
        internal string ValueText
        {
            get { return DataType.ConvertToString(_Value); }
        }

        /// <summary>Takes a value written by someone else through the store.</summary>
        internal void SetValueFromStore(string text)
        {
            var sheet = _Value as BackboneDataSheet;
            if (sheet != null && DataType == BackboneDataType.DataSheetDataType)
            {
                // The sheet object stays the same for its users; its cells take the new contents.
                sheet.LoadXml(text);
            }
            else
            {
                _Value = DataType.ConvertFromString(text);
            }
            IsValueLatest = true;
            OnValueChanged();
        }

        protected void OnValueChanged()
        {
            OnPropertyChanged("Value");
            ValueChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The sheet's cell changes are written as the item's value.</summary>
        internal void OnSheetChanged(bool publish)
        {
            if (publish && Store != null)
            {
                Store.WriteValue(this);
            }
            OnValueChanged();
        }

        private void AttachSheet()
        {
            var sheet = _Value as BackboneDataSheet;
            if (sheet != null)
            {
                sheet.Owner = this;
            }
        }

        private void DetachSheet()
        {
            var sheet = _Value as BackboneDataSheet;
            if (sheet != null && sheet.Owner == this)
            {
                sheet.Owner = null;
            }
        }
    }
}
