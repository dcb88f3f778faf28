namespace Daltemex.Presentation.Controls
{
  using System.Windows.Controls;

  /// <summary>
  /// Interaction logic for ConverterEditorModeSelector.xaml
  /// </summary>
  public partial class ConverterEditorModeSelector : UserControl
  {
    //------------------------------------------------------------
    public ConverterEditorModeSelector(): base()
    {
      // Required to initialize variables
      InitializeComponent();
    }
  }
}
