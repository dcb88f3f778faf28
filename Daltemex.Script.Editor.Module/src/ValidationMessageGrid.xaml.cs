/*
 * Shows validation messages in a grid and turns the user's choice of a row into requests to jump
 * to a line. Setting ValidationMessages stores the array, raises PropertyChanged, then hands the
 * same array to the grid on the UI thread. The constructor builds one observable from
 * double-clicks and Return key presses; both read the grid's active record at the moment of the
 * event and emit that message's StartLine.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Daltemex.Script.Editor.Module
{
    using Execution.Validation;

    /// <summary>
    /// Interaction logic for ValidationMessageGrid.xaml
    /// </summary>
    public partial class ValidationMessageGrid : UserControl, INotifyPropertyChanged
    {
        private ValidationMessage[] _ValidationMessages;


        #region Constructor

        public ValidationMessageGrid()
        {
            InitializeComponent();

            // Event that fires when user double clicks line. 
            var doubleClick = Observable.FromEventPattern<MouseButtonEventArgs>(_Grid, "MouseDoubleClick")
                .Select(ev => _Grid.ActiveRecord as ValidationMessage);

            // Only the Return key passes the filter; every other key press is ignored.
            var enterPress = Observable.FromEventPattern<KeyEventArgs>(_Grid, "KeyDown")
                .Where(ev => ev.EventArgs.Key == Key.Return)
                .Select(ev => _Grid.ActiveRecord as ValidationMessage);

            // Either gesture feeds the same stream, and an active record that is null or not a
            // ValidationMessage is dropped, so subscribers only ever receive start lines. Event
            // handlers attach only when something subscribes.
            RequestNavigateToLineObservable = doubleClick.Merge(enterPress)
                .Where(item => item != null)
                .Select(item => item.StartLine);
        }

        ~ValidationMessageGrid()
        {
        }

        #endregion Constructor


        #region Properties

        public ValidationMessage[] ValidationMessages
        {
            get => _ValidationMessages; 
            set
            {
                _ValidationMessages = value;

                OnPropertyChanged(nameof(ValidationMessages));

                // Dispatcher.Invoke runs the grid update synchronously on the UI thread, so the
                // setter may be called from another thread but blocks until the update finishes.
                Dispatcher.Invoke(() =>
                {
                    _Grid.ItemSource = value;
                });
            }
        }


        public IObservable<int> RequestNavigateToLineObservable { get; private set; }

        #endregion Properties


        #region INotifyPropertyChanged members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged members
    }
}
