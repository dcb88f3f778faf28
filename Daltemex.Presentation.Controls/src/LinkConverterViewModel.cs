/*
 * A view model that lets a user pick a new external file for an ExternalFileConverter through a
 * dialog. The caller passes in a list that this class fills: the starting converter is added to
 * it, and after a successful rebind the list is cleared and holds only the new converter. The
 * BindToConverter command reaches ExecuteBindToConverter only once the bindings from
 * GetCommandBindings are attached to a UI element, and Dialogs must be set before that command
 * runs. A property setter raises PropertyChanged only when its value actually changes, and a
 * finished rebind raises Completed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Daltemex.Presentation.Controls.Properties;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Data.Converters;

namespace Daltemex.Presentation.Controls
{
    public class LinkConverterViewModel : ILinkConverterViewModel, INotifyPropertyChanged
    {
        #region Events

        public event EventHandler<CanContinueEventArgs> Completed;

        #endregion

        #region Private Members

        private bool _enableLinkedDataConverterSelection = true;
        /// <summary>
        /// The caller owns this list; this class adds to it and clears it but never swaps the
        /// reference, so the caller sees every change.
        /// </summary>
        private IList<IValueConverter> _StorageForUpdatedConverters;
        private ExternalFileConverter _SelectedConverter;
        /// <summary>
        /// The default Visibility value is Visible, which matches the initial true of the enable
        /// flag until the setter first changes it.
        /// </summary>
        private Visibility _visibilityLinkedDataConverterSelection;

        #endregion

        #region Constructor

        public LinkConverterViewModel(ExternalFileConverter converter, IList<IValueConverter> storageForUpdatedConverters)
        {
            if (converter == null)
            {
                throw new ArgumentNullException("converter");
            }
            if (storageForUpdatedConverters == null)
            {
                throw new ArgumentNullException("storageForUpdatedConverters");
            }
            _StorageForUpdatedConverters = storageForUpdatedConverters;
            // Assigning through the property raises PropertyChanged, which no one can have
            // subscribed to yet during construction.
            SelectedConverter = converter;
            // Entries already in the list are kept here; only a successful rebind clears it. If
            // the dialog is cancelled, the list still holds this original converter.
            _StorageForUpdatedConverters.Add(SelectedConverter);
        }

        #endregion

        #region Public Members

        public ExternalFileConverter SelectedConverter
        {
            get
            {
                return _SelectedConverter;
            }
            set
            {
                if (_SelectedConverter != value)
                {
                    _SelectedConverter = value;
                    OnPropertyChanged("SelectedConverter");
                }
            }
        }

        public bool EnableLinkedDataConverterSelection
        {
            get
            {
                return _enableLinkedDataConverterSelection;
            }
            set
            {
                if (_enableLinkedDataConverterSelection != value)
                {
                    _enableLinkedDataConverterSelection = value;
                    OnPropertyChanged("EnableLinkedDataConverterSelection");
                    // Keeps the visibility property in step with the flag; Hidden rather than
                    // Collapsed keeps the control's layout space reserved.
                    if (_enableLinkedDataConverterSelection)
                    {
                        VisibilityLinkedDataConverterSelection = Visibility.Visible;
                    }
                    else
                    {
                        VisibilityLinkedDataConverterSelection = Visibility.Hidden;
                    }
                }

            }
        }

        public Visibility VisibilityLinkedDataConverterSelection
        {
            get
            {
                return _visibilityLinkedDataConverterSelection;
            }
            set
            {
                if (_visibilityLinkedDataConverterSelection != value)
                {
                    _visibilityLinkedDataConverterSelection = value;
                    OnPropertyChanged("VisibilityLinkedDataConverterSelection");
                }
            }
        }

        /// <summary>
        /// Must be assigned before BindToConverter executes, because ExecuteBindToConverter calls
        /// it directly.
        /// </summary>
        public IDialogManager Dialogs { get; set; }

        /// <summary>
        /// Builds a fresh array with one binding on each call, wiring the command to the handler
        /// below.
        /// </summary>
        public CommandBinding[] GetCommandBindings()
        {
            CommandBinding[] bindings = 
                {
                   new CommandBinding(ConverterCommands.BindToConverter,
                                      new ExecutedRoutedEventHandler(ExecuteBindToConverter)),
               };
            return bindings;
        }

        void ExecuteBindToConverter(object sender, ExecutedRoutedEventArgs e)
        {
            ExternalFileConverter fileConverter = SelectedConverter;
            IDataReference selected;

            // The current converter's file is passed to the dialog. A false result leaves the
            // list, the selection and Completed untouched.
            bool success = Dialogs.SelectConverter(fileConverter.ExternalFile, out selected, false);
            if (success)
            {
                // Only a ValueReference result is acted on; any other IDataReference is ignored
                // without a message.
                ValueReference newFile = selected as ValueReference;
                if (newFile != null)
                {
                    ExternalFileConverter newConverter = new ExternalFileConverter() { ExternalFile = newFile };
                    // A null LoadedConverter means the chosen file could not be read; the user is
                    // warned and the earlier converter stays in place.
                    if (newConverter.LoadedConverter == null)
                    {
                        Dialogs.ShowMessageBox(Daltemex.Presentation.Controls.Properties.Resources.UnableToReadConverterFile,
                                               Daltemex.Presentation.Controls.Properties.Resources.InvalidConverter,
                                               MessageBoxButton.OK,
                                               MessageBoxImage.Exclamation,
                                               MessageBoxResult.OK);
                        return;
                    }
                    // Clearing first means the list ends with exactly one entry, the new
                    // converter, whatever it held before.
                    _StorageForUpdatedConverters.Clear();
                    _StorageForUpdatedConverters.Add(newConverter);
                    SelectedConverter = newConverter;

                    // Raised only after the list and SelectedConverter are updated, so handlers
                    // already see the new state.
                    if (Completed != null)
                    {
                        Completed(this, new CanContinueEventArgs(true));
                    }
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;

        void OnPropertyChanged(string property)
        {
            // Copying to a local keeps a handler that unsubscribes between the check and the call
            // from causing a null invocation.
            var handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(property));
        }

        #endregion
    }

    /// <summary>
    /// Event data for Completed; CanContinue is fixed at construction and read-only afterwards.
    /// </summary>
    public class CanContinueEventArgs : EventArgs
    {
        public bool CanContinue
        {
            get;
            private set;
        }

        public CanContinueEventArgs(bool _CanContinue)
        {
            CanContinue = _CanContinue;
        }
    }
}
