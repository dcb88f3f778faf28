/*
 * Keeps a palette list and a string dependency property in step in both directions. The
 * constructor fills the list from PaletteItem.GaugePaletteItemCollection. Setting
 * SelectedPaletteItemName searches that list case-insensitively by NativeName and selects the
 * match. When the selection changes, _PalletePresenter_SelectionChanged writes the chosen item's
 * NativeName back into SelectedPaletteItemName.
 */
namespace Daltemex.Presentation.Controls.ChartControls
{
  using System.Linq;
  using System.Windows;
  using System.Windows.Controls;

  using Daltemex.Presentation.ChartElements;

  /// <summary>
  /// Interaction logic for GaugePaletteSelector.xaml
  /// </summary>
  public partial class GaugePaletteSelector : UserControl
  {
    #region Dependency Properties
    /// <summary>
    /// The default is null. The change callback passes each new value to OnPaletteNameChanged, so a
    /// binding that sets this name drives the list selection.
    /// </summary>
    public static readonly DependencyProperty SelectedPaletteItemNameProperty =
      DependencyProperty.Register
      (
        "SelectedPaletteItemName",
        typeof(string),
        typeof(GaugePaletteSelector),
        new FrameworkPropertyMetadata(null, SelectedPaletteItemNamePropertyChanged));

    public static readonly DependencyProperty SelectedPaletteItemProperty =
      DependencyProperty.Register
      (
        "SelectedPaletteItem",
        typeof(PaletteItem),
        typeof(GaugePaletteSelector),
        new FrameworkPropertyMetadata(null, SelectedPaletteItemPropertyChanged));
    #endregion
    #region Public Properties
    //-------------------------------------------------------
    public string SelectedPaletteItemName
    {
      get
      {
        return GetValue(SelectedPaletteItemNameProperty) as string;
      }
      set
      {
        SetValue(SelectedPaletteItemNameProperty, value);
      }
    }

    //-------------------------------------------------------
    public PaletteItem SelectedPaletteItem
    {
      get
      {
        return GetValue(SelectedPaletteItemProperty) as PaletteItem;
      }
      set
      {
        SetValue(SelectedPaletteItemProperty, value);
      }
    }
    #endregion
    #region Constructor
    //-------------------------------------------------------
    public GaugePaletteSelector()
    {
      // Required to initialize variables
      InitializeComponent();

      // Must run after InitializeComponent has created _PalletePresenter. OnPaletteNameChanged
      // searches this same ItemsSource, so a name can only select an item from this collection.
      _PalletePresenter.ItemsSource = PaletteItem.GaugePaletteItemCollection;
    }
    #endregion
    #region Dependency Property Changed Event Handlers
    //-------------------------------------------------------
    private static void SelectedPaletteItemNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // The as-cast gives null for any other owner type, and the change is then ignored.
      GaugePaletteSelector ctrl = d as GaugePaletteSelector;
      if (ctrl != null)
      {
        ctrl.OnPaletteNameChanged(e.NewValue as string);
      }
    }

    //-------------------------------------------------------
    private static void SelectedPaletteItemPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
    }
    #endregion 

    #region Private Callback Routines
    //-------------------------------------------------------
    private void OnPaletteNameChanged(string paletteName)
    {
      // Giving PaletteItem as the range type casts each element of the non-generic ItemsSource.
      // The ignoreCase argument is true, so "blue" finds an item whose NativeName is "Blue". With
      // no match, FirstOrDefault gives null.
      var found =
      (
        from PaletteItem pi in _PalletePresenter.ItemsSource
        where (string.Compare(pi.NativeName, paletteName, true) == 0)
        select pi
      ).FirstOrDefault();

      // A null here clears the list selection. The handler below skips null items, so
      // SelectedPaletteItemName keeps a name that matched nothing. If the handler runs for a match
      // such as "blue", it writes back "Blue". That write re-enters this method, finds the same
      // item and selects it again.
      _PalletePresenter.SelectedItem = found;
    }

    //-------------------------------------------------------
    private void _PalletePresenter_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // active palette selection changed
      PaletteItem p = _PalletePresenter.SelectedItem as PaletteItem;

      // A null item comes from a cleared selection. Skipping it stops the name property from being
      // reset to null.
      if (p != null)
      {
        SelectedPaletteItemName = p.NativeName;
      }
    }
    #endregion
  }
}
