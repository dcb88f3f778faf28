/*
 * Lets the user edit an ordered list of SolidColorBrush values held in an ObservableCollection
 * that serves as the window's DataContext. Setting ColorList copies the caller's brushes into that
 * collection. Add, edit, delete, reorder, copy and paste run through routed command bindings
 * registered in the constructor, and each change sets a flag. On OK, if the flag is set, ColorList
 * is replaced by a new list built from the collection. New and edited colors come from a nested
 * ColorSelectDialog via SelectBrush. Copy puts the selected brushes on the clipboard as XAML
 * inside a colorgroup element, and paste parses them back, accepting only plain SolidColorBrush
 * elements.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Daltemex.Common;
using Daltemex.BackboneShared.Resources;
using Daltemex.Moxie.ImageResources;
using System.Windows.Markup;
using System.Collections;
using System.Collections.ObjectModel;
using System.Xml.Linq;
using System.Xml;

namespace Daltemex.Controls.Dialogs
{
    /// <summary>
    /// Interaction logic for ColorCollectionSelectDialog.xaml
    /// </summary>
    public partial class ColorCollectionSelectDialog : Window
    {
        // data format for cut//paste colors within dialog
        private const string ColorCollectionPasteFormat = "Daltemex.Controls.ColorCollection";

        // xaml format for colors on clipboard
        private const string ColorGroupElementName = "<colorgroup>";
        /// <summary>
        /// The start and end tags wrap the XAML of every copied brush, so the clipboard text parses
        /// as a single XML element whose children are the brushes.
        /// </summary>
        private const string ColorGroupEndElementName = "</colorgroup>";


        /// <summary>
        /// The getter returns null if DataContext holds anything other than this collection type,
        /// which is why several handlers check ViewModel for null.
        /// </summary>
        internal ObservableCollection<SolidColorBrush> ViewModel
        {
            get { return this.DataContext as ObservableCollection<SolidColorBrush>; }
            set { this.DataContext = value; }
        }

        /// <summary>
        /// Set by every add, edit, delete, move and paste; OKPressed copies the view model back
        /// into ColorList only when this is true.
        /// </summary>
        private bool _ChangesMade = false;
        
        /// <summary>
        /// The list of colors; replaced by the edited list when OK is pressed after changes.
        /// </summary>
        private IList<SolidColorBrush> _ColorList = null;
        /// <summary>
        /// Assigning this before the dialog is shown fills the view model with the same brush
        /// objects (they are not cloned); assigning null leaves the view model empty.
        /// </summary>
        public IList<SolidColorBrush> ColorList
        {
            get { return _ColorList; }
            set
            {
                _ColorList = value;
                RefreshModel(_ColorList);
            }
        }

        /// <summary>
        /// The collection is assigned before InitializeComponent, so the bindings created from the
        /// XAML find it in place.
        /// </summary>
        public ColorCollectionSelectDialog()
        {
            ViewModel = new ObservableCollection<SolidColorBrush>();
            InitializeComponent();

            // Setup Command Bindings
            CommandBindings.Add(new CommandBinding(ColorCollectionCommands.AddAction, ExecuteAddAction, CanExecuteAddAction));
            // Delete, Copy and Paste reuse the built-in ApplicationCommands, so their standard
            // keyboard gestures reach these handlers.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, ExecuteRemoveAction, CanExecuteRemoveAction));
            CommandBindings.Add(new CommandBinding(ColorCollectionCommands.EditAction, ExecuteEditAction, CanExecuteEditAction));
            CommandBindings.Add(new CommandBinding(ColorCollectionCommands.MoveUp, ExecuteMoveActionUp, CanExecuteMoveActionUp));
            CommandBindings.Add(new CommandBinding(ColorCollectionCommands.MoveDown, ExecuteMoveActionDown, CanExecuteMoveActionDown));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Copy, ExecuteCopy, CanExecuteCopy));
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Paste, ExecutePaste, CanExecutePaste));
        }

        /// <summary>
        /// Using color select dialog, open it with the input current color.  If current brush is selected,
        /// user will have for options, either keep same, or pick new one (int newBrush).  If OK, function
        /// will return true.
        /// </summary>
        public bool SelectBrush(SolidColorBrush currentBrush, out SolidColorBrush newBrush)
        {
            // When currentBrush is null, the picker opens at its own default color; this is how
            // ExecuteAddAction obtains a new color.
            ColorSelectDialog ColorSelectDialog = new ColorSelectDialog();

            SolidColorBrush oldBrush = currentBrush as SolidColorBrush;
            if (oldBrush != null)
                ColorSelectDialog.Color = oldBrush.Color;
            ColorSelectDialog.Owner = this;
            ColorSelectDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;

            bool? dialogResult = ColorSelectDialog.ShowDialog();
            if (dialogResult.HasValue && dialogResult.Value)
            {
                //If OK, return true, otherwise false and null out newBrush
                if (oldBrush != null && ColorSelectDialog.Color == oldBrush.Color)
                {
                    // Accepting without changing the color hands back the very same brush object,
                    // so the list keeps its original instance.
                    newBrush = oldBrush;
                }
                else
                {
                    // A changed color, or a missing old brush, produces a new brush instead of
                    // changing the old one, which may also sit in the caller's list.
                    newBrush = new SolidColorBrush(ColorSelectDialog.Color);
                }
                return true;
            }
            // Cancel or close yields false with a null brush, and callers then leave the view
            // model untouched.
            newBrush = null;
            return false;
        }


        #region Action handlers
        private void CanExecuteAddAction(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void ExecuteAddAction(object sender, ExecutedRoutedEventArgs e)
        {
            SolidColorBrush newBrush;
            if (SelectBrush(null, out newBrush) && ViewModel != null)
            {
                ViewModel.Add(newBrush);
                _ChangesMade = true;
                // The list item container may not have been generated yet right after Add; in that
                // case ContainerFromItem gives null and scrolling is skipped.
                ListBoxItem listBoxItem = colorListBox.ItemContainerGenerator.ContainerFromItem(newBrush) as ListBoxItem;
                if (listBoxItem != null)
                    listBoxItem.BringIntoView();
            }
        }

        /// <summary>
        /// Delete is enabled only while at least one brush would remain. For example, with three
        /// colors and all three selected, 3 &gt; 3 fails, so the list can never be emptied through
        /// this command.
        /// </summary>
        private void CanExecuteRemoveAction(object sender, CanExecuteRoutedEventArgs e)
        {
            // there must be a selected item
            if (colorListBox.SelectedItems != null && colorListBox.SelectedItems.Count > 0
                && ViewModel != null && ViewModel.Count > colorListBox.SelectedItems.Count)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void ExecuteRemoveAction(object sender, ExecutedRoutedEventArgs e)
        {
            // people like to pick multiple items and remove them
            List<SolidColorBrush> selected = colorListBox.SelectedItems.OfType<SolidColorBrush>().ToList();
            // The selection is copied to a list first because removing a brush from the view model
            // also removes it from SelectedItems while the loop runs.
            foreach (SolidColorBrush color in selected)
            {
                ViewModel.Remove(color);
                _ChangesMade = true;
            }
        }
        
        private void CanExecuteEditAction(object sender, CanExecuteRoutedEventArgs e)
        {
            // there must be exactly one selected item
            if (colorListBox.SelectedItems != null && colorListBox.SelectedItems.Count == 1)
            {
                e.CanExecute = true;
            }
            else
            {
                e.CanExecute = false;
            }
        }


        private void ExecuteEditAction(object sender, ExecutedRoutedEventArgs e)
        {
            SolidColorBrush newBrush = null;
            SolidColorBrush oldBrush = colorListBox.SelectedItem as SolidColorBrush;
            // IndexOf finds the exact selected brush object, and the replacement goes into that
            // same slot, so the position in the list is preserved.
            if (SelectBrush(oldBrush, out newBrush) && ViewModel != null)
            {
                // find the old action and insert the new one into the same place
                int index = ViewModel.IndexOf(oldBrush);
                ViewModel[index] = newBrush;
                _ChangesMade = true;
            }
        }

        private void CanExecuteMoveActionUp(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (colorListBox.SelectedIndex > 0);
        }

        private void ExecuteMoveActionUp(object sender, ExecutedRoutedEventArgs e)
        {
            // people like to pick multiple items and move them together
            List<SolidColorBrush> selected = ViewModel.Where(c => colorListBox.SelectedItems.Contains(c)).ToList();
            // Selected brushes are taken in list order, top first, so each one moves above its
            // upper neighbour before the next is handled. For example, in a, b, c, d with c and d
            // selected, the list becomes a, c, b, d and then a, c, d, b.
            foreach (SolidColorBrush color in selected)
            {
                // The scan starts at 1, so a brush already at the top is never moved.
                // SolidColorBrush equality is by reference, so two brushes with the same color are
                // still told apart.
                for (int index = 1; index < ViewModel.Count; index++)
                {
                    SolidColorBrush temp = ViewModel[index];
                    if (temp.Equals(color))
                    {
                        ViewModel.Remove(temp);
                        ViewModel.Insert(index - 1, temp);
                        // Removing the brush from the collection drops it from the selection, so
                        // it is added back to keep the multi-selection for repeated moves.
                        colorListBox.SelectedItems.Add(temp);
                        _ChangesMade = true;
                        break;
                    }
                }
            }
        }

        private void CanExecuteMoveActionDown(object sender, CanExecuteRoutedEventArgs e)
        {
            if (colorListBox.SelectedIndex != -1)
            {
                // Move Down is enabled only if the lowest selected brush is above the last slot;
                // with 5 colors, the largest selected index must be at most 3.
                int maxIndex = colorListBox.SelectedItems.Cast<SolidColorBrush>().Max(a => ViewModel.IndexOf(a));
                e.CanExecute = (maxIndex < ViewModel.Count - 1);
            }
            else
            {
                e.CanExecute = false;
            }
        }

        private void ExecuteMoveActionDown(object sender, ExecutedRoutedEventArgs e)
        {
            // people like to pick multiple items and move them together
            List<SolidColorBrush> selected = ViewModel.Where(c => colorListBox.SelectedItems.Contains(c)).Reverse().ToList();
            foreach (SolidColorBrush color in selected)
            {
                for (int index = ViewModel.Count - 1; index >= 0; index--)
                {
                    SolidColorBrush temp = ViewModel[index];
                    if (temp.Equals(color))
                    {
                        ViewModel.Remove(temp);
                        // After Remove, index + 1 in the shortened list lands just below the item
                        // that used to follow; the CanExecute check keeps it within the list.
                        ViewModel.Insert(index + 1, temp);
                        colorListBox.SelectedItems.Add(temp);
                        _ChangesMade = true;
                        break;
                    }
                }
            }
        }

        private void CanExecuteCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = (colorListBox.SelectedItems.Count > 0);
        }

        private void ExecuteCopy(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The selection is gathered in list order rather than click order, so pasted
                // colors keep their on-screen sequence.
                List<SolidColorBrush> selected = ViewModel.Where(c => colorListBox.SelectedItems.Contains(c)).ToList();
                CopyToClipboard(selected);
            }
            catch (Exception)
            {
                // clipboard operations are prone to unusual exceptions so exclude them from normal operations
            }
        }

        private void CanExecutePaste(object sender, CanExecuteRoutedEventArgs e)
        {
            IDataObject dataObject = null;
            try
            {
                dataObject = Clipboard.GetDataObject();
            }
            catch (Exception)
            {
                // clipboard operations are prone to unusual exceptions so exclude them from normal operations
            }
            // Paste is offered only when this dialog's own format is on the clipboard; plain text
            // alone does not enable it, even though CopyToClipboard also writes text.
            e.CanExecute = (dataObject != null && dataObject.GetFormats().Contains(ColorCollectionPasteFormat));
        }
        private void ExecutePaste(object sender, ExecutedRoutedEventArgs e)
        {
            // Pasted brushes are new objects appended at the end and added to the current
            // selection; a null result adds nothing.
            IList<SolidColorBrush> colorList = PasteFromClipboard();
            if (colorList != null)
            {
                foreach (SolidColorBrush color in colorList)
                {
                    ViewModel.Add(color);
                    colorListBox.SelectedItems.Add(color);
                    _ChangesMade = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Catch double-click events and use them to edit an existing action
        /// </summary>
        private void ListBoxItem_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A ClickCount above 1 (a double click) raises the Edit command on this window, which
            // reaches ExecuteEditAction through its command binding.
            if (e.ClickCount > 1)
                ColorCollectionCommands.EditAction.Execute(null, this);
        }
        /// <summary>
        /// Copy specified items to the clipboard
        /// </summary>
        private void CopyToClipboard(IList<SolidColorBrush> colorList )
        {
            if (colorList == null)
                return;

            StringBuilder result = new StringBuilder();
            // The StringWriter writes into the same StringBuilder, so the start tag, the XAML of
            // each brush and the end tag form one string in that order.
            StringWriter stringWriter = new StringWriter(result);
            try
            {
                result.Append(ColorGroupElementName);
                foreach (SolidColorBrush color in colorList)
                {
                    XamlWriter.Save(color, stringWriter);
                }
                result.Append(ColorGroupEndElementName);
                stringWriter.Flush();
                string clipText = result.ToString();
                IDataObject dataObject = new DataObject();
                // The same text is stored both as Unicode text for other applications and under
                // the private format that CanExecutePaste looks for.
                dataObject.SetData(DataFormats.UnicodeText, clipText);
                dataObject.SetData(ColorCollectionPasteFormat, clipText);
                // Passing true keeps the data on the clipboard after the application exits.
                Clipboard.SetDataObject(dataObject, true);
            }
            catch (Exception)
            {
                // clipboard operations are prone to unusual exceptions so exclude them from normal operations
            }
            if (stringWriter != null)
                stringWriter.Close();
        }
        /// <summary>
        /// Paste specified items from the clipboard
        /// </summary>
        private IList<SolidColorBrush> PasteFromClipboard()
        {
            IDataObject dataObject = null;
            string colorListXml = null;
            XmlReader reader = null;
            try
            {
                dataObject = Clipboard.GetDataObject();
                // Only the private format is read; if it is absent, the value is null and the
                // method returns null.
                colorListXml = dataObject.GetData(ColorCollectionPasteFormat) as string;
            }
            catch (Exception)
            {
                // clipboard operations are prone to unusual exceptions so exclude them from normal operations
                return null;
            }
            if (colorListXml != null)
            {
                IList<SolidColorBrush> colorList = null;
                StringReader stringReader = new StringReader(colorListXml);
                try
                {
                    reader = XmlReader.Create(stringReader);
                    // Loading the whole text as one element relies on the colorgroup wrapper
                    // written by CopyToClipboard; each child element then stands for one brush.
                    XElement testXml = XElement.Load(reader);
                    colorList = new List<SolidColorBrush>();
                    foreach (var node in testXml.Nodes())
                    {
                        XElement element = node as XElement;
                        // Text nodes, other non-element nodes and elements that BrushFromXaml
                        // rejects are skipped rather than failing the paste.
                        SolidColorBrush brush = element != null ? BrushFromXaml(element) : null;
                        if (brush != null)
                        {
                            colorList.Add(brush);
                        }
                    }
                }
                catch (Exception)
                {
                    // clipboard operations are prone to unusual exceptions so exclude them from normal operations
                }
                if (stringReader != null)
                    stringReader.Close();
                if (reader != null)
                    reader.Close();
                // If parsing throws partway through, colorList holds the brushes read so far, or
                // stays null if the XML itself could not be loaded.
                return colorList;
            }
            return null;
        }

        /// <summary>
        /// Build a brush from a SolidColorBrush element as written by XamlWriter
        /// </summary>
        private static SolidColorBrush BrushFromXaml(XElement element)
        {
            XNamespace presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
            // Only an element named SolidColorBrush in the WPF XAML presentation namespace, with
            // no child elements, is accepted; this matches the attribute-only form of a plain
            // brush.
            if (element.Name != presentation + "SolidColorBrush" || element.HasElements)
                return null;

            SolidColorBrush brush = new SolidColorBrush();
            foreach (XAttribute attribute in element.Attributes())
            {
                // The xmlns declaration that XamlWriter puts on each brush element shows up as an
                // attribute and is skipped here.
                if (attribute.IsNamespaceDeclaration)
                    continue;
                // Color and Opacity are the only attributes understood, and any other attribute
                // rejects the whole element. A value that cannot be parsed throws, and
                // PasteFromClipboard catches it.
                if (attribute.Name == "Color")
                    brush.Color = (Color)System.Windows.Media.ColorConverter.ConvertFromString(attribute.Value);
                else if (attribute.Name == "Opacity")
                    brush.Opacity = double.Parse(attribute.Value, CultureInfo.InvariantCulture);
                else
                    return null;
            }
            return brush;
        }

        /// <summary>
        /// Accept button pressed.
        /// </summary>
        private void OKPressed(object sender, EventArgs e)
        {
            // Without changes, ColorList still returns the same list instance that was assigned to
            // it.
            if (_ChangesMade)
                _ColorList = ViewModel.ToList();

            // Setting DialogResult closes the window and makes ShowDialog return true.
            DialogResult = true;
        }
        /// <summary>
        /// Cancel button pressed.
        /// </summary>
        private void CancelPressed(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        /// <summary>
        /// Refresh the View Model with the associated color strip collection
        /// </summary>
        /// <param name="colorList">The source color strip collection</param>
        private void RefreshModel(IList<System.Windows.Media.SolidColorBrush> colorList)
        {
            // Clearing first means that assigning ColorList again replaces the view model's
            // contents instead of appending to them.
            ViewModel.Clear();
            if (colorList != null)
            {
                foreach (var d in colorList)
                {
                    ViewModel.Add(d);
                }                
            }
        }

        /// <summary>
        /// Set window with no icon and restrict close using 'x' correct behaviour plus 
        /// Any children/modeless windows would be closed on main window close
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelper.SetModalDialogWithNoIconSyle(this);
        }
    }
}
