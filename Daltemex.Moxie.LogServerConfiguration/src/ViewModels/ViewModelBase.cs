using System.ComponentModel;

namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
    /// <summary>
    /// Base of the wizard's view models: change notification for the bindings, and the page's rule for the
    /// main window's Next button.
    /// </summary>
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Whether the page's entries let the wizard go on to the next page; true unless a page says otherwise.</summary>
        public virtual bool IsNextButtonAllowed()
        {
            return true;
        }

        /// <summary>Raises PropertyChanged; an empty name tells the bindings that every property changed.</summary>
        protected void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
