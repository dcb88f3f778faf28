/*
 * Exposes a span of the editor's text to UI Automation as a WPF text range provider. The range is
 * stored along with the snapshot that was current when it was made. Before each comparison, text
 * read, search, scroll or selection, GetCurrentRange translates the range into the document's
 * current snapshot, so the range follows later edits. Clone keeps the original reference snapshot,
 * while FindText builds a fresh provider from a search hit. Movement members report zero or do
 * nothing, and attribute search, unit expansion and selection-list calls throw.
 */
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Searching;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Provider;
using System.Windows.Automation.Text;
using ITextRangeProvider = System.Windows.Automation.Provider.ITextRangeProvider;

internal class EditorTextRangeProvider : ITextRangeProvider
{
    /// <summary>
    /// Snapshot the stored offsets belong to; it stays null when the editor had no document at
    /// construction, and the range is then used as stored.
    /// </summary>
    private ITextSnapshot snapshot;
    private SyntaxEditor editor;
    private TextRange range;

    /// <summary>
    /// Records the document's current snapshot as the range's reference, so edits made afterwards
    /// can be tracked by translation.
    /// </summary>
    public EditorTextRangeProvider(SyntaxEditor editor, TextRange range)
    {
      if (editor == null)
        throw new ArgumentNullException("editor");
      this.SetEditor(editor);
      this.SetRange(range);
      if (this.GetEditor().Document == null)
        return;
      this.SetSnapshot(((ITextDocument) this.GetEditor().Document).CurrentSnapshot);
    }

    /// <summary>
    /// Used by Clone so the copy keeps the same reference snapshot and translates exactly like the
    /// original instead of being re-based on the current snapshot.
    /// </summary>
    private EditorTextRangeProvider(SyntaxEditor editor, TextRange range, ITextSnapshot snapshot)
    {
      if (editor == null)
        throw new ArgumentNullException("editor");
      this.SetSnapshot(snapshot);
      this.SetEditor(editor);
      this.SetRange(range);
    }

    /// <summary>
    /// Collects the visible view lines whose ranges overlap the current range, in the order the
    /// active view lists them. It returns an empty list when there is no active view, so lines that
    /// are not visible never contribute rectangles.
    /// </summary>
    private List<ITextViewLine> GetIntersectingViewLines()
    {
      TextRange textRange = this.GetCurrentRange();
      List<ITextViewLine> textViewLineList = new List<ITextViewLine>();
      if (this.GetEditor().ActiveView != null)
      {
        foreach (ITextViewLine current in this.GetEditor().ActiveView.VisibleViewLines)
        {
          if (textRange.OverlapsWith(current.TextRange))
            textViewLineList.Add(current);
        }
      }
      return textViewLineList;
    }

    /// <summary>
    /// Translates with default tracking from the reference snapshot to the document's current one.
    /// If either the snapshot or the document is missing, the stored range is returned unchanged.
    /// </summary>
    private TextRange GetCurrentRange()
    {
      if (this.GetSnapshot() != null)
      {
        if (this.GetEditor().Document != null)
          return this.GetRange().Translate(this.GetSnapshot(), ((ITextDocument) this.GetEditor().Document).CurrentSnapshot, TextRangeTrackingModes.Default);
      }
      return this.GetRange();
    }

    public ITextSnapshot GetSnapshot() => this.snapshot;

    private void SetSnapshot(ITextSnapshot value) => this.snapshot = value;

    public SyntaxEditor GetEditor() => this.editor;

    private void SetEditor(SyntaxEditor value) => this.editor = value;

    public TextRange GetRange() => this.range;

    private void SetRange(TextRange value) => this.range = value;

    void ITextRangeProvider.AddToSelection() => throw new InvalidOperationException();

    ITextRangeProvider ITextRangeProvider.Clone() => new EditorTextRangeProvider(this.GetEditor(), this.GetRange(), this.GetSnapshot());

    bool ITextRangeProvider.Compare(ITextRangeProvider range)
    {
      if (range == null)
        throw new ArgumentNullException("textRangeProvider");
      // Only providers of this class are accepted; any other provider type raises an
      // ArgumentException.
      EditorTextRangeProvider textRangeProvider = range as EditorTextRangeProvider;
      if (textRangeProvider == null)
        throw new ArgumentException("0x80070057", "0x80070057");
      // Ranges from different editors never compare equal; otherwise both sides are translated to
      // the current snapshot before comparing.
      if (textRangeProvider.GetEditor() == this.GetEditor())
      {
        TextRange thisRange = this.GetCurrentRange();
        TextRange other = textRangeProvider.GetCurrentRange();
        return thisRange.CompareTo(other) == 0;
      }
      return false;
    }

    int ITextRangeProvider.CompareEndpoints(
      TextPatternRangeEndpoint endpoint,
      ITextRangeProvider targetRange,
      TextPatternRangeEndpoint targetEndpoint)
    {
      if (targetRange == null)
        throw new ArgumentNullException("targetRange");
      EditorTextRangeProvider textRangeProvider = targetRange as EditorTextRangeProvider;
      if (textRangeProvider == null)
        throw new ArgumentException("0x80070057", "0x80070057");
      // Both ranges are translated first, so providers created at different snapshots are compared
      // on the same offsets.
      TextRange textRange1 = this.GetCurrentRange();
      TextRange textRange2 = textRangeProvider.GetCurrentRange();
      int offset;
      if (endpoint == TextPatternRangeEndpoint.Start)
        offset = textRange1.FirstOffset;
      else
        offset = textRange1.LastOffset;
      int compareOffset;
      if (targetEndpoint == TextPatternRangeEndpoint.Start)
        compareOffset = textRange2.FirstOffset;
      else
        compareOffset = textRange2.LastOffset;
      // Gives the sign of int.CompareTo; for example, this Start at offset 5 against a target End
      // at offset 12 returns a negative value.
      return offset.CompareTo(compareOffset);
    }

    void ITextRangeProvider.ExpandToEnclosingUnit(TextUnit unit) => throw new NotSupportedException();

    ITextRangeProvider ITextRangeProvider.FindAttribute(
      int attribute,
      object value,
      bool backward)
    {
      throw new NotSupportedException();
    }

    ITextRangeProvider ITextRangeProvider.FindText(
      string text,
      bool backward,
      bool ignoreCase)
    {
      if (text == null)
        throw new ArgumentNullException("text");
      TextRange textRange = this.GetCurrentRange();
      EditorSearchOptions editorSearchOptions = new EditorSearchOptions();
      editorSearchOptions.FindText = text;
      editorSearchOptions.MatchCase = !ignoreCase;
      editorSearchOptions.SearchUp = backward;
      // Searches the current snapshot from the range's first offset, with the range itself passed
      // as the search bounds; only the first result is used.
      ISearchResultSet resultSet = ((ITextDocument) this.GetEditor().Document).CurrentSnapshot.FindNext((ISearchOptions) editorSearchOptions, textRange.FirstOffset, true, textRange);
      if (resultSet.Results.Count != 0)
        return new EditorTextRangeProvider(this.GetEditor(), resultSet.Results[0].TextRange);
      return null;
    }

    object ITextRangeProvider.GetAttributeValue(int attribute) => AutomationElement.NotSupported;

    double[] ITextRangeProvider.GetBoundingRectangles()
    {
      List<ITextViewLine> textViewLineList = this.GetIntersectingViewLines();
      // Four doubles per intersecting line: left, top, width, height. For example, two lines give
      // eight values, and indexes 4 to 7 come from line index/4 = 1.
      double[] numArray = new double[4 * textViewLineList.Count];
      int index = 0;
      while (index < 4 * textViewLineList.Count)
      {
        ITextViewLine itextViewLine = textViewLineList[index / 4];
        numArray[index] = itextViewLine.Bounds.Left;
        numArray[index + 1] = itextViewLine.Bounds.Top;
        numArray[index + 2] = itextViewLine.Bounds.Width;
        numArray[index + 3] = itextViewLine.Bounds.Height;
        index += 4;
      }
      return numArray;
    }

    IRawElementProviderSimple[] ITextRangeProvider.GetChildren() => new IRawElementProviderSimple[0];

    IRawElementProviderSimple ITextRangeProvider.GetEnclosingElement() => null;

    string ITextRangeProvider.GetText(int maxLength)
    {
      // A maxLength of -1 means no limit; for example, a maxLength of 3 on "abcdef" returns "abc".
      if (maxLength < -1)
        throw new ArgumentOutOfRangeException("maxLength");
      string subString = ((ITextDocument) this.GetEditor().Document).CurrentSnapshot.GetSubstring(this.GetCurrentRange());
      if (maxLength != -1 && subString != null && subString.Length > maxLength)
        subString = subString.Substring(0, maxLength);
      return subString;
    }

    /// <summary>
    /// Always reports that zero units were moved and leaves the range unchanged.
    /// </summary>
    int ITextRangeProvider.Move(TextUnit unit, int count) => 0;

    void ITextRangeProvider.MoveEndpointByRange(
      TextPatternRangeEndpoint endpoint,
      ITextRangeProvider targetRange,
      TextPatternRangeEndpoint targetEndpoint)
    {
    }

    int ITextRangeProvider.MoveEndpointByUnit(
      TextPatternRangeEndpoint endpoint,
      TextUnit unit,
      int count)
    {
      return 0;
    }

    void ITextRangeProvider.RemoveFromSelection() => throw new InvalidOperationException();

    void ITextRangeProvider.ScrollIntoView(bool alignToTop)
    {
      // Nothing happens unless the active view is an EditorView.
      EditorView editorView = this.GetEditor().ActiveView as EditorView;
      if (editorView != null)
      {
        TextPositionRange textPositionRange = ((ITextDocument) this.GetEditor().Document).CurrentSnapshot.TextRangeToPositionRange(this.GetCurrentRange());
        // Normalized before one end is chosen: the first position is brought into view when
        // alignToTop is set, otherwise the last.
        textPositionRange.Normalize();
        if (alignToTop)
          editorView.EnsureVisible(textPositionRange.FirstPosition);
        else
          editorView.EnsureVisible(textPositionRange.LastPosition);
      }
    }

    /// <summary>
    /// Selects the range as translated into the current snapshot, not the stored offsets.
    /// </summary>
    void ITextRangeProvider.Select() => this.GetEditor().ActiveView.Selection.TextRange = this.GetCurrentRange();
}
