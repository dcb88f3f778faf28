/*
 * Wraps a category name with enabled and selected flags that raise PropertyChanged when set, so
 * bound views can follow them.
 */
namespace Daltemex.Controls {
    using System.ComponentModel;

    public class CategoryFieldWrapper : INotifyPropertyChanged {
        /// <summary>
        /// New wrappers start enabled and unselected.
        /// </summary>
        private bool _IsEnabled = true;
        private bool _IsSelected;

        public CategoryFieldWrapper(string name) {
            Name = name;
        }

        public string Name { get; private set; }
        public bool IsEnabled {
            get => _IsEnabled;
            // Raises the event on every assignment, even when the value is unchanged.
            set {
                _IsEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        public bool IsSelected {
            get => _IsSelected;
            set {
                _IsSelected = value;
                OnPropertyChanged("IsSelected");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName) {
            // Skips raising when no handler is attached.
            if (PropertyChanged != null) {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
