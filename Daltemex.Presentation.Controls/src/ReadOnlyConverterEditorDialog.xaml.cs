/*
 * Hosts a converter editor inside a dialog. Assigning Converter picks a page by converter type: a
 * static page with its own view model for a LookUpConverter, or a link page for an
 * ExternalFileConverter. That page is then added to the content panel. The edited converter is
 * written back into the Converter field when the link view model raises Completed or, for the
 * static page, when Done is pressed. The constructor's manager and read-only flag must be in place
 * before Converter is set, because the setter reads both when it builds the view models.
 * ConverterDialogModalResult stays Cancel unless Done is clicked.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Daltemex.Common;
using Daltemex.Data;
using Daltemex.Presentation.Data.Converters;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Controls.Dialogs.DataConverter;
namespace Daltemex.Presentation.Controls
{
    /// <summary>
    /// This static converter edit dialog ensures that the readling only exists.
    /// </summary>
    public partial class ReadOnlyConverterEditorDialog
    {
        private readonly DialogManager _DialogManager;
        private readonly bool _strictReadOnly;
        public ReadOnlyConverterEditorDialog(DialogManager manager, bool strictReadOnly)
        {
            InitializeComponent();
            _DialogManager = manager;
            // Starts as Cancel so that a window closed any way other than the Done button reports
            // Cancel.
            ConverterDialogModalResult = DialogModalResult.Cancel;
            _strictReadOnly = strictReadOnly;
        }

        public DialogModalResult ConverterDialogModalResult { get; private set; }


        private IValueConverter _Converter;

        private LinkConverterViewModel _ViewModel;

        private StaticConverterViewModel _staticViewModel;

        private string _Filename;

        public string Filename
        {
            get
            {
                return _Filename;
            }
            set
            {
                _Filename = value;
                // A null or empty name shows the bare title; otherwise the name is appended, so
                // "report.xml" gives the title followed by " - report.xml".
                if (string.IsNullOrEmpty(value))
                    Title = Daltemex.Presentation.Controls.Dialogs.DataConverter.Resources.DataConverterTitle;
                else
                {
                    Title = $"{Daltemex.Presentation.Controls.Dialogs.DataConverter.Resources.DataConverterTitle} - {_Filename}";
                    
                }

            }
        }

        public IValueConverter Converter
        {
            get
            {
                return _Converter;
            }
            set
            {

                // Assigning the same converter again does nothing, so no second page is added for
                // it.
                if (_Converter != value)
                {
                    _Converter = value;
                    List<IValueConverter> NonCompulsaryList = new List<IValueConverter>();

                    List<IValueConverter> CompulsaryList = new List<IValueConverter>();
                    if (value is LookUpConverter)
                    {

                        var lookup = value as LookUpConverter;
                        // A lookup with no clauses is left out of the list handed to the static
                        // view model.
                        if (lookup.Clauses.Count > 0)
                        {
                            CompulsaryList.Add(lookup);
                        }

                        var page = new StaticConverterPage();
                        // The last two flags are opposites: strict read-only is passed as is, and
                        // its negation is passed as the second flag.
                        _staticViewModel = new StaticConverterViewModel(typeof(string), CompulsaryList, NonCompulsaryList,
                            _DialogManager,_strictReadOnly,!_strictReadOnly);

                        _staticViewModel.View = page;
                        _Converter = lookup;

                        page.DataContext = _staticViewModel;
                        _ContentPanel.Children.Add(page);
                    }
                    else if (value is ExternalFileConverter)
                    {
                        CompulsaryList.Add((value as ExternalFileConverter).LoadedConverter);
                        // Setting Filename here also updates the window title with the external
                        // file.
                        Filename = (value as ExternalFileConverter).ExternalFile.ToString();
                        ExternalFileConverter accessVariableConverter = (_Converter as ExternalFileConverter);

                        _ViewModel = new LinkConverterViewModel(accessVariableConverter, NonCompulsaryList);
                        _ViewModel.EnableLinkedDataConverterSelection = false;
                        _ViewModel.Dialogs = _DialogManager;
                        // Completed copies the view model's selected converter back into the
                        // Converter field.
                        _ViewModel.Completed += ViewModelOnCompleted;
                        var page = new LinkConverterPage(_ViewModel);
                        page.DataContext = _ViewModel;


                        _ContentPanel.Children.Add(page);

  
                    }
                    // In strict read-only mode the Done button also answers Escape and the Cancel
                    // button is hidden, which leaves Done as the only button out.
                    if (_strictReadOnly)
                    {
                        _doneButton.IsCancel = true;
                        ChangeCancelButtonVisibility(false);
                    }

                }
            }


        }


        private void ViewModelOnCompleted(object sender, CanContinueEventArgs canContinueEventArgs)
        {
            if (_ViewModel != null)
            {
                _Converter = _ViewModel.SelectedConverter;
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.RemoveMinMax(this);

        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;

            // Only the static page path copies its working converter here; the link path has
            // already updated the field through Completed.
            if (_staticViewModel != null)
            {
                _Converter = _staticViewModel.WorkingConverter;
            }

            ConverterDialogModalResult = DialogModalResult.Done;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            ConverterDialogModalResult = DialogModalResult.Cancel;
            Close();
        }

        private void ChangeCancelButtonVisibility(bool show)
        {
            if (show)
            {
                _cancelButton.Visibility = Visibility.Visible;
            }
            else
            {
                _cancelButton.Visibility = Visibility.Collapsed;
            }
        }
    }
}
