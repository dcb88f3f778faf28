/*
 * One named value with a data type tag; it raises PropertyChanged whenever a property is set.
 */
using System.ComponentModel;

namespace Daltemex.Moxie.ContentLogging
{
    public class ContentLogKeyValuePair
        : IContentLogKeyValuePair, INotifyPropertyChanged
    {
        /// <summary>
        /// The constructor goes through the setters, but no handler can be attached yet, so no
        /// event reaches anyone; a null name replaces the empty default.
        /// </summary>
        public ContentLogKeyValuePair(string name, object value, LogKeyValuePairDataType dataType)
        {
            Name = name;
            Value = value;
            DataType = dataType;
        }

        #region property changed stuff

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        private string _Name = string.Empty;
        public string Name
        {
            get
            {
                return _Name;
            }
            set
            {
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        /// <summary>
        /// Held as object; DataType is stored beside it and is not derived from it.
        /// </summary>
        private object _Value;
        public object Value
        {
            get
            {
                return _Value;
            }
            set
            {
                _Value = value;
                OnPropertyChanged("Value");
            }
        }

        private LogKeyValuePairDataType _DataType;
        public LogKeyValuePairDataType DataType
        {
            get
            {
                return _DataType;
            }
            set
            {
                _DataType = value;
                OnPropertyChanged("DataType");
            }
        }
    }
}
