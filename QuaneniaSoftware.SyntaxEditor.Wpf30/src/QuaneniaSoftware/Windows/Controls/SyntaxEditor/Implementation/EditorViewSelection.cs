using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Shapes;
using QuaneniaSoftware.Products.SyntaxEditor;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Adornments.Implementation;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {
	/// <summary>
	/// Represents information about a text selection.
	/// </summary>
	[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
	internal class EditorViewSelection : AdornmentManagerBase<IEditorView>, IEditorViewSelection {
		private int lastVirtualColumn;
		private int lastVirtualLine;
		private double lastVirtualX;
		private Path selectionGeometryPath;
		private int virtualColumn;
		private int virtualLine;

		private TextPosition preferredHorizontalPosition = TextPosition.Zero;

		/// <summary>
		/// The last text selection mode.
		/// </summary>
		private SelectionModes selectionMode = SelectionModes.ContinuousStream;

		/// <summary>
		/// The last text selection.
		/// </summary>
		private TextRange textRange = new TextRange(0);

		/// <summary>
		/// Initializes a new instance of the <see cref="EditorViewSelection"/> class.
		/// </summary>
		/// <param name="view">The owning view.</param>
		public EditorViewSelection(IEditorView view) : base(view, AdornmentLayerDefinitions.Selection, false) {
			selectionGeometryPath = new Path();
			selectionGeometryPath.SnapsToDevicePixels = true;
			selectionGeometryPath.StrokeThickness = 1;
			AdornmentLayer.AddAdornment(selectionGeometryPath, new Point(), this, null);

			UpdateForegroundBinding();

			// Wire events
			View.SyntaxEditor.DocumentTextChangedInternal += new EventHandler<EditorSnapshotChangedEventArgs>(OnSyntaxEditorDocumentTextChanged);
			View.HasFocusChanged += new RoutedEventHandler(OnViewHasFocusChanged);
			View.SelectionChanged += new EventHandler<EditorViewSelectionEventArgs>(OnViewSelectionChanged);
			View.TextAreaLayout += new EventHandler<TextViewTextAreaLayoutEventArgs>(OnViewTextAreaLayout);
		}

		private void ChangeSelection(TextRange newTextRange, SelectionModes newMode) {
			ITextSnapshot snapshot = View.CurrentSnapshot;
			newTextRange = new TextRange(Math.Max(0, Math.Min(snapshot.Length, newTextRange.StartOffset)), Math.Max(0, Math.Min(snapshot.Length, newTextRange.EndOffset)));
			ChangeSelection(newTextRange, 0, 0, 0, 0, newMode);
		}

		private void ChangeSelection(TextPositionRange newPositionRange, SelectionModes newMode) {
			int newLastOffset;
			int newLastVirtualColumn;
			int newLastVirtualLine;
			int newVirtualColumn;
			int newVirtualLine;
			int newOffset;
			if (View.IsVirtualLine(newPositionRange.StartPosition.Line)) {
				// Expand virtual lines
				newOffset = View.CurrentSnapshot.Length;
				newVirtualLine = newPositionRange.StartPosition.Line - View.CurrentSnapshot.Lines.Count + 1;
				newVirtualColumn = newPositionRange.StartPosition.Character;
			} else {
				IEditorViewLine newStartLine = View.GetViewLine(newPositionRange.StartPosition);
				int newStartCharacterIndex = newStartLine.PositionToCharacterIndex(newPositionRange.StartPosition);
				if (newStartLine.IsVirtualCharacter(newStartCharacterIndex, true)) {
					// Expand virtual characters
					newOffset = newStartLine.EndOffset;
					newVirtualLine = 0;
					newVirtualColumn = newStartCharacterIndex - newStartLine.CharacterCount;
				} else {
					// Position is normal
					newOffset = View.PositionToOffset(newPositionRange.StartPosition);
					newVirtualLine = 0;
					newVirtualColumn = 0;
				}
			}
			if (View.IsVirtualLine(newPositionRange.EndPosition.Line)) {
				// Expand virtual lines
				newLastOffset = View.CurrentSnapshot.Length;
				newLastVirtualLine = newPositionRange.EndPosition.Line - View.CurrentSnapshot.Lines.Count + 1;
				newLastVirtualColumn = newPositionRange.EndPosition.Character;
			} else {
				IEditorViewLine newEndLine = View.GetViewLine(newPositionRange.EndPosition);
				int newEndCharacterIndex = newEndLine.PositionToCharacterIndex(newPositionRange.EndPosition);
				if (newEndLine.IsVirtualCharacter(newEndCharacterIndex, true)) {
					// Expand virtual characters
					newLastOffset = newEndLine.EndOffset;
					newLastVirtualLine = 0;
					newLastVirtualColumn = newEndCharacterIndex - newEndLine.CharacterCount;
				} else {
					// Position is normal
					newLastOffset = View.PositionToOffset(newPositionRange.EndPosition);
					newLastVirtualLine = 0;
					newLastVirtualColumn = 0;
				}
			}

			ChangeSelection(new TextRange(newOffset, newLastOffset), newVirtualLine, newVirtualColumn, newLastVirtualLine, newLastVirtualColumn, newMode);
		}

		/// <summary>
		/// Changes the current selection.
		/// </summary>
		/// <param name="newTextRange">A <see cref="TextRange"/> indicating the range of text to change to.</param>
		/// <param name="newvirtualLine">The new virtual line.</param>
		/// <param name="newVirtualColumn">The new virtual column.</param>
		/// <param name="newLastvirtualLine">The new last virtual line.</param>
		/// <param name="newLastVirtualColumn">The new last virtual column.</param>
		/// <param name="newMode">A <see cref="SelectionModes"/> indicating the selection mode being changed to.</param>
		private void ChangeSelection(TextRange newTextRange, int newvirtualLine, int newVirtualColumn, int newLastvirtualLine, int newLastVirtualColumn, SelectionModes newMode) {
			if (((newMode == SelectionModes.ContinuousStream) || (newMode == SelectionModes.Block))) {
				// If no change
				if ((((textRange == newTextRange) && (virtualLine == newvirtualLine)) && ((virtualColumn == newVirtualColumn) && (lastVirtualLine == newLastvirtualLine))) && ((lastVirtualColumn == newLastVirtualColumn) && (selectionMode == newMode))) return;

				// Update variables
				textRange = (TextRange)newTextRange.Clone();
				virtualLine = newvirtualLine;
				virtualColumn = newVirtualColumn;
				lastVirtualLine = newLastvirtualLine;
				lastVirtualColumn = newLastVirtualColumn;

				selectionMode = newMode;

				if (View != null) {
					FrameworkElement elem = View.VisualElement;
					if (elem != null) {
						// Raise event
						EditorViewSelectionEventArgs eventArgs = new EditorViewSelectionEventArgs(View, preferredHorizontalPosition);
						eventArgs.RoutedEvent = EditorView.SelectionChangedEvent;
						eventArgs.Source = View.VisualElement;
						elem.RaiseEvent(eventArgs);
					}
				}
				preferredHorizontalPosition = EndPosition;
			} else
				throw new ArgumentException(SR.GetString(SRName.ExInvalidSelectionMode));
		}

		/// <summary>
		/// Converts the given offset into a <see cref="TextPosition"/>.
		/// </summary>
		/// <param name="offset">The offset to convert.</param>
		/// <param name="virtualLine">The virtual line to use.</param>
		/// <param name="virtualColumn">The virtual column to use.</param>
		/// <returns>The offset in <see cref="TextPosition"/> form.</returns>
		private TextPosition OffsetToPosition(int offset, int virtualLine, int virtualColumn) {
			TextPosition position = View.OffsetToPosition(offset);
			if (virtualLine > 0)
				return new TextPosition(View.CurrentSnapshot.Lines.Count + virtualLine - 1, virtualColumn);
			else
				return new TextPosition(position.Line, position.Character + virtualColumn);
		}

		/// <summary>
		/// Occurs when the text snapshot of the document has changed.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">An <see cref="EditorSnapshotChangedEventArgs"/> that contains the event data.</param>
		[EventHandlerPriority(EventHandlerPriority.VeryHigh)]
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
		private void OnSyntaxEditorDocumentTextChanged(object sender, EditorSnapshotChangedEventArgs e) {
			int textOperationCount = e.TextChange.Operations.Count;
			if (textOperationCount == 0)
				return;

			bool suspendSelectionEvents = false;
			try {
				View.SuspendSelectionEvents();

				// Only the last text operation is examined
				ITextChangeOperation operation = e.TextChange.Operations[textOperationCount - 1];
				if ((operation.HasDeletion) && (IsZeroLength))
					suspendSelectionEvents = true;

				bool isActiveSource = View.IsActive;
				if ((e.TextChange.Source != null) && (e.TextChange.Source != View))
					isActiveSource = false;

				if (operation.IsProgrammaticTextReplacement) {
					suspendSelectionEvents = true;
					StartOffset = 0;
					return;
				}

				if ((isActiveSource) && (!e.TextChange.RetainSelection)) {
					if (e.TextChange.IsUndo) {
						TextPositionRange positionRange = e.TextChange.SelectionPositionRange;
						if (!positionRange.IsEmpty)
							SelectRange(e.TextChange.SelectionPositionRange);
						else if (operation.InsertedText.Equals(StringHelper.Empty))
							StartOffset = operation.StartOffset;
						else
							SelectRange(new TextRange(operation.StartOffset, operation.InsertionEndOffset));
					} else if (e.TextChange.IsRedo) {
						StartOffset = operation.InsertionEndOffset;
					} else if (operation.HasInsertion) {
						StartOffset = operation.InsertionEndOffset;
					} else if (operation.HasDeletion) {
						StartOffset = operation.StartOffset;
					}
					return;
				}

				// Shift the selection for deleted text
				int shift = 0;
				bool deletionEndsAtSelection = false;
				if (operation.HasDeletion) {
					if (operation.DeletionEndOffset <= FirstOffset) {
						deletionEndsAtSelection = (operation.DeletionEndOffset == FirstOffset);
						SelectRange(new TextRange(FirstOffset - operation.DeletedText.Length, LastOffset - operation.DeletedText.Length));
					} else if ((operation.StartOffset >= FirstOffset) && (operation.DeletionEndOffset <= LastOffset)) {
						shift = operation.StartOffset - FirstOffset;
						SelectRange(new TextRange(FirstOffset, LastOffset - operation.DeletedText.Length));
					} else if (operation.StartOffset < LastOffset) {
						shift = FirstOffset - operation.StartOffset;
						SelectRange(new TextRange(Math.Min(EndOffset, View.CurrentSnapshot.Length)));
					}
				}

				// Shift or expand the selection for inserted text
				if (operation.HasInsertion) {
					if (((deletionEndsAtSelection) && (operation.StartOffset == FirstOffset)) || (operation.StartOffset < FirstOffset + (shift > 0 ? 1 : 0))) {
						SelectRange(new TextRange(FirstOffset + operation.InsertedText.Length - shift, LastOffset + operation.InsertedText.Length - shift));
					} else if ((operation.StartOffset > FirstOffset) && (operation.StartOffset < LastOffset)) {
						SelectRange(new TextRange(FirstOffset, LastOffset + operation.InsertedText.Length));
					}
				}
			} finally {
				View.ResumeSelectionEvents(suspendSelectionEvents);
			}
		}

		/// <summary>
		/// Occurs when an action results in a change in selection.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">An <see cref="EditorViewSelectionEventArgs"/> that contains the event data.</param>
		private void OnViewSelectionChanged(object sender, EditorViewSelectionEventArgs e) {
			UpdateSelectionGeometry();
		}

		/// <summary>
		/// Occurs when the HasFocus property of the owning view is changed.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">A <see cref="RoutedEventArgs"/> that contains the event data.</param>
		private void OnViewHasFocusChanged(object sender, RoutedEventArgs e) {
			UpdateForegroundBinding();
		}

		/// <summary>
		/// Occurs after the view has updated the layout of the text area.
		/// </summary>
		/// <param name="sender">The object that triggered the event.</param>
		/// <param name="e">A <see cref="TextViewTextAreaLayoutEventArgs"/> that contains the event data.</param>
		private void OnViewTextAreaLayout(object sender, TextViewTextAreaLayoutEventArgs e) {
			UpdateSelectionGeometry();
		}

		/// <summary>
		/// Binds the fill and stroke of the selection geometry according to whether the view has focus.
		/// </summary>
		private void UpdateForegroundBinding() {
			if (View.HasFocus) {
				selectionGeometryPath.SetBinding(Shape.FillProperty, DispatcherHelper.CreateBinding(View.SyntaxEditor, "", BindingMode.OneWay, null));
				selectionGeometryPath.SetBinding(Shape.StrokeProperty, DispatcherHelper.CreateBinding(View.SyntaxEditor, "", BindingMode.OneWay, null));
			} else {
				selectionGeometryPath.SetBinding(Shape.FillProperty, DispatcherHelper.CreateBinding(View.SyntaxEditor, "", BindingMode.OneWay, null));
				selectionGeometryPath.SetBinding(Shape.StrokeProperty, DispatcherHelper.CreateBinding(View.SyntaxEditor, "", BindingMode.OneWay, null));
			}
		}

		/// <summary>
		/// Updates the geometry that displays the selection.
		/// </summary>
		private void UpdateSelectionGeometry() {
			Path path = selectionGeometryPath;
			if (View.Selection.Mode == SelectionModes.Block)
				path.Data = SpanGeometryBuilder.CreatePositionRangeGeometry(View, PositionRange);
			else
				path.Data = SpanGeometryBuilder.CreateTextRangeGeometry(View, TextRange, false);
		}

		/// <summary>
		/// Updates the last known x-coordinate of the end position of the selection.
		/// </summary>
		internal void UpdatePreferredHorizontalLocation() {
			TextPosition endPosition = EndPosition;
			TextBounds characterBounds = View.GetCharacterBounds(endPosition);
			lastVirtualX = (characterBounds.IsLeftToRight ? characterBounds.Left : characterBounds.Right) + View.FirstVisibleX;
		}

		/// <summary>
		/// Captures a snapshot of the current state.
		/// </summary>
		/// <returns>An <see cref="IEditorViewSelectionState"/> that contains the captured state.</returns>
		public IEditorViewSelectionState CaptureState() {
			return new EditorViewSelectionState(View, textRange, virtualLine, virtualColumn, lastVirtualLine, lastVirtualColumn, selectionMode);
		}

		/// <summary>
		/// Collapses this selection.  The selection will collapse on the side indicated by <see cref="IsNormalized"/>.
		/// </summary>
		public void Collapse() {
			View.ExecuteEditAction(new EditActions.CollapseSelectionAction());
		}

		/// <summary>
		/// Collapses this selection so that the <see cref="StartPosition"/> is equal to the left-most
		/// <see cref="TextPosition"/> of this selection.
		/// </summary>
		public void CollapseLeft() {
			StartPosition = FirstPosition;
		}

		/// <summary>
		/// Collapses this selection so that the <see cref="StartPosition"/> is equal to the right-most
		/// <see cref="TextPosition"/> of this selection.
		/// </summary>
		public void CollapseRight() {
			StartPosition = LastPosition;
		}

		/// <summary>
		/// Determines whether this selection contains the specified offset.
		/// </summary>
		/// <param name="offset">The offset to evaluate.</param>
		/// <returns>
		/// <c>True</c> if the selection contains the specified offset; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(int offset) {
			return textRange.Contains(offset);
		}

		/// <summary>
		/// Determines whether this selection contains the specified position.
		/// </summary>
		/// <param name="position">The position to evaluate.</param>
		/// <returns>
		/// <c>True</c> if the selection contains the specified position; otherwise, <c>false</c>.
		/// </returns>
		public bool Contains(TextPosition position) {
			return PositionRange.Contains(position);
		}

		/// <summary>
		/// Gets or sets the offset of the location where the selection ends.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An offset value.
		/// </returns>
		public int EndOffset {
			set { SelectRange(new TextRange(StartOffset, value)); }
			get { return textRange.EndOffset; }
		}

		/// <summary>
		/// Gets or sets the <see cref="TextPosition"/> where the selection ends.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="TextPosition"/> object representing the selection endpoint.
		/// </returns>
		public TextPosition EndPosition {
			set { SelectRange(StartPosition, value); }
			get { return OffsetToPosition(textRange.EndOffset, lastVirtualLine, lastVirtualColumn); }
		}

		/// <summary>
		/// Returns the first (left-most) offset of this selection.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An offset value.
		/// </returns>
		public int FirstOffset {
			get { return textRange.FirstOffset; }
		}

		/// <summary>
		/// Returns the first (left-most) <see cref="TextPosition"/> of this selection.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="TextPosition"/> object representing the first (left-most) position of this selection.
		/// </returns>
		public TextPosition FirstPosition {
			get { return (IsNormalized ? StartPosition : EndPosition); }
		}

		/// <summary>
		/// Gets the character index-based ranges (one per line) that contain selected text.
		/// </summary>
		/// <param name="allowWholeLines">Determines whether whole lines can be included for minimum line hits.</param>
		/// <param name="minimumLines">The minimum number of lines to include.</param>
		/// <returns>A range of character index-based ranges.</returns>
		public Range[] GetCharacterIndexRanges(bool allowWholeLines, int minimumLines) {
			return View.GetCharacterIndexRanges(PositionRange, allowWholeLines, minimumLines);
		}

		/// <summary>
		/// Gets the ranges of text that are selected.  If the mode is block selection, multiple ranges may exist for a single selection object.
		/// </summary>
		/// <returns>An array of <see cref="TextRange"/> objects.</returns>
		public TextRange[] GetTextRanges() {
			return GetTextRanges(1);
		}

		/// <summary>
		/// Gets the ranges of text that are selected.  If the mode is block selection, multiple ranges may exist for a single selection object.
		/// </summary>
		/// <param name="minimumLines">The minimum number of lines to include.</param>
		/// <returns>An array of <see cref="TextRange"/> objects.</returns>
		public TextRange[] GetTextRanges(int minimumLines) {
			if (minimumLines < 1)
				throw new ArgumentOutOfRangeException(@"minimumLines", SR.GetString(SRName.ExValueGreaterThanZero));
			if (selectionMode == SelectionModes.Block) {
				List<TextRange> textRanges = new List<TextRange>();

				TextPosition startPosition = FirstPosition;
				IEditorViewLine viewLine = View.GetViewLine(startPosition);
				Range[] characterIndexRanges = GetCharacterIndexRanges(true, minimumLines);
				foreach (Range characterRange in characterIndexRanges) {
					textRanges.Add(new TextRange(viewLine.CharacterIndexToOffset(characterRange.Min), viewLine.CharacterIndexToOffset(characterRange.Max)));
					viewLine = viewLine.NextLine;
				}

				// Always return something at least
				if (textRanges.Count > 0)
					return textRanges.ToArray();
			}

			return new TextRange[] { textRange };
		}

		/// <summary>
		/// Returns whether this TextRange is normalized - i.e. whether it begins before it ends.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// <c>True</c> if the range is normalized; otherwise, <c>false</c>.
		/// </returns>
		public bool IsNormalized {
			get {
				if (textRange.IsZeroLength) {
					if (virtualLine < lastVirtualLine) return true;
					else if (virtualLine > lastVirtualLine) return false;

					return (virtualColumn <= lastVirtualColumn);
				}
				return textRange.IsNormalized;
			}
		}

		/// <summary>
		/// Returns whether this selection cannot be altered.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// <c>True</c> if the selection is read-only; otherwise, <c>false</c>.
		/// </returns>
		public bool IsReadOnly {
			get {
				IEditorDocument document = View.SyntaxEditor.Document;
				if (document.IsReadOnly) return true;

				if (IsZeroLength) return document.IsTextRangeReadOnly(new TextRange(EndOffset, EndOffset + 1));
				if (selectionMode != SelectionModes.Block) return document.IsTextRangeReadOnly(textRange);
				TextRange[] textRanges = GetTextRanges();
				foreach (TextRange range in textRanges)
					if (document.IsTextRangeReadOnly(range)) return true;

				return false;
			}
		}

		/// <summary>
		/// Returns whether this selection is zero length.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// <c>True</c> if the selection is zero length; otherwise, <c>false</c>.
		/// </returns>
		public bool IsZeroLength {
			get {
				if (!textRange.IsZeroLength) return false;
				if (virtualLine != lastVirtualLine) return false;

				return (virtualColumn == lastVirtualColumn);
			}
		}

		/// <summary>
		/// Returns the last (right-most) offset of this selection.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An offset value.
		/// </returns>
		public int LastOffset {
			get { return textRange.LastOffset; }
		}

		/// <summary>
		/// Returns the last (right-most) <see cref="TextPosition"/> of this selection.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="TextPosition"/> object representing the last (right-most) position of this selection.
		/// </returns>
		public TextPosition LastPosition {
			get { return (IsNormalized ? EndPosition : StartPosition); }
		}

		/// <summary>
		/// Returns the absolute length of this selection.  The absolute length of a selection does not account for whether it is normalized.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="Int32"/> containing the absolute length of the selection.
		/// </returns>
		public int Length {
			get { return textRange.AbsoluteLength; }
		}

		/// <summary>
		/// Gets the selection mode.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="SelectionModes"/> representing the current selection mode.
		/// </returns>
		public SelectionModes Mode {
			get { return selectionMode; }
		}

		/// <summary>
		/// Performs the MoveDown edit action.
		/// </summary>
		public void MoveDown() {
			View.ExecuteEditAction(new EditActions.MoveDownAction());
		}

		/// <summary>
		/// Performs the MoveLeft edit action.
		/// </summary>
		public void MoveLeft() {
			View.ExecuteEditAction(new EditActions.MoveLeftAction());
		}

		/// <summary>
		/// Performs the MovePageDown edit action.
		/// </summary>
		public void MovePageDown() {
			View.ExecuteEditAction(new EditActions.MovePageDownAction());
		}

		/// <summary>
		/// Performs the MovePageUp edit action.
		/// </summary>
		public void MovePageUp() {
			View.ExecuteEditAction(new EditActions.MovePageUpAction());
		}

		/// <summary>
		/// Performs the MoveRight edit action.
		/// </summary>
		public void MoveRight() {
			View.ExecuteEditAction(new EditActions.MoveRightAction());
		}

		/// <summary>
		/// Performs the MoveToDocumentEnd edit action.
		/// </summary>
		public void MoveToDocumentEnd() {
			View.ExecuteEditAction(new EditActions.MoveToDocumentEndAction());
		}

		/// <summary>
		/// Performs the MoveToDocumentStart edit action.
		/// </summary>
		public void MoveToDocumentStart() {
			View.ExecuteEditAction(new EditActions.MoveToDocumentStartAction());
		}

		/// <summary>
		/// Performs the MoveToLineEnd edit action.
		/// </summary>
		public void MoveToLineEnd() {
			View.ExecuteEditAction(new EditActions.MoveToLineEndAction());
		}

		/// <summary>
		/// Performs the MoveToLineStart edit action.
		/// </summary>
		public void MoveToLineStart() {
			View.ExecuteEditAction(new EditActions.MoveToLineStartAction());
		}

		/// <summary>
		/// Performs the MoveToLineStartAfterIndentation edit action.
		/// </summary>
		public void MoveToLineStartAfterIndentation() {
			View.ExecuteEditAction(new EditActions.MoveToLineStartAfterIndentationAction());
		}

		/// <summary>
		/// Performs the MoveToMatchingBracket edit action.
		/// </summary>
		public void MoveToMatchingBracket() {
			View.ExecuteEditAction(new EditActions.MoveToMatchingBracketAction());
		}

		/// <summary>
		/// Performs the MoveToNextLineStartAfterIndentation edit action.
		/// </summary>
		public void MoveToNextLineStartAfterIndentation() {
			View.ExecuteEditAction(new EditActions.MoveToNextLineStartAfterIndentationAction());
		}

		/// <summary>
		/// Performs the MoveToNextWord edit action.
		/// </summary>
		public void MoveToNextWord() {
			View.ExecuteEditAction(new EditActions.MoveToNextWordAction());
		}

		/// <summary>
		/// Performs the MoveToPreviousLineStartAfterIndentation edit action.
		/// </summary>
		public void MoveToPreviousLineStartAfterIndentation() {
			View.ExecuteEditAction(new EditActions.MoveToPreviousLineStartAfterIndentationAction());
		}

		/// <summary>
		/// Performs the MoveToPreviousWord edit action.
		/// </summary>
		public void MoveToPreviousWord() {
			View.ExecuteEditAction(new EditActions.MoveToPreviousWordAction());
		}

		/// <summary>
		/// Performs the MoveToVisibleBottom edit action.
		/// </summary>
		public void MoveToVisibleBottom() {
			View.ExecuteEditAction(new EditActions.MoveToVisibleBottomAction());
		}

		/// <summary>
		/// Performs the MoveToVisibleTop edit action.
		/// </summary>
		public void MoveToVisibleTop() {
			View.ExecuteEditAction(new EditActions.MoveToVisibleTopAction());
		}

		/// <summary>
		/// Performs the MoveUp edit action.
		/// </summary>
		public void MoveUp() {
			View.ExecuteEditAction(new EditActions.MoveUpAction());
		}

		/// <summary>
		/// Called when this adornment manager is closed.
		/// </summary>
		protected override void OnClosed() {
			// Unwire events
			View.SyntaxEditor.DocumentTextChangedInternal -= new EventHandler<EditorSnapshotChangedEventArgs>(OnSyntaxEditorDocumentTextChanged);
			View.HasFocusChanged -= new RoutedEventHandler(OnViewHasFocusChanged);
			View.SelectionChanged -= new EventHandler<EditorViewSelectionEventArgs>(OnViewSelectionChanged);
			View.TextAreaLayout -= new EventHandler<TextViewTextAreaLayoutEventArgs>(OnViewTextAreaLayout);

			// Remove any old adornments
			AdornmentLayer.RemoveAdornments(AdornmentLayer.FindAdornments(this));
		}

		/// <summary>
		/// Gets or sets the range of <see cref="TextPosition"/> objects that make up this selection.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An array of <see cref="TextPosition"/> objects that make up this selection.
		/// </returns>
		public TextPositionRange PositionRange {
			set { SelectRange(value); }
			get { return new TextPositionRange(StartPosition, EndPosition); }
		}

		/// <summary>
		/// Gets the pixel position of where perpendicular movements (i.e. vertical moves that are offset from the standard character flow) will target.
		/// The preferred horizontal location is always the horizontal location from the left side of the first 
		/// visible line in the editor.
		/// </summary>
		public double PreferredHorizontalLocation {
			get { return (lastVirtualX - View.FirstVisibleX); }
		}

		/// <summary>
		/// Performs the SelectAll edit action.
		/// </summary>
		public void SelectAll() {
			View.ExecuteEditAction(new EditActions.SelectAllAction());
		}

		/// <summary>
		/// Performs the SelectBlockDown edit action.
		/// </summary>
		public void SelectBlockDown() {
			View.ExecuteEditAction(new EditActions.SelectBlockDownAction());
		}

		/// <summary>
		/// Performs the SelectBlockLeft edit action.
		/// </summary>
		public void SelectBlockLeft() {
			View.ExecuteEditAction(new EditActions.SelectBlockLeftAction());
		}

		/// <summary>
		/// Performs the SelectBlockRight edit action.
		/// </summary>
		public void SelectBlockRight() {
			View.ExecuteEditAction(new EditActions.SelectBlockRightAction());
		}

		/// <summary>
		/// Performs the SelectBlockToNextWord edit action.
		/// </summary>
		public void SelectBlockToNextWord() {
			View.ExecuteEditAction(new EditActions.SelectBlockToNextWordAction());
		}

		/// <summary>
		/// Performs the SelectBlockToPreviousWord edit action.
		/// </summary>
		public void SelectBlockToPreviousWord() {
			View.ExecuteEditAction(new EditActions.SelectBlockToPreviousWordAction());
		}

		/// <summary>
		/// Performs the SelectBlockUp edit action.
		/// </summary>
		public void SelectBlockUp() {
			View.ExecuteEditAction(new EditActions.SelectBlockUpAction());
		}

		/// <summary>
		/// Performs the SelectDown edit action.
		/// </summary>
		public void SelectDown() {
			View.ExecuteEditAction(new EditActions.SelectDownAction());
		}

		/// <summary>
		/// Performs the SelectLeft edit action.
		/// </summary>
		public void SelectLeft() {
			View.ExecuteEditAction(new EditActions.SelectLeftAction());
		}

		/// <summary>
		/// Performs the SelectPageDown edit action.
		/// </summary>
		public void SelectPageDown() {
			View.ExecuteEditAction(new EditActions.SelectPageDownAction());
		}

		/// <summary>
		/// Performs the SelectPageUp edit action.
		/// </summary>
		public void SelectPageUp() {
			View.ExecuteEditAction(new EditActions.SelectPageUpAction());
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="offset">The offset to change to.</param>
		/// <param name="length">The length of the new range (can be 0).</param>
		public void SelectRange(int offset, int length) {
			SelectRange(new TextRange(offset, offset + length), selectionMode);
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="offset">The offset to change to.</param>
		/// <param name="length">The length of the new range (can be 0).</param>
		/// <param name="newMode">The new selection mode.</param>
		public void SelectRange(int offset, int length, SelectionModes newMode) {
			SelectRange(new TextRange(offset, offset + length), newMode);
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="newTextRange">The new range to select.</param>
		public void SelectRange(TextRange newTextRange) {
			SelectRange(newTextRange, selectionMode);
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="newTextRange">The new range to select.</param>
		/// <param name="newMode">The new selection mode.</param>
		public void SelectRange(TextRange newTextRange, SelectionModes newMode) {
			SelectRangeAndUpdateHorizontal(newTextRange, newMode, true);
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="newTextRange">The new range to select.</param>
		/// <param name="newMode">The new selection mode.</param>
		/// <param name="updatePreferredHorizontalLocation">A value indicating whether to update the preferred horizontal location.</param>
		public void SelectRangeAndUpdateHorizontal(TextRange newTextRange, SelectionModes newMode, bool updatePreferredHorizontalLocation) {
			ChangeSelection(newTextRange, newMode);
			if (updatePreferredHorizontalLocation) UpdatePreferredHorizontalLocation();
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="startPosition">The position to start the selection.</param>
		/// <param name="endPosition">The position to end the selection.</param>
		public void SelectRange(TextPosition startPosition, TextPosition endPosition) {
			SelectRange(new TextPositionRange(startPosition, endPosition), selectionMode);
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="positionRange">The range of positions to select.</param>
		public void SelectRange(TextPositionRange positionRange) {
			SelectRange(positionRange, selectionMode);
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="startPosition">The position to start the selection.</param>
		/// <param name="endPosition">The position to end the selection.</param>
		/// <param name="newMode">The new selection mode.</param>
		public void SelectRange(TextPosition startPosition, TextPosition endPosition, SelectionModes newMode) {
			SelectRange(new TextPositionRange(startPosition, endPosition), newMode);
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="positionRange">The range of positions to select.</param>
		/// <param name="newMode">The new selection mode.</param>
		public void SelectRange(TextPositionRange positionRange, SelectionModes newMode) {
			SelectRange(positionRange, newMode, true);
		}

		/// <summary>
		/// Selects a new range.
		/// </summary>
		/// <param name="positionRange">The range of positions to select.</param>
		/// <param name="newMode">The new selection mode.</param>
		/// <param name="updatePreferredHorizontalLocation">A value indicating whether to update the preferred horizontal location.</param>
		public void SelectRange(TextPositionRange positionRange, SelectionModes newMode, bool updatePreferredHorizontalLocation) {
			ChangeSelection(positionRange, newMode);
			if (updatePreferredHorizontalLocation) UpdatePreferredHorizontalLocation();
		}

		/// <summary>
		/// Performs the SelectRight edit action.
		/// </summary>
		public void SelectRight() {
			View.ExecuteEditAction(new EditActions.SelectRightAction());
		}

		/// <summary>
		/// Performs the SelectToDocumentEnd edit action.
		/// </summary>
		public void SelectToDocumentEnd() {
			View.ExecuteEditAction(new EditActions.SelectToDocumentEndAction());
		}

		/// <summary>
		/// Performs the SelectToDocumentStart edit action.
		/// </summary>
		public void SelectToDocumentStart() {
			View.ExecuteEditAction(new EditActions.SelectToDocumentStartAction());
		}

		/// <summary>
		/// Performs the SelectToLineEnd edit action.
		/// </summary>
		public void SelectToLineEnd() {
			View.ExecuteEditAction(new EditActions.SelectToLineEndAction());
		}

		/// <summary>
		/// Performs the SelectToLineStart edit action.
		/// </summary>
		public void SelectToLineStart() {
			View.ExecuteEditAction(new EditActions.SelectToLineStartAction());
		}

		/// <summary>
		/// Performs the SelectToLineStartAfterIndentation edit action.
		/// </summary>
		public void SelectToLineStartAfterIndentation() {
			View.ExecuteEditAction(new EditActions.SelectToLineStartAfterIndentationAction());
		}

		/// <summary>
		/// Performs the SelectToMatchingBracket edit action.
		/// </summary>
		public void SelectToMatchingBracket() {
			View.ExecuteEditAction(new EditActions.SelectToMatchingBracketAction());
		}

		/// <summary>
		/// Performs the SelectToNextWord edit action.
		/// </summary>
		public void SelectToNextWord() {
			View.ExecuteEditAction(new EditActions.SelectToNextWordAction());
		}

		/// <summary>
		/// Performs the SelectToPreviousWord edit action.
		/// </summary>
		public void SelectToPreviousWord() {
			View.ExecuteEditAction(new EditActions.SelectToPreviousWordAction());
		}

		/// <summary>
		/// Performs the SelectToVisibleBottom edit action.
		/// </summary>
		public void SelectToVisibleBottom() {
			View.ExecuteEditAction(new EditActions.SelectToVisibleBottomAction());
		}

		/// <summary>
		/// Performs the SelectToVisibleTop edit action.
		/// </summary>
		public void SelectToVisibleTop() {
			View.ExecuteEditAction(new EditActions.SelectToVisibleTopAction());
		}

		/// <summary>
		/// Performs the SelectUp edit action.
		/// </summary>
		public void SelectUp() {
			View.ExecuteEditAction(new EditActions.SelectUpAction());
		}

		/// <summary>
		/// Performs the SelectWord edit action.
		/// </summary>
		public void SelectWord() {
			View.ExecuteEditAction(new EditActions.SelectWordAction());
		}

		/// <summary>
		/// Gets the <see cref="TextSnapshotRange"/> of this selection.
		/// </summary>
		/// <value>The current text range.</value>
		public TextSnapshotRange SnapshotRange {
			get { return new TextSnapshotRange(View.CurrentSnapshot, textRange); }
		}

		/// <summary>
		/// Gets or sets the offset of the location where the selection begins.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// An offset value.
		/// </returns>
		public int StartOffset {
			set { SelectRange(new TextRange(value, value)); }
			get { return textRange.StartOffset; }
		}

		/// <summary>
		/// Gets or sets the <see cref="TextPosition"/> where the selection begins.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="TextPosition"/> object representing the selection start point.
		/// </returns>
		public TextPosition StartPosition {
			set { SelectRange(value, value, SelectionModes.ContinuousStream); }
			get { return OffsetToPosition(textRange.StartOffset, virtualLine, virtualColumn); }
		}

		/// <summary>
		/// Gets or sets the text range object that is the basis for this selection.
		/// </summary>
		/// <value></value>
		/// <returns>
		/// A <see cref="TextRange"/> object representing the entire selection extents.
		/// </returns>
		public TextRange TextRange {
			set { SelectRange(value); }
			get { return (TextRange)textRange.Clone(); }
		}
	}
}
