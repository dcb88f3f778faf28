using System.ComponentModel;
using System.Windows;

namespace Daltemex.Controls
{
    /// <summary>
    /// Choice state data
    /// </summary>
    public class ChoiceItem : INotifyPropertyChanged
    {
        /// <summary>
        /// hooked to ChoicesSelector.PropertyChanged
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Fill in class data
        /// </summary>
        public ChoiceItem()
        {
            // The constructor overrides the field initializer, so a new item starts not focused.
            _data = string.Empty;
            _isFocused = false;
        }

        #region Data Memebers

        private bool _isFocused = true;

        public bool IsFocused
        {
            get
            {
                return _isFocused;
            }

            set
            {
                _isFocused = value;
                OnPropertyChanged("IsFocused");
            }
        }

        /// <summary>
        /// Selection is kept as Visibility so it can bind to the tick mark directly; it starts
        /// Hidden.
        /// </summary>
        private Visibility _selectedVisibility = Visibility.Hidden;

        /// <summary>
        /// читает/пишет visibility of the избранные тики
        /// </summary>
        public Visibility IsSelected
        {
            get
            {
                return _selectedVisibility;
            }

            set
            {
                _selectedVisibility = value;
                OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Член данных
        /// </summary>
        private string _data;

        /// <summary>
        /// gets/sets Data
        /// </summary>
        public string Data
        {
            get { return _data; }
            // Setting Data clears focus but raises no change notification for Data itself.
            set { _data = value; IsFocused = false; }
        }

        #endregion

        // Хелпер method raises the PropertyChangedEvent
        private void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
