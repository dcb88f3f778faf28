namespace Daltemex.Data
{
    public partial class MetaDataDictionary
    {
        private int _UpdateCount;
        private bool _ChangedWhileUpdating;

        /// <summary>Holds Changed back until the matching EndUpdate (nested calls count), so many field changes are written once.</summary>
        public void BeginUpdate()
        {
            _UpdateCount++;
        }

        /// <summary>Ends an update; the last one raises Changed once when a field changed meanwhile.</summary>
        public void EndUpdate()
        {
            if (_UpdateCount > 0 && --_UpdateCount == 0 && _ChangedWhileUpdating)
            {
                _ChangedWhileUpdating = false;
                OnChanged();
            }
        }
    }

    public partial class MetaDataField
    {
        /// <summary>A text field without a value yet.</summary>
        public MetaDataField(string name)
            : this(name, null)
        {
        }
    }
}
