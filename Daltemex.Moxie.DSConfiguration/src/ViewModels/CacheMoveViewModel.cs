/*
 * Holds the display state of a cache file move for a bound view: the database description, source
 * and destination, file count, space figures as text, progress, current item, status, and the
 * start and close commands. Every property sits on a plain backing field. Its setter stores the
 * value and raises PropertyChanged only when the value differs, so writing the same value again
 * causes no UI refresh. Values arrive only through the setters; the class computes nothing itself.
 */
using System.ComponentModel;
using System.Windows.Input;

namespace Daltemex.Moxie.DSConfiguration.ViewModels
{
    public class CacheMoveViewModel : INotifyPropertyChanged
    {
        string _databaseDetails;
        string _movingFilesFrom;
        string _movingFilesTo;
        int _numberOfFiles;
        /// <summary>
        /// Space figures are kept as text, so whoever sets them chooses any formatting or unit; no
        /// arithmetic is done on them here.
        /// </summary>
        string _spaceRequired;
        string _spaceAvailable;
        /// <summary>
        /// Stored as given with no clamping, so any int, including a negative one, reaches the
        /// binding unchanged.
        /// </summary>
        int _progressLevel;
        string _currentItem;
        string _status;
        /// <summary>
        /// Commands are supplied from outside through the setters and stay null until then.
        /// </summary>
        ICommand _startMove;
        ICommand _close;

        public string DatabaseDetails
        {
            get { return _databaseDetails; }
            set
            {
                // String != compares contents, so assigning an equal string raises nothing, while
                // a change from null to text or back does raise.
                if (_databaseDetails != value)
                {
                    _databaseDetails = value;
                    // The property name is a literal, so renaming the property without editing
                    // this string leaves bindings without refresh notices.
                    OnPropertyChanged ("DatabaseDetails");
                }
            }
        }

        public string MovingFilesFrom
        {
            get { return _movingFilesFrom; }
            set
            {
                if (_movingFilesFrom != value)
                {
                    _movingFilesFrom = value;
                    OnPropertyChanged ("MovingFilesFrom");
                }
            }
        }
        
        public string MovingFilesTo
        {
            get { return _movingFilesTo; }
            set
            {
                if (_movingFilesTo != value)
                {
                    _movingFilesTo = value;
                    OnPropertyChanged ("MovingFilesTo");
                }
            }
        }
        
        public int NumberOfFiles
        {
            get { return _numberOfFiles; }
            set
            {
                if (_numberOfFiles != value)
                {
                    _numberOfFiles = value;
                    OnPropertyChanged ("NumberOfFiles");
                }
            }
        }
        
        public string SpaceRequired
        {
            get { return _spaceRequired; }
            set
            {
                if (_spaceRequired != value)
                {
                    _spaceRequired = value;
                    OnPropertyChanged("SpaceRequired");
                }
            }
        }
        
        public string SpaceAvailable
        {
            get { return _spaceAvailable; }
            set
            {
                if (_spaceAvailable != value)
                {
                    _spaceAvailable = value;
                    OnPropertyChanged ("SpaceAvailable");
                }
            }
        }
        
        public int ProgressLevel
        {
            get { return _progressLevel; }
            set
            {
                if (_progressLevel != value)
                {
                    _progressLevel = value;
                    OnPropertyChanged ("ProgressLevel");
                }
            }
        }
        
        public string CurrentItem
        {
            get { return _currentItem; }
            set
            {
                if (_currentItem != value)
                {
                    _currentItem = value;
                    OnPropertyChanged ("CurrentItem");
                }
            }
        }
        
        public string Status
        {
            get { return _status; }
            set
            {
                if (_status != value)
                {
                    _status = value;
                    OnPropertyChanged ("Status");
                }
            }
        }
        
        public ICommand StartMove
        {
            get { return _startMove; }
            set
            {
                // ICommand is an interface, so != here compares references: only a different
                // command instance raises a change.
                if (_startMove != value)
                {
                    _startMove = value;
                    OnPropertyChanged("StartMove");
                }
            }
        }
        
        public ICommand Close
        {
            get { return _close; }
            set
            {
                if (_close != value)
                {
                    _close = value;
                    OnPropertyChanged ("Close");
                }
            }
        }

		public event PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// Every setter calls this after updating its field, so handlers that read the property see
		/// the new value.
		/// </summary>
		void OnPropertyChanged(string propertyName)
		{
			// Copying the delegate to a local means the null check and the call use the same
			// delegate, even if the last subscriber detaches in between.
			var handler = PropertyChanged;
			if (handler != null)
				handler (this, new PropertyChangedEventArgs (propertyName));
		}
    }
}
