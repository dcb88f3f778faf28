using System;
using System.ComponentModel;
using System.Globalization;

namespace Daltemex.Sync.Manager.Shared
{
    /// <summary>The status of a task as the Sync Service reports it: the text of its status number ("1" for active).</summary>
    public class SyncTaskStatus : INotifyPropertyChanged
    {
        private string _Value;

        public SyncTaskStatus(string value)
        {
            _Value = value;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Value
        {
            get { return _Value; }
            set
            {
                _Value = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value"));
            }
        }

        /// <summary>The status a text names (its number or its name); null for any other text.</summary>
        public static SyncTaskStatusValue? GetTaskStatusEnumValue(string value)
        {
            return Parse<SyncTaskStatusValue>(value);
        }

        /// <summary>The running status a text names (its number or its name); null for any other text.</summary>
        public static SyncTaskRunningStatusValue? GetTaskRunningStatusEnumValue(string value)
        {
            return Parse<SyncTaskRunningStatusValue>(value);
        }

        private static T? Parse<T>(string value) where T : struct
        {
            T result;
            if (string.IsNullOrEmpty(value) || !Enum.TryParse(value.Trim(), true, out result)
                || !Enum.IsDefined(typeof(T), Convert.ToInt32(result, CultureInfo.InvariantCulture)))
            {
                return null;
            }
            return result;
        }
    }
}
