using System;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.TextFormatting;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {
	#region EditorViewLine

	/// <summary>
	/// Implements the visual representation of a line.
	/// </summary>
	internal class EditorViewLine : TextViewLine, IEditorViewLine {

		private TextViewLineVisibility visibility;

		#region Constructor
		/// <summary>
		/// Initializes a new instance of the EditorViewLine class.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that owns this line.</param>
		/// <param name="layout">The <see cref="TextViewLineLayout"/> to initialize the instance with.</param>
		public EditorViewLine(IEditorView view, TextViewLineLayout layout) : base(view, layout) {}
		#endregion
		
		#region SetVisibility
		/// <summary>
		/// Sets the visibility.
		/// </summary>
		/// <param name="value">The new visibility.</param>
		internal void SetVisibility(TextViewLineVisibility value) {
			visibility = value;
		}
		#endregion
		
		#region IsVirtualCharacter
		/// <summary>
		/// Gets whether the character at the specified index is a virtual character and need not be visible.
		/// </summary>
		/// <param name="characterIndex">The character index.</param>
		/// <param name="lineTerminatorsAreVirtual">Whether line terminators are virtual characters and need not be visible.</param>
		/// <returns>
		/// <c>True</c> if the character is virtual; otherwise, <c>false</c>.
		/// </returns>
		public bool IsVirtualCharacter(int characterIndex, bool lineTerminatorsAreVirtual) {
			// Need to handle case when the line terminators should be virtual whether or not they exist (VirtualSpace)
			return (characterIndex > CharacterCount - (lineTerminatorsAreVirtual ? 1 : 0));
		}
		#endregion
		
		#region IsVirtualLine
		/// <summary>
		/// Gets whether this is a virtual line and doesn't represent a line of text in the document.
		/// </summary>
		/// <value>
		/// <c>True</c> if this is a virtual line; otherwise, <c>false</c>.
		/// </value>
		public bool IsVirtualLine {
			get { return false; }
		}
		#endregion
		
		#region LocationToCharacterIndex
		/// <summary>
		/// Attempts to find the index of the character at the specified x-coordinate location within the line.
		/// The x-coordinate should be relative to the start of the line.
		/// </summary>
		/// <param name="x">The x-coordinate location to examine.</param>
		/// <param name="algorithm">The <see cref="LocationToPositionAlgorithm"/> to use when determining the character index.</param>
		/// <returns>The index of the character at the specified location.</returns>
		public int LocationToCharacterIndex(double x, LocationToPositionAlgorithm algorithm) {
			return Layout.GetOffsetAtLocation(x, algorithm);
		}
		#endregion
		
		#region LocationToOffset
		/// <summary>
		/// Attempts to find the character with the <see cref="ITextSnapshot"/> at the specified x-coordinate location within the line.
		/// The x-coordinate should be relative to the start of the line.
		/// </summary>
		/// <param name="x">The x-coordinate location to examine.</param>
		/// <param name="algorithm">The <see cref="LocationToPositionAlgorithm"/> to use when determining the character index.</param>
		/// <returns>The index of the character in the <see cref="ITextSnapshot"/> at the specified location.</returns>
		public int LocationToOffset(double x, LocationToPositionAlgorithm algorithm) {
			return Layout.GetClampedOffsetAtLocation(x, algorithm);
		}
		#endregion
		
		#region LocationToPosition(x, algorithm)
		/// <summary>
		/// Attempts to find the <see cref="TextPosition"/> at the specified x-coordinate location within the line.
		/// The x-coordinate should be relative to the start of the line.
		/// </summary>
		/// <param name="x">The x-coordinate location to examine.</param>
		/// <param name="algorithm">The <see cref="LocationToPositionAlgorithm"/> to use when determining the character index.</param>
		/// <returns>The <see cref="TextPosition"/> for the specified location.</returns>
		public TextPosition LocationToPosition(double x, LocationToPositionAlgorithm algorithm) {
			return this.LocationToPosition(x, algorithm, false);
		}
		#endregion
		
		#region LocationToPosition(x, algorithm, forceVirtualSpace)
		/// <summary>
		/// Attempts to find the <see cref="TextPosition"/> at the specified x-coordinate location within the line.
		/// The x-coordinate should be relative to the start of the line.
		/// </summary>
		/// <param name="x">The x-coordinate location to examine.</param>
		/// <param name="algorithm">The <see cref="LocationToPositionAlgorithm"/> to use when determining the character index.</param>
		/// <param name="forceVirtualSpace">
		/// <c>True</c> to force production of a virtual space position even if virtual space is disabled.
		/// This value does nothing if the operation doesn't allow a position past the end of the text line.
		/// </param>
		/// <returns>The <see cref="TextPosition"/> for the specified location.</returns>
		public TextPosition LocationToPosition(double x, LocationToPositionAlgorithm algorithm, bool forceVirtualSpace) {
			return Layout.GetTextPosition(View, x, algorithm, forceVirtualSpace);
		}
		#endregion

		#region NextLine
		/// <summary>
		/// Gets the next line.
		/// </summary>
		/// <value>The next line.</value>
		public IEditorViewLine NextLine {
			get { return (IEditorViewLine)View.GetViewLine(this, 1); }
		}
		#endregion
		
		#region PreviousLine
		/// <summary>
		/// Gets the previous line.
		/// </summary>
		/// <value>The previous line.</value>
		public IEditorViewLine PreviousLine {
			get { return (IEditorViewLine)View.GetViewLine(this, -1); }
		}
		#endregion

		#region TabStopLevel
		/// <summary>
		/// Gets or sets the tab stop level (zero-based) this line currently is using.
		/// </summary>
		/// <value>The tab stop level.</value>
		public int TabStopLevel {
			get {
				int tabSize = Math.Max(1, this.View.SyntaxEditor.Document.TabSize);
				return this.IndentAmount / tabSize;
			}
			set {
				// Sanitize
				int indentLevel = Math.Max(0, value);

			    // Determine how to indent
				string indentText;
				if (this.View.SyntaxEditor.Document.AutoConvertTabsToSpaces)
					indentText = new string(' ', this.View.SyntaxEditor.Document.TabSize * indentLevel);
				else
					indentText = new string('\t', indentLevel);

				// Replace indentation
				ITextChange textChange = this.View.CurrentSnapshot.CreateTextChange(TextChangeTypes.AutoIndent, new EditorViewTextChangeOptions(this.View) { RetainSelection = true });
				textChange.ReplaceText(new QuaneniaSoftware.Text.TextRange(this.StartOffset, this.FirstNonWhitespaceOffset), indentText);
				textChange.Apply();
			}
		}
		#endregion

		#region ToString
		/// <summary>
		/// Returns a <see cref="String"/> that represents the current <see cref="Object"/>.
		/// </summary>
		/// <returns>A <see cref="String"/> that represents the current <see cref="Object"/>.</returns>
		public override string ToString() {
			return String.Format(CultureInfo.CurrentCulture, "EditorViewLine {{{0}}}", this.TextRange);
		}
		#endregion
		
		#region View
		/// <summary>
		/// Gets the <see cref="IEditorView"/> that owns this instance.
		/// </summary>
		/// <value>The owning <see cref="IEditorView"/>.</value>
		public IEditorView View {
			get { return this.ViewCore as IEditorView; }
		}
		#endregion

		#region Visibility
		/// <summary>
		/// Gets whether the line is partially of fully visible.
		/// </summary>
		/// <value>The visibility.</value>
		public override TextViewLineVisibility Visibility {
			get { return this.visibility; }
		}
		#endregion

	}
	
	#endregion

}
