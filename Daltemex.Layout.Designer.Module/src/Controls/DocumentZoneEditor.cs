/*
 * Hosts a borderless, transparent RichTextBox that edits a text zone's flow content in place.
 * BeginEditCore loads the zone's blocks and alignment into the box and selects everything.
 * EndEditCore, when keeping the edit, stores a cloned document as the zone's Source, copies
 * alignment and font size back, and raises EditCommitted with old and new values. In between, a
 * paste sets a flag that the next SelectionChanged uses to strip embedded UI elements and emptied
 * paragraphs and spans before TextSelectionChanged is raised.
 */
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using Table = System.Windows.Documents.Table;
using TableCell = System.Windows.Documents.TableCell;

namespace Daltemex.Presentation.Design.Controls
{
    /// <summary>
    /// TextZone Designer for *editing* RichTextBox values (as opposed to rendering other values).
    /// </summary>
    public class DocumentZoneEditor : ZoneEditor<TextZone>
    {
        /// <summary>
        /// The editing surface and the editor's only child; it is hidden, not removed, when an edit
        /// ends.
        /// </summary>
        RichTextBox _RichTextBox;
        /// <summary>
        /// Set by the pasting handler and cleared by the next SelectionChanged. WPF raises the
        /// pasting event before the content is inserted, so cleanup waits until the selection moves
        /// after insertion.
        /// </summary>
        bool _ContentPasted;

        double _LineSpacing = 50.0;
        public double LineSpacing => _LineSpacing;

        /// <summary>
        /// Backing delegate for TextSelectionChanged, raised at the end of each SelectionChanged of
        /// the box, after any paste cleanup and background update.
        /// </summary>
        event EventHandler _TextSelectionChanged;
        public event EventHandler TextSelectionChanged
        {
            add
            {
                _TextSelectionChanged += value;
            }
            remove
            {
                _TextSelectionChanged -= value;
            }
        }

        event EventHandler<TextZoneEditCommittedEventArgs> _EditCommitted;
        public event EventHandler<TextZoneEditCommittedEventArgs> EditCommitted
        {
            add
            {
                _EditCommitted += value;
            }
            remove
            {
                _EditCommitted -= value;
            }
        }
        protected void OnEditCommitted(TextZone zone, object oldValue, object newValue, VerticalAlignment oldVerticalAlignment, VerticalAlignment newVerticalAlignment)
        {
            if(_EditCommitted != null)
            {
                _EditCommitted(this, new TextZoneEditCommittedEventArgs(zone, oldValue, newValue, oldVerticalAlignment, newVerticalAlignment));
            }
        }

        /// <summary>
        /// Live selection of the box; EndEditCore reads the font size from it, so its extent at
        /// commit time decides which size is stored.
        /// </summary>
        public TextSelection TextSelection { get { return _RichTextBox.Selection; } }

        /// <summary>
        /// EndEditCore copies this alignment to the zone, so setting it during an edit changes what
        /// is committed.
        /// </summary>
        public VerticalAlignment TextVerticalAlignment
        {
            get { return _RichTextBox.VerticalAlignment; }
            set { _RichTextBox.VerticalAlignment = value; }
        }

        public DocumentZoneEditor(Canvas designLayer) : base(designLayer)
        {
            this.Focusable = true;
            _RichTextBox = new RichTextBox();
            _RichTextBox.VerticalAlignment = VerticalAlignment.Stretch;
            _RichTextBox.HorizontalAlignment = HorizontalAlignment.Stretch;
            Padding = Margin = _RichTextBox.Padding = _RichTextBox.Margin = new Thickness(0.0);
            _RichTextBox.BorderThickness = new Thickness(0.0);
            _RichTextBox.Background = Brushes.Transparent;
            _RichTextBox.Loaded += RichTextBox_Loaded;
            _RichTextBox.SelectionChanged += _RichTextBox_SelectionChanged;
            _RichTextBox.AcceptsTab = true;
            _RichTextBox.PreviewTextInput += _RichTextBox_PreviewTextInput;
            _RichTextBox.GotFocus += _RichTextBox_GotFocus;
            _RichTextBox.IsUndoEnabled = false;
            DataObject.AddPastingHandler(_RichTextBox, new DataObjectPastingEventHandler(TextBoxPaste));
            // An implicit Paragraph style in the box's resources removes the default paragraph
            // margin from paragraphs that have no style of their own.
            Style paragraphStyle = new Style(typeof(Paragraph));
            paragraphStyle.Setters.Add(new Setter(Block.MarginProperty, new Thickness(0.0)));
            _RichTextBox.Resources.Add(typeof(Paragraph), paragraphStyle);
            Child = _RichTextBox;

            // Making the editor a focus scope with the box as its focused element gives the box
            // logical focus inside the editor.
            FocusManager.SetIsFocusScope(this, true);
            FocusManager.SetFocusedElement(this, _RichTextBox);
        }

        private void _RichTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Sets FontSize on the whole box, not just the selection, before toggling bullets, so
        /// elements in the box that inherit their size pick up the new value.
        /// </summary>
        public void ToggleBullet(double fontSize)
        {
            _RichTextBox.FontSize = fontSize;
            EditingCommands.ToggleBullets.Execute(null, _RichTextBox);
        }

        public void ToggleNumbering()
        {
            EditingCommands.ToggleNumbering.Execute(null, _RichTextBox);
        }

        public void SetLineSpacing(double value)
        {
        }

        public void ApplyUnderlineTextDecoration()
        {
            EditingCommands.ToggleUnderline.Execute(null, _RichTextBox);
        }

        private void TextBoxPaste(object sender, DataObjectPastingEventArgs e)
        {
            _ContentPasted = true;
        }

        /// <summary>
        /// Derives a brush from the foreground at the caret and assigns it to the box background:
        /// each RGB channel is inverted and alpha is set to 0. A red foreground (255,0,0) gives
        /// (0,255,255) with alpha 0. Nothing changes if the caret's parent is not a TextElement or
        /// its foreground is not a SolidColorBrush.
        /// </summary>
        private void UpdateCaretColor()
        {
            if (_RichTextBox.CaretPosition == null)
            {
                return;
            }
            TextElement parentElement = _RichTextBox.CaretPosition.Parent as TextElement;
            if (parentElement != null)
            {
                SolidColorBrush fore = parentElement.Foreground as SolidColorBrush;
                if(fore != null)
                {
                    Color color = fore.Color;
                    color.A = 0;
                    color.R = (byte)(255 - color.R);
                    color.G = (byte)(255 - color.G);
                    color.B = (byte)(255 - color.B);
                    _RichTextBox.Background = new SolidColorBrush(color);
                }
            }
        }

        /// <summary>
        /// Refreshes the background from the formatting at the caret before typed text is inserted.
        /// </summary>
        private void _RichTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            UpdateCaretColor();
        }

        private void _RichTextBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (_ContentPasted)
            {
                CleanBlocks(_RichTextBox.Document.Blocks);
                // We really only want this to trigger right after a paste ocurred, so let's reset it here
                _ContentPasted = false;
            }

            UpdateCaretColor();

            if (_TextSelectionChanged != null)
            {
                _TextSelectionChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Blocks queued for this collection are removed last, after child collections have been
        /// walked and drained.
        /// </summary>
        private void CleanBlocks(BlockCollection collection)
        {
            // Shared removal list passed down the recursion; each RemoveAnyBadBlocks call drains
            // whatever it holds at that moment against the collection it is given. The cap of 8
            // only sizes the initial buffer.
            List<Block> itemsToRemove = new List<Block>(Math.Min(collection.Count, 8));

            ProcessBlocks(collection, itemsToRemove);

            RemoveAnyBadBlocks(collection, itemsToRemove);
        }

        /// <summary>
        /// Walks a snapshot so removals made during the walk do not disturb enumeration. Paragraphs
        /// are cleaned and queued when left empty; Sections, table cells and list items are
        /// recursed and drained; BlockUIContainers are queued; other block types are left as they
        /// are.
        /// </summary>
        private void ProcessBlocks(BlockCollection collection, List<Block> itemsToRemove)
        {
            foreach (Block item in ToArray(collection))
            {
                Paragraph paragraph = item as Paragraph;
                if (paragraph != null)
                {
                    CleanInlines(paragraph.Inlines);
                    // Example: a paragraph holding only an image container loses it in
                    // CleanInlines, reaches zero inlines and is queued.
                    if (paragraph.Inlines.Count == 0)
                    {
                        itemsToRemove.Add(paragraph);
                    }
                    continue;
                }

                Section section = item as Section;
                if (section != null)
                {
                    ProcessBlocks(section.Blocks, itemsToRemove);
                    RemoveAnyBadBlocks(section.Blocks, itemsToRemove);
                    continue;
                }

                Table table = item as Table;
                if (table != null)
                {

                    foreach (TableRowGroup rowGroup in table.RowGroups)
                    {
                        foreach (TableRow row in rowGroup.Rows)
                        {
                            foreach (TableCell cell in row.Cells)
                            {
                                ProcessBlocks(cell.Blocks, itemsToRemove);
                                RemoveAnyBadBlocks(cell.Blocks, itemsToRemove);
                            }
                        }
                    }

                    continue;
                }

                List list = item as List;
                if (list != null)
                {
                    try
                    {
                        foreach (ListItem li in list.ListItems)
                        {
                            ProcessBlocks(li.Blocks, itemsToRemove);
                            RemoveAnyBadBlocks(li.Blocks, itemsToRemove);
                        }
                    }
                    catch (Exception)
                    {

                    }
                    continue;
                }

                if (item is BlockUIContainer)
                {
                    itemsToRemove.Add(item);
                    continue;
                }
            }
        }

        /// <summary>
        /// Removes from the front until the list is empty, so the list is clear again for the next
        /// caller; null entries are dropped without touching the collection.
        /// </summary>
        private void RemoveAnyBadBlocks(BlockCollection collection, List<Block> itemsToRemove)
        {
            while (itemsToRemove.Count > 0)
            {
                Block item = itemsToRemove[0];
                itemsToRemove.RemoveAt(0);
                if (item != null)
                {
                    collection.Remove(item);
                }
            }
        }

        /// <summary>
        /// Removes from the live collection while enumerating a snapshot. Spans are cleaned first
        /// and removed if that leaves them empty, so a Bold holding only an InlineUIContainer
        /// disappears entirely; Runs and other inlines are kept.
        /// </summary>
        private void CleanInlines(InlineCollection collection)
        {
            foreach (Inline item in ToArray(collection))
            {
                Span span = item as Span;
                if (span != null)
                {
                    CleanInlines(span.Inlines);
                    if (span.Inlines.Count == 0)
                    {
                        collection.Remove(span);
                    }
                    continue;
                }

                if (item is InlineUIContainer)
                {
                    collection.Remove(item);
                    continue;
                }

                AnchoredBlock anchoredBlock = item as AnchoredBlock;
                if (anchoredBlock != null)
                {
                    // Anchored blocks are cleaned with their own removal list, separate from the
                    // enclosing walk's list.
                    CleanBlocks(anchoredBlock.Blocks);
                    continue;
                }
            }
        }

        /// <summary>
        /// Copies the collection into a new array while holding its SyncRoot lock; the ref
        /// lockTaken form of Monitor.Enter lets the finally block exit only a lock that was
        /// actually acquired.
        /// </summary>
        private static object[] ToArray(ICollection collection)
        {
            object[] array = null;
            bool lockTaken = false;
            object syncRoot = null;
            try
            {
                Monitor.Enter(syncRoot = collection.SyncRoot, ref lockTaken);
                array = new object[collection.Count];
                collection.CopyTo(array, 0);
            }
            finally
            {
                if (lockTaken)
                    Monitor.Exit(syncRoot);
            }
            return array;
        }

        private void RichTextBox_Loaded(object sender, RoutedEventArgs e)
        {
            _RichTextBox.Focus();
        }

        /// <summary>
        /// Shows the box, takes the zone's alignment, replaces the document content with the zone's
        /// blocks, then selects all of it so typing replaces the whole text.
        /// </summary>
        protected override void BeginEditCore(TextZone textZone)
        {
            _RichTextBox.Visibility = Visibility.Visible;

            _RichTextBox.VerticalAlignment = textZone.VerticalAlignment;

            // Clearing first keeps content from a previous edit out of this one; a zone with null
            // Blocks starts with an empty document.
            _RichTextBox.Document.Blocks.Clear();

            if (textZone.Blocks != null)
                _RichTextBox.Document.Blocks.AddRange(textZone.Blocks);

            UpdateCaretColor();

            _RichTextBox.Focus();
            _RichTextBox.SelectAll();
        }

        /// <summary>
        /// When keep is false the zone is left unchanged; mouse capture is released in either case.
        /// </summary>
        protected override void EndEditCore(bool keep)
        {
            _RichTextBox.Visibility = Visibility.Hidden;

            if (keep)
            {
                // Captured before Source is replaced below: a FlowDocument source is cloned and
                // wrapped in StaticData, a string is kept as is, and any other value yields null.
                object oldValue = null;
                var svd = CurrentZone.Source.Selection.Value as FlowDocument;
                if (svd != null)
                {
                    oldValue = new StaticData(DocumentCloner.Clone(svd));
                }
                else if (CurrentZone.Source.Selection.Value is string)
                {
                    oldValue = CurrentZone.Source.Selection.Value;
                }
                // Stores a clone from DocumentCloner rather than the box's own document, which
                // BeginEditCore clears on the next edit.
                FlowDocument doc = DocumentCloner.Clone(_RichTextBox.Document);

                StaticData newValue = new StaticData(doc);

                CurrentZone.Source = newValue;
                // Read before it is overwritten so the event can carry both alignments.
                VerticalAlignment oldVerticalAlignment = CurrentZone.VerticalAlignment;
                VerticalAlignment newVerticalAlignment = _RichTextBox.VerticalAlignment;
                CurrentZone.VerticalAlignment = _RichTextBox.VerticalAlignment;
                // A selection spanning mixed sizes makes GetPropertyValue return UnsetValue, and
                // the zone's font size is then left as it is.
                object selectionFontSize = TextSelection.GetPropertyValue(TextElement.FontSizeProperty);
                if (selectionFontSize is double)
                    CurrentZone.FontSize = (double)selectionFontSize;
                // Raised last, once the zone already holds the new source, alignment and font
                // size.
                OnEditCommitted(CurrentZone, oldValue, newValue, oldVerticalAlignment, newVerticalAlignment);
            }
            _RichTextBox.ReleaseMouseCapture();
        }
    }
}
