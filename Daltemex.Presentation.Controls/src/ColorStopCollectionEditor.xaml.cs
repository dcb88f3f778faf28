/*
 * Edits a GColorStopCollection that is supplied as the DataContext. The user can add a stop with
 * no color at offset 0, remove the stop selected in the list box, clear a stop's color, or pick a
 * color through a modal dialog that the SelectColor command opens. Selecting a stop enables the
 * offset box and the border, and editing an offset refreshes the list's collection view.
 * ColorStopRankConverter turns a stop, its collection and a mode string into a brush. It falls
 * back to the collection's original color at the stop's offset when no mode is given or the stop
 * has no color of its own.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Daltemex.Controls.Dialogs;
using System.Windows.Data;
using Daltemex.Controls;
using Daltemex.Presentation.ChartElements;
using System;

namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// Interaction logic for ColorStopCollectionEditor.xaml
    /// </summary>
    public partial class ColorStopCollectionEditor : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Registered without metadata, so the property starts as null, and the getter's as-cast
        /// turns any non-string value into null.
        /// </summary>
        public static readonly DependencyProperty CurrentPaletteProperty =
        DependencyProperty.Register("CurrentPalette", typeof(string),
        typeof(ColorStopCollectionEditor));

        public string CurrentPalette
        {
            get { return GetValue(CurrentPaletteProperty) as string; }

            set {
            

                SetValue(CurrentPaletteProperty, value);

            }
        }
        
        public ColorStopCollectionEditor()
        {
            this.InitializeComponent();
            this.DataContextChanged += new DependencyPropertyChangedEventHandler(ColorStopCollectionEditor_DataContextChanged);
            // SelectColor commands raised by elements inside this control route up to
            // ExecuteSelectColor, which acts only when the command parameter is a GColorStop.
            this.CommandBindings.Add(new CommandBinding(DialogCommands.SelectColor, ExecuteSelectColor));
        }

        void ColorStopCollectionEditor_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
        }

        private void ExecuteSelectColor(object sender, ExecutedRoutedEventArgs e)
        {
            GColorStop item = e.Parameter as GColorStop;
            if (item != null)
            {
                Color newColor;
                // A stop with no color of its own opens the dialog on Transparent rather than on
                // its fallback color.
                Color c = Colors.Transparent;

                // Find colour to use in dialog
                if (item.Color != null)
                    c = (Color)item.Color;

                // The stop is written only when the dialog is confirmed, so cancelling keeps its
                // color, even a null one.
                if (SelectColor(c, out newColor))
                {
                    item.Color = newColor;
                }
            }
        }

        /// <summary>
        /// Shows the color dialog modally, centered on the application's main window, and returns
        /// true only when ShowDialog returns true; otherwise it hands back currentColor, so the out
        /// value is always set.
        /// </summary>
        public Boolean SelectColor(Color currentColor, out Color newColor)
        {
            ColorSelectDialog dialog = new ColorSelectDialog();
            dialog.Color = currentColor;
            dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            dialog.Owner = Application.Current.MainWindow;
            bool? result = dialog.ShowDialog();
            if (result != null && (bool)result)
            {
                newColor = dialog.Color;
                return true;
            }
            else
            {
                newColor = currentColor;
                return false;
            }
        }

        private void addButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                GColorStopCollection columnCollection = this.DataContext as GColorStopCollection;
                if (columnCollection != null)
                {
                    // A new stop has no color, so the converter shows the collection's original
                    // color at offset 0 until one is chosen.
                    var newColorRow = new GColorStop
                    {
                        Color = null,
                        Offset = 0
                    };

                    columnCollection.Add(newColorRow);
                }
            }
        }

        private void RemoveButton_Click(object sender, RoutedEventArgs e)
        {
            if (this.DataContext != null)
            {
                GColorStop selectedItem = this.lbColumns.SelectedItem as GColorStop;
                GColorStopCollection columnCollection = this.DataContext as GColorStopCollection;
                if (columnCollection != null)
                {
                    columnCollection.Remove(selectedItem);
                }
            }
        }
        
        private void lbColumns_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The offset box and the border accept input only while a stop is selected.
            if(lbColumns.SelectedItem == null )
            {
                tbOffset.IsEnabled = false;
                Border.IsEnabled = false ;
            }
            else
            {
                tbOffset.IsEnabled = true;
                Border.IsEnabled = true ;
            }
        }

        private void tbOffset_SourceUpdated(object sender, DataTransferEventArgs e)
        {
            // Refreshing regenerates the view so the list reflects the edited offset; nothing
            // happens when ItemsSource is not a ListCollectionView.
            ListCollectionView lcv = lbColumns.ItemsSource as ListCollectionView;
            if(lcv != null)
            {
                lcv.Refresh () ;
            }
        }

        private void ResetToDefaultColor_Click(object sender, MouseButtonEventArgs e)
        {
            // Clearing the color makes ColorStopRankConverter fall back to the collection's
            // original color at the stop's offset.
            GColorStop selectedItem = this.lbColumns.SelectedItem as GColorStop;
            if (selectedItem != null)
                selectedItem.Color = null;
        }
    }

    public class ColorStopRankConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            // Expects the stop first and its collection second; a wrong type in either slot
            // becomes null and yields a null brush.
            GColorStop currentSelection = values[0] as GColorStop;
            GColorStopCollection colorStopColl = values[1] as GColorStopCollection;
            object primaryPalette = values[2];
            string mode = parameter as string;
            
            return GetColor(currentSelection, colorStopColl, mode);
        }

        public object[] ConvertBack(object value, Type[] targetTypes,
            object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        private SolidColorBrush GetColor(GColorStop currentSelection, GColorStopCollection colorStopColl, string mode)
        {
            if (currentSelection == null || colorStopColl == null || colorStopColl.Count == 0)
                return null;

            // With no mode, the brush shows the collection's original color even for a stop with
            // its own color. With any mode, a stop set to Red gives Red, and a stop whose Color is
            // null gives the original color at its offset.
            if (string.IsNullOrEmpty(mode))
            {
                var originalColor = colorStopColl.GetOriginalColor(currentSelection.Offset);
                return new SolidColorBrush(originalColor);
            }
            else
            {
                if (currentSelection.Color != null)
                    return new SolidColorBrush((Color)currentSelection.Color);
                else
                {
                    Color originalColor = colorStopColl.GetOriginalColor(currentSelection.Offset);
                    return new SolidColorBrush(originalColor);
                }
            }
        }
    }
}
