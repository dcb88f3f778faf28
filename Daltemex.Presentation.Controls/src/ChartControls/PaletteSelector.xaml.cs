/*
 * Keeps a palette list's selection and a string palette name in step, in both directions. The
 * constructor fills the list from the default palette collection. Setting SelectedPaletteItemName
 * looks up a matching item and selects it. If no item matches, it first asks PaletteItem to
 * register a custom palette under that name. Choosing an item in the list, or setting
 * SelectedPaletteItem, writes that item's Name back into SelectedPaletteItemName. That write
 * settles because a dependency property only runs its changed callback when the value really
 * changes.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Presentation.ChartElements;

namespace Daltemex.Presentation.Controls.ChartControls
{
    /// <summary>
    /// Interaction logic for PaletteSelector.xaml
    /// </summary>
    public partial class PaletteSelector : UserControl
    {

        #region Dependency Properties

        /// <summary>
        /// Dependency property to store the selected palette name. 
        /// </summary>
        public static readonly DependencyProperty SelectedPaletteItemNameProperty =
            DependencyProperty.Register("SelectedPaletteItemName", typeof(string), typeof(PaletteSelector),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SelectedPaletteItemNamePropertyChanged)));

        /// <summary>
        /// CLR wrapper only; bindings and styles set the dependency property directly, so any logic
        /// on a change belongs in the callback, not here.
        /// </summary>
        public string SelectedPaletteItemName
        {
            get { return this.GetValue(SelectedPaletteItemNameProperty) as string; }
            set { this.SetValue(SelectedPaletteItemNameProperty, value); }
        }

        /// <summary>
        /// Its callback copies the item's Name into SelectedPaletteItemName. The list's selection
        /// then follows through that name's callback, not directly from this property.
        /// </summary>
        public static readonly DependencyProperty SelectedPaletteItemProperty =
            DependencyProperty.Register("SelectedPaletteItem", typeof(PaletteItem), typeof(PaletteSelector),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(SelectedPaletteItemPropertyChanged)));

        public PaletteItem SelectedPaletteItem
        {
            get { return this.GetValue(SelectedPaletteItemProperty) as PaletteItem; }
            set { this.SetValue(SelectedPaletteItemProperty, value); }
        }

        #endregion


        #region Constructor(s)

        public PaletteSelector()
        {
            InitializeComponent();
            // OnPaletteNameChanged searches this collection. A name that arrives while ItemsSource
            // is null is ignored.
            this._PalletePresenter.ItemsSource = PaletteItem.DefaultPaletteItemCollection;

        }


        #endregion

        #region Internal Methods

        private static void SelectedPaletteItemNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaletteSelector pes = d as PaletteSelector;

            if (pes != null)
            {
                pes.OnPaletteNameChanged(e.NewValue as string);
            }
        }

        private static void SelectedPaletteItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PaletteSelector pes = d as PaletteSelector;

            if (pes != null)
            {
                pes.PaletteItemInstanceHasChanged(e.NewValue as PaletteItem);
            }
        }

        private void OnPaletteNameChanged(string paletteName)
        {
            PaletteItem pi;

            // A null or empty name leaves the current selection as it was.
            if (!string.IsNullOrEmpty(paletteName) &&
                (this._PalletePresenter != null) &&
                (this._PalletePresenter.ItemsSource != null))
            {
                // Matching ignores case and tries NativeName before Name. For example, "blue"
                // selects an item whose NativeName is "Blue" even if another item's Name is
                // "blue".
                pi = (from palItem in this._PalletePresenter.ItemsSource.Cast<PaletteItem>()
                      where string.Compare(palItem.NativeName, paletteName, true) == 0
                      select palItem).FirstOrDefault();

                if (pi == null)
                {
                    pi = (from palItem in this._PalletePresenter.ItemsSource.Cast<PaletteItem>()
                          where string.Compare(palItem.Name, paletteName, true) == 0
                          select palItem).FirstOrDefault();
                }

                if (pi == null)
                {
                    // Custom palette
                    PaletteItem.EnsureCustomPalette(paletteName);

                    // Searches again on the assumption that EnsureCustomPalette added the new
                    // palette to this same collection. If it still isn't found, the selection is
                    // left unchanged.
                    pi = (from palItem in this._PalletePresenter.ItemsSource.Cast<PaletteItem>()
                          where string.Compare(palItem.NativeName, paletteName, true) == 0
                          select palItem).FirstOrDefault();


                    if (pi == null)
                    {
                        pi = (from palItem in this._PalletePresenter.ItemsSource.Cast<PaletteItem>()
                              where string.Compare(palItem.Name, paletteName, true) == 0
                              select palItem).FirstOrDefault();
                    }
                }

                if (pi != null)
                {
                    this._PalletePresenter.SelectedItem = pi;
                }
            }

        }

        /// <summary>
        /// When the selection is cleared, SelectedItem is null, and PaletteItemInstanceHasChanged
        /// ignores it. The bound name therefore keeps its last value.
        /// </summary>
        private void _PalletePresenter_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            PaletteItem pi = null;
            pi = this._PalletePresenter.SelectedItem as PaletteItem;
            this.PaletteItemInstanceHasChanged(pi);
        }

        /// <summary>
        /// Only a non-null item updates the name. This writes Name, not NativeName, so a palette
        /// chosen by NativeName is reported back under its Name.
        /// </summary>
        private void PaletteItemInstanceHasChanged(PaletteItem newObjectInstance)
        {
            if (newObjectInstance != null)
            {
                this.SelectedPaletteItemName = newObjectInstance.Name;
            }
        }

        #endregion

    }
}
