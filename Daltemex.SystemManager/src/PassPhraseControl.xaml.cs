/*
 * A user control that lists pass phrases in a grid and copies the selected ones to the clipboard.
 * Its view model comes from DataContext. A data-context change rebinds the grid to the model's
 * PassPhrases. Grid selection changes are pushed into the model's SelectedItem and SelectedItems,
 * and the model's SelectedIndexChanged event moves the grid selection back. Copy, whether from the
 * keyboard or the context menu, reads the model's SelectedItems and writes one phrase per line.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Daltemex.Controls.StandardGrid;

namespace Daltemex.SystemManager
{
    /// <summary>
    ///     Interaction logic for PassPhraseControl.xaml
    /// </summary>
    public partial class PassPhraseControl : UserControl
    {
        #region Members
        private PassPhraseViewModel _Model;
        #endregion Members
        #region Constructors

        public PassPhraseControl()
        {
            InitializeComponent();

            // Binding the standard Copy command on the control lets both Ctrl+C and the
            // context-menu item, which uses the same command, reach ExecuteCopy.
            CommandBindings.Add(new CommandBinding(
                ApplicationCommands.Copy,
                ExecuteCopy,
                CanExecuteCopy
                ));

            Loaded += PassPhraseControl_Loaded;
            _PassPhrasesGrid.GridSelectionChanged += (_PassPhrasesGrid_GridSelectionChanged);
        }
        #endregion Constructors

        #region Event Handlers

        private void CanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            // Copy is offered only while at least one grid row is selected.
            e.CanExecute = _PassPhrasesGrid.SelectedItems.Count > 0;
        }

        private void CopyToClipboard(IList<string> passPhrasesList)
        {
            if (passPhrasesList == null)
            {
                return;
            }

            var sb = new StringBuilder();
            var writer = new StringWriter(sb);

            // Any clipboard failure, such as another process holding the clipboard open, is
            // ignored, and nothing is copied or reported.
            try
            {
                foreach (var passPhraseEntry in passPhrasesList)
                {
                    // Each phrase is followed by a newline, so ["a", "b"] becomes "a", newline,
                    // "b", newline.
                    sb.Append(passPhraseEntry).Append(Environment.NewLine);
                }

                var passPhrasesString = sb.ToString();
                var data = new DataObject();
                data.SetData(passPhrasesString);
                Clipboard.Clear();
                // Passing true keeps the text on the clipboard after the application exits.
                Clipboard.SetDataObject(data, true);
            }
            catch (Exception)
            {
            }

            writer?.Close();
        }

        private ContextMenu CreateContentMenu()
        {
            var contextMenu = new ContextMenu();

            var copyMenuItem = new MenuItem { Header = Properties.Resources.Copy, Command = ApplicationCommands.Copy };
            var copyImage = new Image { Height = 16, Source = SystemManagerCommon.GetImageFromLocalResource("images/Copy16.png") };
            copyMenuItem.Icon = copyImage;

            contextMenu.Items.Add(copyMenuItem);

            return contextMenu;
        }

        private void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
        {
            // Reads the model's SelectedItems, which the grid selection handler keeps in step with
            // the grid.
            var selectedPassPhrases = _Model.SelectedItems.Select(item => item.PassPhrase).ToList();
            CopyToClipboard(selectedPassPhrases);
        }

        private void PassPhraseControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (DataContext != null)
            {
                _Model = DataContext as PassPhraseViewModel;
                _PassPhrasesGrid.Focus();
                _PassPhrasesGrid.AddContextMenu(CreateContentMenu());
                _Model.Provider.ResolvePassPhrase();
                // Lets the model move the grid selection through _Model_SelectedIndexChanged.
                _Model.SelectedIndexChanged += _Model_SelectedIndexChanged;
            }
        }

        void _Model_SelectedIndexChanged(object sender, SelectedIndexEventArgs e)
        {
            _PassPhrasesGrid.SelectedIndex = e.SelectedIndex;
        }

        private void _PassPhrasesGrid_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            _Model = DataContext as PassPhraseViewModel;

            if (_Model != null)
            {
                // The grid shows the model's PassPhrases; when there is no model, the grid is
                // unbound.
                _PassPhrasesGrid.Binding = _Model.PassPhrases;
            }
            else
            {
                _PassPhrasesGrid.Binding = null;
            }
        }

        void _PassPhrasesGrid_GridSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_Model != null)
            {
                // A selected row that is not a PassPhraseData sets SelectedItem to null.
                // SelectedItems uses Cast, so every selected row must be a PassPhraseData.
                _Model.SelectedItem = _PassPhrasesGrid.SelectedItem as PassPhraseData;
                _Model.SelectedItems = _PassPhrasesGrid.SelectedItems.Cast<PassPhraseData>().ToList();
                // Focus returns to the grid after each selection change.
                _PassPhrasesGrid.Focus();
            }
        }
        #endregion Event Handlers
    }
}
