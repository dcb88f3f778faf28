/*
 * A window that shows a converter read-only inside a StaticConverterPage and reports which save
 * action the user chose. Assigning Converter builds a StaticConverterViewModel from the converter,
 * binds it to a new page and adds the page to _ContentPanel. Reading Converter returns the view
 * model's WorkingConverter, so a converter must be assigned first. ConverterDialogModalResult
 * starts as Cancel and becomes Save or SaveAs only through the two buttons, which also set
 * DialogResult and close the window.
 */
namespace Daltemex.Presentation.Controls
{
  using System.Collections.Generic;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;

  using Daltemex.Common;
  using Daltemex.Presentation.Data.Converters;

  using DataConverterResources = Daltemex.Presentation.Controls.Dialogs.DataConverter.Resources;

  /// <summary>
  /// Interaction logic for ConverterEditorDialog.xaml
  /// </summary>
  public partial class ConverterEditorDialog : Window
  {
    #region Private fields
    private DialogManager _DialogManager = null;
    private StaticConverterViewModel _ViewModel = null;
    /// <summary>
    /// Holds the last assigned converter, used only to skip a rebuild when the same instance is
    /// assigned again.
    /// </summary>
    private IValueConverter _Converter = null;

    private string _Filename = string.Empty;
    #endregion

    #region Constructor
    //-------------------------------------------------------
    public ConverterEditorDialog(DialogManager manager)
      : base()
    {
      // Required to initialize variables
      InitializeComponent();

      _DialogManager = manager;
      ConverterDialogModalResult = DialogModalResult.Cancel;
    }
    #endregion

    #region Public properties
    //-------------------------------------------------------
    public DialogModalResult ConverterDialogModalResult { get; private set; }

    //-------------------------------------------------------
    public string Filename
    {
      get
      {
        return _Filename;
      }
      set
      {
        _Filename = value;

        if (string.IsNullOrEmpty(value))
        {
          Title = DataConverterResources.DataConverterTitle;
        }
        else
        {
          // For a resource title T and file f.xml, this gives "T - f.xml".
          Title = string.Format("{0} - {1}", DataConverterResources.DataConverterTitle, _Filename);
        }
      }
    }

    //-------------------------------------------------------
    public IValueConverter Converter
    {
      set
      {
        // Reference comparison: assigning the same instance again keeps the current page. Each
        // different value adds another page to _ContentPanel, and earlier pages stay in place.
        if (_Converter != value)
        {
          _Converter = value;

          var view = new StaticConverterPage();

          // clausesSource stays empty; only converterSource can receive a converter.
          var clausesSource = new List<IValueConverter>();
          var converterSource = new List<IValueConverter>();

          if (value is LookUpConverter)
          {
            var lookUpConverter = value as LookUpConverter;

            // A lookup converter with no clauses leaves converterSource empty, as does any
            // converter of another type. The view model then gets an empty list.
            if (lookUpConverter.Clauses.Count > 0)
            {
              converterSource.Add(value);
            }
          }
          else if (value is ExternalFileConverter)
          {
            var externalFileConverter = value as ExternalFileConverter;
            // The loaded inner converter is shown, not the wrapper. The title gains the file name
            // through the Filename setter.
            converterSource.Add(externalFileConverter.LoadedConverter);
            this.Filename = externalFileConverter.ExternalFile.ToString();
          }

          _ViewModel = new StaticConverterViewModel(
                              typeof(string),
                              converterSource,
                              clausesSource,
                              _DialogManager,
                              isReadOnly: true);
          _ViewModel.View = view;
          view.DataContext = _ViewModel;

          this._ContentPanel.Children.Add(view);
        }
      }

      get
      {
        // _ViewModel stays null until a converter is assigned, so Converter must be set before it
        // is read.
        return _ViewModel.WorkingConverter;
      }
    }
    #endregion

    //------------------------------------------------------------
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
      WindowHelper.RemoveMinMax(this);
    }

    private void SaveAsButton_Click(object sender, RoutedEventArgs e)
    {
      // Setting DialogResult is only valid when the window was opened with ShowDialog.
      // DialogResult is true for both saves, so ConverterDialogModalResult is what tells the
      // caller which one was chosen.
      DialogResult = true;
      ConverterDialogModalResult = DialogModalResult.SaveAs;
      Close();
    }

    private void SaveButton_Click(object sender, RoutedEventArgs e)
    {
      DialogResult = true;
      ConverterDialogModalResult = DialogModalResult.Save;
      Close();
    }
  }
}
