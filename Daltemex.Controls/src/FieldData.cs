using System.ComponentModel;

namespace Daltemex.Controls
{
    /// <summary>
    /// property select data
    /// </summary>
    public class FieldData : INotifyPropertyChanged
    {
        /// <summary>
        /// hooked to FieldParameter.PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// None of these properties raise PropertyChanged, so bindings do not see later changes.
        /// </summary>
        string _name;

        /// <summary>
        /// gets/sets Name
        /// </summary>
        public string Name { get { return _name; } set { _name = value; } }

        string _type;

        /// <summary>
        /// gets/sets Typeof data
        /// </summary>
        public string Type { get { return _type; } set { _type = value; } }

        bool _modify;

        /// <summary>
        /// gets/sets whether it can be modified
        /// </summary>
        public bool Modify { get { return _modify; } set { _modify = value; } }

        /// <summary>
        /// Fill in class data
        /// </summary>
        public FieldData()
        {
            // Name and Type start as empty strings rather than null; Modify starts false.
            _name = string.Empty;
            _type = string.Empty;
        }

        // Хелпер method raises the PropertyChangedEvent
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
