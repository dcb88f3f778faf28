/*
 * Lets a user pick hours of a week through three linked lists: a weekday list, a 24-hour column
 * list and an hours-by-day grid. Two rows of labels and sun or moon icons are built in code above
 * the hours. A change in the weekday or hour list is turned into integer indexes parsed from item
 * Tags and handed to a processor the host registers; Close drops both processors. Unless Shift or
 * Ctrl is held, each list's handler clears the other selections, and two flags record which
 * handler started the change. Dragging the left mouse over the grid selects the items under the
 * drag rectangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Infralution.Localization.Wpf;
using Daltemex.Moxie.ImageResources;

namespace Daltemex.Controls.ScheduledTransmission
{
    /// <summary>
    /// User control for editing an hourly schedule
    /// </summary>
    public partial class HourlyScheduleEditor
    {
        #region Constants

        /// <summary>
        /// Label for hours 0 and 12, and the extra right-hand label in the hour 23 cell.
        /// </summary>
        private const string _midNight = "12";
        /// <summary>
        /// Shown in place of the number for each odd hour, so only even hours get a numeric label.
        /// </summary>
        private const string _oddHours = "•";
        /// <summary>
        /// Text for the icon-row cells that get no image, which is every hour except 0, 12 and 23.
        /// </summary>
        private const string _placeholderTextValue = " ";

        #endregion Constants

        #region Fields
            
        /// <summary>
        /// True from a left press on the grid until release, or until a move finds the button up;
        /// while true, mouse moves select more items.
        /// </summary>
        private bool _inSelectionMode;
        /// <summary>
        /// Press position in grid coordinates, used as one corner of the drag rectangle.
        /// </summary>
        private Point _anchorSelectionPoint;
        /// <summary>
        /// Host callbacks, null until registered and again after Close; while null, that list's
        /// changes are neither forwarded nor used to clear other lists.
        /// </summary>
        private Action<SelectionChangedEventArgs> _hourSelectionProcessor;
        private Action<SelectionChangedEventArgs> _weekDaySelectionProcessor;
        /// <summary>
        /// True while the hour list's handler runs, so the weekday handler it triggers by clearing
        /// does not clear the hour list in turn.
        /// </summary>
        private bool _hourSelection;
        /// <summary>
        /// The same guard for the weekday handler.
        /// </summary>
        private bool _daySelection;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public HourlyScheduleEditor()
        {
            InitializeComponent();
            _weekDaysListBox.SelectionChanged += _weekDaysListBox_SelectionChanged;
            // Set after the handler is attached, so any selection cleared here still passes
            // through it, but with no processor registered yet nothing is forwarded.
            _weekDaysListBox.SelectedIndex = -1;

            _hoursOfADayView.SelectionChanged += _hoursOfADayView_SelectionChanged;
            _hoursOfADayView.SelectedIndex = -1;

            _hoursByDayView.SelectionChanged += _hoursByDayView_SelectionChanged;

            // Uses the Preview (tunnelling) event, so the anchor is recorded even when an item
            // handles the bubbling press itself.
            _hoursByDayView.PreviewMouseLeftButtonDown += HoursByDayView_MouseLeftButtonDown;
            _hoursByDayView.MouseMove += HoursByDayView_MouseMove;
            _hoursByDayView.MouseLeftButtonUp += HoursByDayView_MouseLeftButtonUp;

            // Both builders read styles from Resources, so they must run after
            // InitializeComponent.
            SetupHoursOfDayControls();

            SetupHoursDecorators();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Update the _hourSelectionProcessor routed event hendler
        /// </summary>
        public void UpdateHourSelectionProcessor(Action<SelectionChangedEventArgs> selectionProcessor)
        {
            // Replaces any earlier processor; passing null stops hour list changes from being
            // forwarded.
            _hourSelectionProcessor = selectionProcessor;
        }

        /// <summary>
        /// Update the _weekDaySelectionProcessor routed event handler
        /// </summary>
        public void UpdateWeekDaySelectionProcessor(Action<SelectionChangedEventArgs> selectionProcessor)
        {
            _weekDaySelectionProcessor = selectionProcessor;
        }

        /// <summary>
        /// Returns the united list of selected entries for the hours grid
        /// </summary>
        /// <returns>
        /// List of selected entries. It can contain only UIElements from the Resources holding them with Tags.
        /// </returns>
        internal IList GetSelection()
        {
            return _hoursByDayView.SelectedItems;
        }

        /// <summary>
        /// Cleans up the _hourSelectionProcessor and _weekDaySelectionProcessor handlers
        /// Should be called by the containing window when closing
        /// </summary>
        public void Close()
        {
            // After this, weekday and hour list changes are no longer forwarded and no longer
            // clear the other lists.
            _hourSelectionProcessor = null;
            _weekDaySelectionProcessor = null;
        }

        /// <summary>
        /// Builds the 24 hour canvases to fill the _hoursOfADayView
        /// </summary>
        private void SetupHoursOfDayControls()
        {
            var style = Resources["HourWeekDayCanvasStyle"] as Style;
            var viewDataSource = new List<UIElement>(24);
            for (var i = 0; i < 24; i++)
            {
                // The Tag holds the hour 0 to 23 as a string; TransformSelectionInUsefulIndexes
                // parses it back into the index the processor receives.
                var hourCanvas = new Canvas { Style = style, Tag = i.ToString() };
                viewDataSource.Add(hourCanvas);
            }

            _hoursOfADayView.ItemsSource = viewDataSource;
        }

        /// <summary>
        /// Builds the upper and lower decorators for hours
        /// </summary>
        private void SetupHoursDecorators()
        {
            var regularHourTextStyle = Resources["RegularHourTextStyle"] as Style;
            var right12PMTextStyle = Resources["Right12PMTextStyle"] as Style;
            var right11PMTextStyle = Resources["Right11PMTextStyle"] as Style;

            // Top 24 items
            for (var lineNumber = 0; lineNumber < 2; lineNumber++)
            {
                for (var hourIndex = 0; hourIndex < 24; hourIndex++)
                {
                    // Row 0 holds the icons and row 1 the hour labels, with one element per hour
                    // column in each row.
                    if (lineNumber == 0)
                    {
                        // Up/Down
                        SetupFirstLineDecorators(hourIndex, lineNumber);
                    }
                    else
                    {
                        SetupSecondLineDecorators(hourIndex, lineNumber, regularHourTextStyle, right12PMTextStyle, right11PMTextStyle);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the row-1 label for one hour column. Hours 0 and 12 show "12", odd hours show a
        /// dot, and other even hours show hour % 12, so 14 gives "2" and 8 gives "8". Hour 23 gets
        /// a DockPanel holding its dot and a second "12".
        /// </summary>
        private void SetupSecondLineDecorators(int hour, int rowNumber, Style regularHourTextStyle, Style right12PMTextStyle, Style right11PMTextStyle)
        {
            string hourText = hour.ToString();

            if (hour == 0 || hour == 12)
            {
                hourText = _midNight;
            }
            else if ((hour) % 2 == 1)
            {
                hourText = _oddHours;
            }
            else
            {
                hourText = (hour % 12).ToString();
            }

            // Trailing is a special case
            if (hour != 23)
            {
                var textBl = new TextBlock { Text = hourText, Style = regularHourTextStyle };

                Grid.SetColumn(textBl, hour);
                Grid.SetRow(textBl, rowNumber);

                _hoursDecorators.Children.Add(textBl);
            }
            else
            {
                // We need to display 2 lables on 1 grid cell. A DockPanel is just what the Doctor Ordered....
                var panel = new DockPanel();
                {
                    var textBl11 = new TextBlock { Text = hourText, Style = right11PMTextStyle };
                    {
                        var textBl12 = new TextBlock { Text = _midNight, Style = right12PMTextStyle };

                        // Docking left and right places the two labels at opposite edges of the
                        // same panel.
                        DockPanel.SetDock(textBl11, Dock.Left);
                        DockPanel.SetDock(textBl12, Dock.Right);
                        panel.Children.Add(textBl11);
                        panel.Children.Add(textBl12);
                        Grid.SetColumn(textBl11, hour);
                        Grid.SetRow(textBl11, rowNumber);
                        _hoursDecorators.Children.Add(panel);
                    }
                }

            }
        }

        /// <summary>
        /// Adds the row-0 element for one hour column: a moon image at hours 0 and 23, a sun image
        /// at 12, and placeholder text in every other column.
        /// </summary>
        private void SetupFirstLineDecorators(int hour, int rowNumber)
        {
            // Support display on high res displays
            BitmapSource sunOrMoon = null;
            if (hour == 0 || hour == 23)
            {
                // Moon
                sunOrMoon = ImageDpiHelper.GetImageResourse("Modules/SystemManager/TransmissionSchedule/Moon_Small");
            }
            else
            {
                // Sun
                sunOrMoon = ImageDpiHelper.GetImageResourse("Modules/SystemManager/TransmissionSchedule/Sun_Small");
            }

            switch (hour)
            {
                default:
                    {
                        var textBl = new TextBlock { Text = _placeholderTextValue };

                        Grid.SetColumn(textBl, hour);
                        Grid.SetRow(textBl, rowNumber);

                        _hoursDecorators.Children.Add(textBl);
                        break;
                    }
                case 0:
                case 23:
                case 12:
                    {
                        var imgUpDN = new Image {Source = sunOrMoon};

                        Grid.SetColumn(imgUpDN, hour);
                        Grid.SetRow(imgUpDN, rowNumber);

                        _hoursDecorators.Children.Add(imgUpDN);
                        break;
                    }
            }
        }

        /// <summary>
        /// When the grid selection shrinks or grows to exactly one item and neither list handler is
        /// running, the weekday and hour lists are cleared. Grid selections of two or more items
        /// leave those lists untouched.
        /// </summary>
        private void _hoursByDayView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_hoursByDayView.SelectedItems.Count == 1)
            {
                var enteredItem = _hoursByDayView.SelectedItem;

                if (_hourSelection == false && _daySelection == false)
                {
                    _hoursOfADayView.UnselectAll();
                    _weekDaysListBox.UnselectAll();
                }

                if(_hoursByDayView.SelectedItem == null)
                {
                    _hoursByDayView.SelectedItems.Add(enteredItem);
                }
            }
        }

        #region Mouse Handling For _hoursByDayView

        /// <summary>
        /// Starts a drag; it only records the anchor and selects nothing itself.
        /// </summary>
        private void HoursByDayView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            _inSelectionMode = true;
            _anchorSelectionPoint = e.GetPosition(_hoursByDayView);
        }

        private void HoursByDayView_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            _inSelectionMode = false;
        }

        private void HoursByDayView_MouseMove(object sender, MouseEventArgs e)
        {
            // A release outside the control sends no up event here, so the button state is checked
            // to end the drag on the next move.
            if (_inSelectionMode && e.LeftButton != MouseButtonState.Pressed)
            {
                _inSelectionMode = false;
            }

            if (_inSelectionMode)
            {
                var currPoint = e.GetPosition(_hoursByDayView);
                UpdateSelectedItems(currPoint);
            }
        }

        /// <summary>
        /// Deternines the selected items on a MouseMove 
        /// </summary>
        /// <param name="point">
        /// Represents the selection point provided by MouseMove 
        /// </param>
        private void UpdateSelectedItems(Point point)
        {
            // Calculate regtangle hit
            var hit = new Rect(_anchorSelectionPoint, point);

            // Rect built from two corners normalizes them, so dragging up or left works too; for
            // example, anchor (50,40) and point (10,10) give X 10, Y 10, width 40 and height 30.
            var geometry = new RectangleGeometry(hit);

            var htp = new GeometryHitTestParameters(geometry);

            var callback = new HitTestResultCallback(HitTestResultProcessing);
            // A null filter and a callback that always returns Continue visit every visual the
            // rectangle touches. Items the rectangle later leaves stay selected.
            VisualTreeHelper.HitTest(_hoursByDayView, null, callback, htp);
        }

        /// <summary>
        /// Method to use as a callback by the HitTestDelegate when applied by HitTest
        /// </summary>
        /// <param name="result">
        /// The HitTestResult provided by the HitTestDelegate callback
        /// </param>
        /// <returns>
        /// Implemndation of HitTestResultBehavior to use in a HitTestResultCallback
        /// </returns>
        private HitTestResultBehavior HitTestResultProcessing(HitTestResult result)
        {
            var visPointHit = result.VisualHit;

            // This is a child BaseVisual class of a ListBoxItem
            var visParent = VisualTreeHelper.GetParent(result.VisualHit);

            // This is a child BaseVisual class of a ListBoxItem
            var listItemParent = visParent as ListBoxItem;

            // Selection of an  item
            if (listItemParent != null)
            {
                // Only a hit whose direct visual parent is a ListBoxItem selects that item; hits
                // on visuals nested deeper are not used.
                listItemParent.IsSelected = true;
                var tmpRegion = VisualTreeHelper.GetContentBounds(listItemParent);
            }

            // Continue testing all visuals
            return HitTestResultBehavior.Continue;
        }

        #endregion Mouse Handling For _hoursByDayView

        /// <summary>
        /// Unless Shift or Ctrl is held, clears the hour list if it has a selection and did not
        /// start this change, or otherwise clears the grid. It then forwards the change as indexes.
        /// </summary>
        private void _weekDaysListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _daySelection = true;

            if (_weekDaySelectionProcessor != null)
            {
                bool extendedModeSelection = IsExtentedModeSelection();

                // Clearing the hour list raises its handler re-entrantly; since _daySelection is
                // already true, that handler leaves this list alone and reports the removed hours
                // to its own processor.
                if (extendedModeSelection == false && _hoursOfADayView.SelectedItem != null && _hourSelection == false)
                {
                    _hoursOfADayView.UnselectAll();
                }
                else if (extendedModeSelection == false && _hoursByDayView.SelectedItems.Count > 0)
                {
                    _hoursByDayView.UnselectAll();
                }

                var changes = TransformSelectionInUsefulIndexes(e);

                _weekDaySelectionProcessor(changes);
            }

            // Reset only after the processor returns, so the flag covers every handler raised
            // during the call.
            _daySelection = false;
        }

        /// <summary>
        /// Mirror of the weekday handler for the hour list, guarded by _hourSelection instead.
        /// </summary>
        private void _hoursOfADayView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            _hourSelection = true;

            if (_hourSelectionProcessor != null)
            {
                bool extendedModeSelection = IsExtentedModeSelection();

                if (extendedModeSelection == false && _weekDaysListBox.SelectedItem != null && _daySelection == false)
                {
                    _weekDaysListBox.UnselectAll();
                }
                else if (extendedModeSelection == false && _hoursByDayView.SelectedItems.Count > 0)
                {
                    _hoursByDayView.UnselectAll();
                }

                var changes = TransformSelectionInUsefulIndexes(e);

                _hourSelectionProcessor(changes);
            }

            _hourSelection = false;
        }

        private bool IsExtentedModeSelection()
        {
            // Either modifier counts as extending a selection, so the other lists keep theirs.
            if ((Keyboard.Modifiers & ModifierKeys.Shift) > 0 || (Keyboard.Modifiers & ModifierKeys.Control) > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds new SelectionChangedEventArgs holding data indexes for the SelectionChangedEventArgs provided
        /// </summary>
        private SelectionChangedEventArgs TransformSelectionInUsefulIndexes(SelectionChangedEventArgs e)
        {
            SelectionChangedEventArgs transformResult = null;

            var addList = new List<int>(24);
            var removeList = new List<int>(24);

            // Each item is cast to FrameworkElement and its Tag is parsed as an int, so a canvas
            // tagged "7" adds 7. A Tag that does not parse is left out.
            foreach (FrameworkElement checkElement in e.AddedItems)
            {
                var indx = 0;
                if (int.TryParse(checkElement.Tag.ToString(), out indx))
                {
                    addList.Add(indx);
                }
            }

            foreach (FrameworkElement checkElement in e.RemovedItems)
            {
                var indx = 0;
                if (int.TryParse(checkElement.Tag.ToString(), out indx))
                {
                    removeList.Add(indx);
                }
            }

            // The constructor takes the removed items before the added ones; the original routed
            // event is kept.
            transformResult = new SelectionChangedEventArgs(e.RoutedEvent, removeList, addList);
            return transformResult;
        }

        #endregion Methods
    }
}
