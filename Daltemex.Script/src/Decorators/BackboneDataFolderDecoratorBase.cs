/*
 * Wraps a BackboneDataFolder for WPF data binding. The constructor rejects null and stores the
 * folder once through a private setter. That setter raises PropertyChanged for the property and
 * then BackboneDataFolderChanged, and derived classes have no way to replace the folder
 * afterwards.
 */
using Daltemex.Data;
using System;
using System.ComponentModel;

namespace Daltemex.Script.Decorators
{
    /// <summary>
    /// A decorator for a BackboneDataFolder used with WPF databinding.
    /// </summary>
    public abstract class BackboneDataFolderDecoratorBase : INotifyPropertyChanged
    {
        // A custom delegate is declared because some of the included VB.NET projects do not have the EventsHelper code for automatic delegate creation.
        public delegate void NoArgsDelegate();

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given name; the null check skips the call when no
        /// handler is attached.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion INotifyPropertyChanged Implementation

        #region BackboneDataFolderChanged Event

        public event EventHandler BackboneDataFolderChanged;
        protected void OnBackboneDataFolderChanged()
        {
            if (BackboneDataFolderChanged != null)
            {
                BackboneDataFolderChanged(this, new EventArgs());
            }
        }

        #endregion BackboneDataFolderChanged Event

        #region BackboneDataFolder

        private BackboneDataFolder _BackboneDataFolder;
        public BackboneDataFolder BackboneDataFolder
        {
            get { return _BackboneDataFolder; }
            // Private, so the only assignment is the one in the constructor; notification order is
            // PropertyChanged first, then BackboneDataFolderChanged.
            private set
            {
                _BackboneDataFolder = value;
                OnPropertyChanged("BackboneDataFolder");
                OnBackboneDataFolderChanged();
            }
        }

        #endregion BackboneDataFolder

        #region Constructors

        public BackboneDataFolderDecoratorBase(BackboneDataFolder backboneDataFolder)
        {
            if (backboneDataFolder == null)
            {
                throw new ArgumentNullException("backboneDataFolder", "The backboneDataFolder argument cannot be null.");
            }

            // No handler can be attached before the constructor finishes, so both events raised
            // here find no subscribers and the null checks in the raise methods keep this from
            // throwing.
            BackboneDataFolder = backboneDataFolder;
        }

        #endregion Constructors
    }
}
