/*
 * Reports a SyntaxEditor to UI Automation as a text control that supports the MultipleView, Text
 * and Value patterns, all served by this one peer. Its views are identified by their
 * EditorViewPlacement values cast to int, and the editor's two split flags choose one of four
 * shared, precomputed view id arrays. The internal On/Raise methods are called with old and new
 * values and raise automation property-changed events only when the values differ. Text ranges are
 * wrapped in EditorTextRangeProvider instances bound to the owning editor, and value changes go
 * through the document when one exists.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Runtime.CompilerServices;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives;
using ITextRangeProvider = System.Windows.Automation.Provider.ITextRangeProvider;


namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Automation.Peers {
	/// <summary>
	/// Exposes <see cref="SyntaxEditor"/> types to UI Automation.
	/// </summary>
	public class SyntaxEditorAutomationPeer : System.Windows.Automation.Peers.FrameworkElementAutomationPeer, IMultipleViewProvider, ITextProvider, IValueProvider {
		/// <summary>
		/// Built once in the static constructor and handed out as they are, so every caller with
		/// the same split settings gets the same array instance.
		/// </summary>
		private static readonly int[] _viewIdsHorizontal;
		private static readonly int[] _viewIdsPrimaryOnly;
		private static readonly int[] _viewIdsStandard;
		private static readonly int[] _viewIdsVertical;

		/// <summary>
		/// Initializes a new instance of the <see cref="SyntaxEditorAutomationPeer"/> class.
		/// </summary>
		/// <param name="owner">The <see cref="SyntaxEditor"/> that is associated with this <see cref="SyntaxEditorAutomationPeer"/>.</param>
        public SyntaxEditorAutomationPeer(SyntaxEditor owner) : base(owner) {}

		/// <summary>
		/// Returns an array identifying the supported views.
		/// </summary>
		/// <param name="hasHorizontalSplit">If <c>true</c>, the control has a horizontal split; otherwise, <c>false</c>.</param>
		/// <param name="hasVerticalSplit">If <c>true</c>, the control has a vertical split; otherwise, <c>false</c>.</param>
		/// <returns>An array identifying the supported views.</returns>
        private static int[] GetViewIdsFromSplitSettings(bool hasHorizontalSplit, bool hasVerticalSplit) {
			// Maps the two split flags to a view set; for example, a horizontal split without a
			// vertical one yields _viewIdsHorizontal, which is {TopLeft, TopRight}.
			if (hasHorizontalSplit) {
				if (hasVerticalSplit) return _viewIdsStandard;
				else return _viewIdsHorizontal;
			}
			else {
				if (hasVerticalSplit) return _viewIdsVertical;
				else return _viewIdsPrimaryOnly;
			}
		}

		/// <summary>
		/// Notifies UI Automation of a change to <see cref="IMultipleViewProvider.CurrentView"/>.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal void RaiseCurrentViewChanged(IEditorView oldActiveView, IEditorView newActiveView) {
			// Reference equality covers both views being null, so no event is raised when nothing
			// changed.
			if (oldActiveView == newActiveView) return;

			// A missing view is reported as 0, the same value CurrentView returns when there is no
			// active view.
			RaisePropertyChangedEvent(
				MultipleViewPattern.CurrentViewProperty,
				oldActiveView != null ? (int)oldActiveView.Placement : 0,
				newActiveView != null ? (int)newActiveView.Placement : 0);
		}

		/// <summary>
		/// Notifies UI Automation of a change to <see cref="IValueProvider.IsReadOnly"/>.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnReadOnlyChanged(Boolean oldIsReadOnly, Boolean newIsReadOnly) {
			// Skipping equal values keeps automation clients from getting a change event for an
			// unchanged read-only state.
			if (oldIsReadOnly == newIsReadOnly) return;

			RaisePropertyChangedEvent(
				ValuePattern.IsReadOnlyProperty,
				oldIsReadOnly,
				newIsReadOnly);
		}

		/// <summary>
		/// Notifies UI Automation of a change to <see cref="IMultipleViewProvider.GetSupportedViews"/>.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnHorizontalSplitChanged(bool oldHasVerticalSplit, bool newHasVerticalSplit) {
			// The flags compared here are the vertical-split values, and the owner's current
			// horizontal-split state is held fixed while both arrays are computed.
			if (oldHasVerticalSplit == newHasVerticalSplit) return;

			// For example, with a horizontal split present and the vertical flag going from false
			// to true, oldArray is {TopLeft, TopRight} and newArray holds all four placements.
			int[] oldArray = GetViewIdsFromSplitSettings(((SyntaxEditor)Owner).HasHorizontalSplit, oldHasVerticalSplit);
			int[] newArray = GetViewIdsFromSplitSettings(((SyntaxEditor)Owner).HasHorizontalSplit, newHasVerticalSplit);

			RaisePropertyChangedEvent(MultipleViewPattern.SupportedViewsProperty, oldArray, newArray);
		}

		/// <summary>
		/// Notifies UI Automation of a change to <see cref="IMultipleViewProvider.GetSupportedViews"/>.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        internal void OnVerticalSplitChanged(bool oldHasHorizontalSplit, bool newHasHorizontalSplit) {
			// The roles are swapped from the method above: old and new horizontal-split flags are
			// compared, and the owner's current vertical-split state is held fixed.
			if (oldHasHorizontalSplit == newHasHorizontalSplit) return;

			int[] oldArray = GetViewIdsFromSplitSettings(oldHasHorizontalSplit, ((SyntaxEditor)Owner).HasVerticalSplit);
			int[] newArray = GetViewIdsFromSplitSettings(newHasHorizontalSplit, ((SyntaxEditor)Owner).HasVerticalSplit);

			RaisePropertyChangedEvent(MultipleViewPattern.SupportedViewsProperty, oldArray, newArray);
		}

		/// <summary>
		/// Gets the control type of the <see cref="SyntaxEditor"/> that is associated with this <see cref="SyntaxEditorAutomationPeer"/>.
		/// </summary>
		/// <returns>A <see cref="AutomationControlType"/> enum.</returns>
		protected override AutomationControlType GetAutomationControlTypeCore() {
			// Reported as Text so that clients look for the Text and Value patterns on this
			// element.
			return AutomationControlType.Text;
		}

		/// <summary>
		/// Gets the string that describes the name of the element that is associated with this <see cref="SyntaxEditorAutomationPeer"/>.
		/// </summary>
		/// <returns>The type of the <see cref="SyntaxEditor"/>.</returns>
		protected override string GetClassNameCore() {
			return Owner.GetType().Name;
		}

		/// <summary>
		/// Retrieves the object that supports the specified control pattern.
		/// </summary>
		/// <param name="patternInterface">One of the enumeration values.</param>
		/// <returns>
		/// If <paramref name="patternInterface"/> is MultipleView, Text, or Value, the object is returned. Otherwise null is returned.
		/// </returns>
		public override object GetPattern(PatternInterface patternInterface) {
			// The peer implements all three supported patterns itself; any other pattern gets
			// null.
			if (PatternInterface.MultipleView == patternInterface) return this;
			if (PatternInterface.Text == patternInterface) return this;
			if (PatternInterface.Value == patternInterface) return this;

			return null;
		}

		#region IMultipleViewProvider Implementation

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		int IMultipleViewProvider.CurrentView {
			get {
				// Gives the active view's placement as the view id, or 0 when no view is active.
				IEditorView view = ((SyntaxEditor)Owner).ActiveView;
				return (view != null ? (int)view.Placement : 0);
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		int[] IMultipleViewProvider.GetSupportedViews() {
			SyntaxEditor editor = (SyntaxEditor)Owner;

			// Reads the live split flags on each call, so the result follows the editor's current
			// layout.
			return GetViewIdsFromSplitSettings(editor.HasHorizontalSplit, editor.HasVerticalSplit);
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		string IMultipleViewProvider.GetViewName(int viewId) {
			SyntaxEditor editor = (SyntaxEditor)Owner;

			// Views of both splits
			if (editor.HasHorizontalSplit && editor.HasVerticalSplit) {
				// With both splits every view has its own case; any other id, TopLeft included,
				// falls through to the shared return below.
				switch (viewId) {
					case (int)EditorViewPlacement.TopRight:
						return "";
					case (int)EditorViewPlacement.BottomLeft:
						return "";
					case (int)EditorViewPlacement.BottomRight:
						return "";
				}

				return "";
			}

			// Horizontal views
			if (editor.HasHorizontalSplit) {
				// With only a horizontal split, TopRight gets its own branch and every other id
				// takes the fallback.
				if (viewId == (int)EditorViewPlacement.TopRight) 
					return "";

				return "";
			}

			// Vertical views
			if (editor.HasVerticalSplit) {
				if (viewId == (int)EditorViewPlacement.BottomLeft)
					return "";

				return "";
			}
            
			// Primary view
			return "";
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IMultipleViewProvider.SetCurrentView(int viewId) {
			IEditorView view;

			// An id that is not a defined EditorViewPlacement throws ArgumentException before the
			// editor is asked for a view.
			if (Enum.IsDefined(typeof(EditorViewPlacement), viewId))
				view = ((SyntaxEditor)Owner).GetView((EditorViewPlacement)viewId);
			else
				throw new ArgumentException("");

			// GetView can return null for a defined placement, such as a pane that the current
			// split layout does not show, and then the call does nothing.
			if (view == null) return;

			view.Activate();
		}

		#endregion

		#region ITextProvider Implementation

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ITextRangeProvider ITextProvider.DocumentRange {
			get {
				SyntaxEditor editor = (SyntaxEditor)Owner;
                // Covers the whole current snapshot; with no document the property returns null
                // rather than an empty range.
                return (editor.Document != null ? new EditorTextRangeProvider(editor, editor.Document.CurrentSnapshot.TextRange) : null);
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        ITextRangeProvider[] ITextProvider.GetSelection() {
		    // Without an active view there is no selection to report, so this stays null and leads
		    // to the empty result below.
		    TextRange[] selectedTextRanges = (((SyntaxEditor)Owner).ActiveView != null ? ((SyntaxEditor)Owner).ActiveView.Selection.GetTextRanges() : null);
		    // UI Automation gets an empty array, not null, when nothing is selected.
		    if ((selectedTextRanges == null) || (selectedTextRanges.Length == 0)) return new ITextRangeProvider[0];

		    SyntaxEditor editor = (SyntaxEditor)Owner;
		    var resultTextRangeProviders = new ITextRangeProvider[selectedTextRanges.Length];
		    for (int index = 0; index < selectedTextRanges.Length; index++)
		        resultTextRangeProviders[index] = new EditorTextRangeProvider(editor, selectedTextRanges[index]);
		    return resultTextRangeProviders;
		}

	    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        ITextRangeProvider[] ITextProvider.GetVisibleRanges() {
		    // A null active view counts as zero visible lines, which returns an empty array.
		    int viewLineCount = (((SyntaxEditor)Owner).ActiveView != null ? ((SyntaxEditor)Owner).ActiveView.VisibleViewLines.Count : 0);
		    if (viewLineCount == 0) return new ITextRangeProvider[0];

		    SyntaxEditor editor = (SyntaxEditor)Owner;
		    var resultTextRangeProviders = new ITextRangeProvider[viewLineCount];
		    for (int index = 0; index < viewLineCount; index++) {
		        // Each visible view line becomes its own range, so the result has exactly one
		        // provider per line, in the view's line order.
		        IEditorViewLine viewLine = ((SyntaxEditor)Owner).ActiveView.VisibleViewLines[index];
		        resultTextRangeProviders[index] = new EditorTextRangeProvider(editor, viewLine.TextRange);
		    }
		    return resultTextRangeProviders;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ITextRangeProvider ITextProvider.RangeFromChild(IRawElementProviderSimple childElement) {
			return null;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		ITextRangeProvider ITextProvider.RangeFromPoint(Point screenLocation) {
			SyntaxEditor editor = (SyntaxEditor)Owner;
			if (editor.ActiveView != null) {
				// BestFit asks the view to resolve a point that may fall outside any character to
				// the nearest text position.
				TextPosition textPosition = editor.ActiveView.LocationToPosition(screenLocation, LocationToPositionAlgorithm.BestFit);
				int textOffset = editor.ActiveView.PositionToOffset(textPosition);
				// The result is a zero-length range at the resolved offset, which acts as an
				// insertion point rather than a selection.
				return new EditorTextRangeProvider(editor, TextRange.FromSpan(textOffset, 0));
			}
			
			return null;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        SupportedTextSelection ITextProvider.SupportedTextSelection => SupportedTextSelection.Single;
	    #endregion

		#region IValueProvider Implementation

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		bool IValueProvider.IsReadOnly {
			get {
				SyntaxEditor editor = (SyntaxEditor)Owner;
				return editor.IsDocumentReadOnly;
			}
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		void IValueProvider.SetValue(string value) {
			// The enabled check comes before argument validation, so a disabled editor throws
			// ElementNotEnabledException even when value is null.
			if (!IsEnabled()) throw new ElementNotEnabledException();

			if (value == null) throw new ArgumentNullException("value");

			SyntaxEditor editor = (SyntaxEditor)Owner;

			// Going through the document records the change as typing; the Text property is used
			// only when no document is attached.
			if (editor.Document != null)
				editor.Document.SetText(TextChangeTypes.Typing, value);
			else
				editor.Text = value;
		}

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
		string IValueProvider.Value {
			get {
				SyntaxEditor editor = (SyntaxEditor)Owner;

				// Returns the editor's whole text, matching what SetValue replaces.
				return editor.Text;
			}
		}

		#endregion

		/// <summary>
		/// Fills the four view id arrays; each array starts with TopLeft, so the primary view is
		/// listed first in every layout.
		/// </summary>
		static SyntaxEditorAutomationPeer() {
			_viewIdsHorizontal = new[] { 
				(int)EditorViewPlacement.TopLeft,
				(int)EditorViewPlacement.TopRight
			};

			_viewIdsPrimaryOnly = new[] {
				(int)EditorViewPlacement.TopLeft
			};

			_viewIdsStandard = new[] {
				(int)EditorViewPlacement.TopLeft,
				(int)EditorViewPlacement.TopRight,
				(int)EditorViewPlacement.BottomLeft,
				(int)EditorViewPlacement.BottomRight
			};

			_viewIdsVertical = new[] { 
				(int)EditorViewPlacement.TopLeft,
				(int)EditorViewPlacement.BottomLeft
			};
		}

	}

}
