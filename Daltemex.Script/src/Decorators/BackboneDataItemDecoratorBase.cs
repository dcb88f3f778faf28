using Daltemex.Data;
using Daltemex.Script.Extensions;
using System;
using System.ComponentModel;

namespace Daltemex.Script.Decorators
{
    /// <summary>
    /// A decorator for a BackboneDataItem with WPF databinding.
    /// </summary>
    public abstract class BackboneDataItemDecoratorBase<T> : INotifyPropertyChanged
    {
        // A custom delegate is declared because some of the included VB.NET projects do not have the EventsHelper code for automatic delegate creation.
        public delegate void NoArgsDelegate();

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Implementation

        #region BackboneDataItemChanged Event

        public event EventHandler BackboneDataItemChanged;
        protected void OnBackboneDataItemChanged()
        {
            if (BackboneDataItemChanged != null)
            {
                BackboneDataItemChanged(this, new EventArgs());
            }
        }

        #endregion BackboneDataItemChanged Event

        #region ItemChanged Event

        public event EventHandler ItemChanged;
        protected void OnItemChanged()
        {
            if (ItemChanged != null)
            {
                ItemChanged(this, new EventArgs());
            }
        }

        private EventHandler _ItemUpdating;
        /// <summary>
        /// Explicit accessors over a private field. Only this class can raise the event, and only
        /// from the ValueChanged handler.
        /// </summary>
        public event EventHandler ItemUpdating
        {
            add { _ItemUpdating += value; }
            remove { _ItemUpdating -= value; }
        }

        private void OnItemUpdating()
        {
            if (_ItemUpdating != null)
            {
                _ItemUpdating(this, new EventArgs());
            }
        }

        private EventHandler _ItemUpdated;
        public event EventHandler ItemUpdated
        {
            add { _ItemUpdated += value; }
            remove { _ItemUpdated -= value; }
        }

        private void OnItemUpdated()
        {
            if (_ItemUpdated != null)
            {
                _ItemUpdated(this, new EventArgs());
            }
        }

        #endregion ItemChanged Event

        #region BackboneDataItem

        private BackboneDataItem _BackboneDataItem;
        public BackboneDataItem BackboneDataItem
        {
            get { return _BackboneDataItem; }
            private set
            {
                _BackboneDataItem = value;
                OnPropertyChanged("BackboneDataItem");
                OnBackboneDataItemChanged();
            }
        }

        #endregion BackboneDataItem

        #region Item

        private T _Item = default(T);
        /// <summary>
        /// Assigned once, in the constructor. Later value changes refresh this same instance
        /// through UpdateItem instead of replacing it, so ItemChanged fires only at construction.
        /// </summary>
        public T Item
        {
            get { return _Item; }
            private set
            {
                _Item = value;
                OnPropertyChanged("ManualRunRequest");
                OnItemChanged();
            }
        }

        #endregion Item

        #region Constructors

        public BackboneDataItemDecoratorBase(BackboneDataItem backboneDataItem)
        {
            if (backboneDataItem == null)
            {
                throw new ArgumentNullException("backboneDataItem", "The backboneDataItem argument cannot be null.");
            }

            // BackboneDataItem must be assigned before GetItem runs because it is passed in. The
            // subscription comes last, so the handler never runs before Item has been assigned.
            BackboneDataItem = backboneDataItem;
            Item = GetItem(BackboneDataItem);
            BackboneDataItem.ValueChanged += BackboneDataItem_ValueChanged;
        }

        /// <summary>
        /// ItemUpdating fires before the refresh and ItemUpdated after it. If UpdateItem throws,
        /// ItemUpdated is not raised.
        /// </summary>
        private void BackboneDataItem_ValueChanged(object sender, EventArgs e)
        {
            OnItemUpdating();
            UpdateItem(Item, BackboneDataItem);
            OnItemUpdated();
        }

        #endregion Constructors

        #region MetaData Methods

        /// <summary>
        /// Adds the key with a null value only when it is missing, and an existing value is left
        /// untouched.
        /// </summary>
        protected void EnsureMetaDataKeyExists(string key)
        {
            if (!BackboneDataItem.SystemMetadata.ContainsKey(key))
            {
                BackboneDataItem.SystemMetadata.Add(key, new MetaDataField(key, null));
            }
        }

        /// <summary>
        /// Sets the MetaData value for the specified key.  Automatically creates the key if it doesn't exist.
        /// </summary>
        /// <param name="value">The value to be set.  If the value is not a string, ToString() is called on the object.</param>
        protected void SetMetaDataValue(string key, object value)
        {
            try
            {
                // Strings are stored as they are, and any other object is stored as its ToString()
                // text.
                if (!(value is string))
                {
                    value = value.ToString();
                }
                BackboneDataItem.SystemMetadata.AddUpdate(key, value);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Sets the MetaData value for the specified key.  Automatically creates the key if it doesn't exist.
        /// </summary>
        /// <param name="value">The value to be set.  If the DateTime is nothing, the value is set to an empty string.</param>
        protected void SetMetaDataValue(string key, DateTime? value)
        {
            try
            {
                if (!value.HasValue)
                {
                    // A missing date is stored as an empty string, which GetMetaDataDateTimeValue
                    // reads back as null.
                    SetMetaDataValue(key, string.Empty);
                }
                else
                {
                    // Converted to UTC first and written in the "u" pattern, yyyy-MM-dd HH:mm:ssZ.
                    // This keeps stored values independent of the local time zone, and
                    // GetMetaDataDateTimeValue converts them back to local time.
                    SetMetaDataValue(key, value.Value.ToUniversalTime().ToString("u"));
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Gets the value within the MetaData for the specified key.  If the key is not found, null is returned.
        /// </summary>
        protected object GetMetaDataValue(string key)
        {
            return BackboneDataItem.SystemMetadata.ValueOrDefault(key);
        }

        /// <summary>
        /// Gets the value within the MetaData for the specified key.  If the key is not found, null is returned.
        /// </summary>
        protected string GetMetaDataStringValue(string key)
        {
            var value = GetMetaDataValue(key);
            // A missing key stays null rather than becoming an empty string.
            return value == null ? null : value.ToString();
        }

        /// <summary>
        /// Gets the value within the MetaData for the specified key.  If the key is not found or the value cannot be parsed, ScriptEventStatus.Unknown is returned.
        /// </summary>
        protected ScriptEventStatus GetMetaDataScriptEventStatusValue(string key)
        {
            try
            {
                // Enum.Parse throws on null, empty or unknown names, and all of these map to
                // Unknown. A numeric string still parses even when no member has that value.
                return (ScriptEventStatus)Enum.Parse(typeof(ScriptEventStatus), GetMetaDataStringValue(key));
            }
            catch (Exception)
            {
                return ScriptEventStatus.Unknown;
            }
        }

        /// <summary>
        /// Gets the value within the MetaData for the specified key.  If the key is not found, null is returned.
        /// </summary>
        protected DateTime? GetMetaDataDateTimeValue(string key)
        {
            var rawValue = BackboneDataItem.SystemMetadata.ValueOrDefault(key);
            // A non-string stored value yields null from the "as" cast, so only string values are
            // ever parsed.
            if (string.IsNullOrWhiteSpace(rawValue as string))
            {
                return null;
            }
            DateTime tempDateTime;
            if (DateTime.TryParse(rawValue.ToString(), out tempDateTime))
            {
                // Text with a trailing Z is already parsed as local time. Text with no zone
                // designator is treated as UTC by ToLocalTime.
                return tempDateTime.ToLocalTime();
            }
            return null;
        }

        protected bool GetMetaDataBooleanValue(string key)
        {
            var rawValue = BackboneDataItem.SystemMetadata.ValueOrDefault(key);
            // A missing key or unparseable text reads as false. bool.TryParse accepts only "true"
            // or "false", ignoring case, so "1" and "yes" are false.
            if (rawValue == null)
            {
                return false;
            }
            bool result;
            if (bool.TryParse(rawValue.ToString(), out result))
            {
                return result;
            }
            return false;
        }

        #endregion MetaData Methods

        #region Abstract Methods

        /// <summary>
        /// Returns the item that the decorator is created for.
        /// </summary>
        protected abstract T GetItem(BackboneDataItem backboneDataItem);

        /// <summary>
        /// Updates the specified item.
        /// </summary>
        protected abstract void UpdateItem(T item, BackboneDataItem backboneDataItem);

        #endregion Abstract Methods
    }
}
