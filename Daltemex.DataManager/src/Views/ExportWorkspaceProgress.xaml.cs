/*
 * Shows workspace export progress in a dialog. It follows the progress model set as its
 * DataContext and turns the progress bar red once the model reports a HasErrors change. The Close
 * button and CloseUi end the dialog by setting DialogResult.
 */
using System.ComponentModel;
using System.Windows;
using Daltemex.Controls;

namespace Daltemex.DataManager.Views
{
  /// <summary>
  /// Interaction logic for ExportWorkspaceProgress.xaml
  /// </summary>
  public partial class ExportWorkspaceProgress : Window, IExportWorkspaceProgressView
  {
    private IProgressOperationStepAndStage _Model = null;

    public ExportWorkspaceProgress()
    {
      InitializeComponent();
      this.DataContextChanged += ImportWorkspaceProgress_DataContextChanged;
    }

    public void CloseUi(bool status)
    {
      if (status == true)
      {
        this.DialogResult = true;
      }
      else
      {
        this.DialogResult = false;
      }
    }

    void ImportWorkspaceProgress_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      IProgressOperationStepAndStage dataContext = e.NewValue as IProgressOperationStepAndStage;

      // Unhooking the previous model stops a replaced DataContext from still recolouring this
      // window's bar.
      if(_Model != null)
      {
        _Model.PropertyChanged -= _Model_PropertyChanged;
      }
      _Model = dataContext;

      if(_Model != null)
      {
        _Model.PropertyChanged += _Model_PropertyChanged;
      }
    }

    private void _Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      if(e.PropertyName == "HasErrors")
      {
        // Nothing here resets the colour, so the bar stays red afterwards.
        progressBar.Foreground = System.Windows.Media.Brushes.Red;
      }
    }

    void _ButtonClose_Click(object sender, RoutedEventArgs e)
    {
      this.DialogResult = true;
    }
  }
}
