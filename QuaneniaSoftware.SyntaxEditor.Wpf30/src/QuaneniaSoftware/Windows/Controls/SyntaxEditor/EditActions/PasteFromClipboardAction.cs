/*
 * Inserts text taken from a supplied data store or, when none was given, from the store returned
 * by ClipboardAccessor.a. A PasteDragDrop event is raised before the edit, so handlers can change
 * or cancel the text, and another after it. Unicode text is preferred over plain text, and a store
 * with neither is ignored. Block-selection data in the store chooses the insert mode: insert at
 * the start of the selection's first line, block replace, or ordinary replace. A store set by
 * ReadFromXml makes macro replay paste the saved text instead of the current clipboard.
 */
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using System.Windows;
using System.Xml;
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.EditActions
{
    public class PasteFromClipboardAction : EditActionBase
    {
        /// <summary>
        /// Fixed data to paste. Null means the store is fetched each time Execute runs.
        /// </summary>
        private IDataStore dataStore;
        public PasteFromClipboardAction()
        {
        }
        public PasteFromClipboardAction(IDataStore clipboardData):this()
        {
            this.dataStore = clipboardData;
        }
        public override bool CanExecute(IEditorView view)
        {
            return !view.SyntaxEditor.Document.IsReadOnly;
        }
        public override void Execute(IEditorView view)
        {
            IDataStore dataStore = this.dataStore;
            if (dataStore == null)
            {
                dataStore = ClipboardAccessor.a();
            }
            if (dataStore == null)
            {
                return;
            }
            string text;
            // UnicodeText is checked first. A payload that is not a string, under either format,
            // becomes null and ends the paste with no events.
            if (dataStore.GetDataPresent(DataFormats.UnicodeText))
            {
                text = (dataStore.GetData(DataFormats.UnicodeText) as string);
            }
            else if (dataStore.GetDataPresent(DataFormats.Text))
            {
                text = (dataStore.GetData(DataFormats.Text) as string);
            }
            else
            {
                text = null;
            }
            if (text == null)
            {
                return;
            }
            PasteDragDropEventArgs pasteDragDropEventArgs = new PasteDragDropEventArgs(PasteDragDropAction.Paste, dataStore, text);
            pasteDragDropEventArgs.RoutedEvent = SyntaxEditor.PasteDragDropEvent;
            pasteDragDropEventArgs.Source = view.SyntaxEditor;
            // Handlers may replace Text. Setting it to null cancels the paste before any edit and
            // before PasteComplete.
            view.SyntaxEditor.RaiseEvent(pasteDragDropEventArgs);
            if (pasteDragDropEventArgs.Text == null)
            {
                return;
            }
            // Trimming runs on the text after handlers have changed it. Text is reassigned only
            // when TrimTrailingWhitespace reports that it changed something.
            if (view.SyntaxEditor.Document != null && (view.SyntaxEditor.Document.WhitespaceTrimModes & WhitespaceTrimModes.TrailingOnPaste) == WhitespaceTrimModes.TrailingOnPaste)
            {
                string pastedText = pasteDragDropEventArgs.Text;
                if (StringHelper.TrimTrailingWhitespace(ref pastedText))
                {
                    pasteDragDropEventArgs.Text = pastedText;
                }
            }
            global::BlockSelectionData blockSelectionData = null;
            // The block-selection payload is stored under its type's full name, which serves as
            // the format key.
            if (dataStore.GetDataPresent(typeof(global::BlockSelectionData).FullName))
            {
                blockSelectionData = dataStore.GetData(typeof(global::BlockSelectionData).FullName) as global::BlockSelectionData;
            }
            // LeadingFlag is tested first, so it wins when both flags are set.
            if (blockSelectionData != null && blockSelectionData.LeadingFlag)
            {
                // A read-only selection makes this branch do nothing, but PasteComplete is still
                // raised afterwards.
                if (!view.Selection.IsReadOnly)
                {
                    // SyntaxEditor.i and j bracket the change. The finally block makes sure j runs
                    // even if building or applying the change throws.
                    view.SyntaxEditor.i();
                    try
                    {
                        ITextChange textChange = view.SyntaxEditor.Document.CreateTextChange(TextChangeTypes.Paste, new EditorViewTextChangeOptions(view)
                        {
                            CheckReadOnly = true, 
                            OffsetDelta = TextChangeOffsetDelta.Offset
                        });
                        TextPosition firstPosition = view.Selection.FirstPosition;
                        textChange.InsertText(view.PositionToOffset(new TextPosition(firstPosition.Line, 0)), pasteDragDropEventArgs.Text);
                        TextRange textRange = view.Selection.TextRange;
                        TextRange normalizedTextRange = textRange.NormalizedTextRange;
                        // An empty selection gets an empty insert at its start offset, while a
                        // non-empty one is deleted. Either way the step belongs to the same change
                        // that Apply commits.
                        if (normalizedTextRange.IsZeroLength)
                        {
                            textChange.InsertText(normalizedTextRange.StartOffset, string.Empty);
                        }
                        else
                        {
                            textChange.DeleteText(normalizedTextRange);
                        }
                        textChange.Apply();
                    }
                    finally
                    {
                        view.SyntaxEditor.j();
                    }
                }
            }
            else if (blockSelectionData != null && blockSelectionData.TrailingFlag)
            {
                view.ReplaceSelectedText(TextChangeTypes.Paste, pasteDragDropEventArgs.Text, new EditorViewTextChangeOptions(view)
                {
                    CheckReadOnly = true, 
                    IsBlock = true
                });
            }
            else
            {
                view.ReplaceSelectedText(TextChangeTypes.Paste, pasteDragDropEventArgs.Text, new EditorViewTextChangeOptions(view)
                {
                    CheckReadOnly = true
                });
            }
            // PasteComplete carries the final text, after handlers and trimming.
            pasteDragDropEventArgs = new PasteDragDropEventArgs(PasteDragDropAction.PasteComplete, dataStore, pasteDragDropEventArgs.Text);
            pasteDragDropEventArgs.RoutedEvent = SyntaxEditor.PasteDragDropEvent;
            pasteDragDropEventArgs.Source = view.SyntaxEditor;
            view.SyntaxEditor.RaiseEvent(pasteDragDropEventArgs);
        }
        /// <summary>
        /// Restores the saved text from a single attribute as plain Text. If the attribute is
        /// absent, the current store is kept unchanged.
        /// </summary>
        public override void ReadFromXml(XmlReader reader)
        {
            string attribute = reader.GetAttribute("");
            if (attribute == null)
            {
                return;
            }
            SimpleDataStore simpleDataStore = new SimpleDataStore();
            simpleDataStore.SetData(DataFormats.Text, attribute, true);
            this.dataStore = simpleDataStore;
        }
        /// <summary>
        /// Only plain Text is written. A store with no Text format, or no store at all, writes no
        /// attribute, so a replayed copy reads from the clipboard instead.
        /// </summary>
        public override void WriteToXml(XmlWriter writer)
        {
            string attributeValue = null;
            if (this.dataStore != null)
            {
                if (this.dataStore.GetDataPresent(DataFormats.Text))
                {
                    attributeValue = (this.dataStore.GetData(DataFormats.Text) as string);
                }
                else
                {
                    attributeValue = null;
                }
            }
            if (attributeValue != null)
            {
                writer.WriteAttributeString("", attributeValue);
            }
        }
    }
}
