/*
 * A focusable thumb for one color stop that shares the panel's X and Y properties so a
 * NormalizedHostPanel can place it; pressing any mouse button on it focuses it and makes its data
 * item the selection of the owning ColorStopItemsControl.
 */
namespace Daltemex.Controls
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    /// <summary>
    /// Фигура movable tumb per color stop.
    /// Раширяет <see cref="Thumb"/> добавляя и добавляет X,Y attached Properties с dependency propery нельзя байндить const property (X,Y).
    /// </summary>
    public class ColorStopThumbView : Thumb
    {
        /// <summary>
        /// AddOwner reuses the panel's registration, so a value set through X here is the same
        /// value the panel reads when arranging this thumb.
        /// </summary>
        public static readonly DependencyProperty XProperty = NormalizedHostPanel.XProperty.AddOwner(typeof(ColorStopThumbView));
        public static readonly DependencyProperty YProperty = NormalizedHostPanel.YProperty.AddOwner(typeof(ColorStopThumbView));

        public ColorStopThumbView()
        {
            this.Focusable = true;
        }

        public double X
        {
            get { return (double)GetValue(XProperty); }
            set { this.SetValue(XProperty, value); }
        }

        public double Y
        {
            get { return (double)GetValue(YProperty); }
            set { this.SetValue(YProperty, value); }
        }

        /// <summary>
        /// Runs in the preview phase, so focus and selection change as soon as a button goes down.
        /// </summary>
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);
            this.Focus();
            ColorStopItemsControl parent = System.Windows.Controls.ItemsControl.ItemsControlFromItemContainer(this) as ColorStopItemsControl;
            parent.SelectedItem = this.DataContext as ColorStopItemModel;
        }
    }
}
