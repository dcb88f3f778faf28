/*
 * A named item with a selection flag that raises PropertyChanged each time Name or IsSelected is
 * set, so bound check boxes and lists stay in step.
 */
using System.ComponentModel;

namespace Daltemex.Controls
{
    public class CheckableItem : INotifyPropertyChanged
    {
        #region Private fields

        private string _name;

        private bool _isSelected;

        #endregion

        #region Public Properties

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// New items start selected; these assignments go through the setters, but no handler can
        /// be attached yet.
        /// </summary>
        public CheckableItem(string name)
        {
            this.Name = name;
            this.IsSelected = true;
        }
        public CheckableItem(string name, bool selected)
        {
            this.Name = name;
            // Writes the field directly, so no IsSelected notification is raised here.
            this._isSelected = selected;
        }

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                this._name = value;
                NotifyPropertyChanged("Name");
            }
        }

        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                // Notifies even when the new value equals the old one.
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        #endregion

        #region Private methods

        protected void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
