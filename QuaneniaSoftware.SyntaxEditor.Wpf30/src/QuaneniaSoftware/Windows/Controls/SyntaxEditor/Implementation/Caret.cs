using System;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Windows.Controls.SyntaxEditor.Highlighting;
using QuaneniaSoftware.Products.SyntaxEditor;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Implementation {

	/// <summary>
	/// Represents a caret within a <see cref="SyntaxEditor"/>.
	/// </summary>
	internal class Caret : ICaret {

		private int					blinkInterval					= 500;
		private byte				insertWidth						= 1;

		private CaretStyle			insertStyle;
		private bool				isVisible;
		private CaretStyle			overwriteStyle					= CaretStyle.Block;
		private byte				overwriteWidth					= 1;
		private SyntaxEditor		syntaxEditor;					// A reference to the "parent" syntax editor

		private bool				suspended						= false;

		private EventHandler		visibilityChanged;
		private EventHandler		blinked;

		/// <summary>
		/// Adds a handler that is called when the visibility of the <see cref="Caret"/> has been changed.
		/// </summary>
		/// <param name="handler">The handler to add.</param>
		internal void AddVisibilityChanged(EventHandler handler) {
			visibilityChanged += handler;
		}

		/// <summary>
		/// Removes a handler that is called when the visibility of the <see cref="Caret"/> has been changed.
		/// </summary>
		/// <param name="handler">The handler to remove.</param>
		internal void RemoveVisibilityChanged(EventHandler handler) {
			visibilityChanged -= handler;
		}

		/// <summary>
		/// Adds a handler that is called when the caret blinking has been resumed.
		/// </summary>
		/// <param name="handler">The handler to add.</param>
		internal void AddBlinked(EventHandler handler) {
			blinked += handler;
		}

		/// <summary>
		/// Removes a handler that is called when the caret blinking has been resumed.
		/// </summary>
		/// <param name="handler">The handler to remove.</param>
		internal void RemoveBlinked(EventHandler handler) {
			blinked -= handler;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Caret"/> class.
		/// </summary>
		/// <param name="syntaxEditor">The <see cref="SyntaxEditor"/> reference.</param>
		internal Caret(SyntaxEditor syntaxEditor) {
			this.syntaxEditor = syntaxEditor;
		}

		/// <summary>
		/// Notifies the visibility change handlers.
		/// </summary>
		/// <param name="e">An <b>EventArgs</b> that contains the event data.</param>
		private void OnVisibilityChanged(EventArgs e) {
			if (visibilityChanged != null)
				visibilityChanged(this, e);
		}

		/// <summary>
		/// Notifies the blink handlers.
		/// </summary>
		/// <param name="e">An <b>EventArgs</b> that contains the event data.</param>
		private void OnBlinked(EventArgs e) {
			if (blinked != null)
				blinked(this, e);
		}

		/// <summary>
		/// Controls the blinking behavior.
		/// </summary>
		/// <param name="timer">The timer being used.</param>
		internal void Tick(UniversalTimer timer) {
			if (suspended) {
				// Clear the suspended state
				suspended = false;
				timer.Change(0);
				return;
			}

			// Toggle the visibility
			IsVisible = !IsVisible;

			// Set callback time
			if (blinkInterval > 0)
				timer.Change(0, blinkInterval);
		}
		
		/// <summary>
		/// Resumes the caret blinking and removes any suspended state.
		/// </summary>
		private void ResumeBlinkingCore() {
			suspended = false;
			OnBlinked(EventArgs.Empty);
		}

		/// <summary>
		/// Gets or sets the interval of blinking in milliseconds.
		/// </summary>
		public int BlinkInterval {
			get { return blinkInterval; }
			set {
				if (blinkInterval != value) {
					// Set the value
					blinkInterval = value;

					// Resume the caret blinking
					ResumeBlinking();
				}
			}
		}

		/// <summary>
		/// Gets the caret character column.
		/// </summary>
		/// <remarks>This value is zero-based.</remarks>
		public int CharacterColumn {
			get { return syntaxEditor.ActiveView.GetCharacterColumn(this.Position); }
		}

		/// <summary>
		/// Gets the caret character column as displayed to the user - this value is one-based.
		/// </summary>
		public int DisplayCharacterColumn {
			get { return this.CharacterColumn + 1; }
		}

		/// <summary>
		/// Gets the caret position in <see cref="TextPosition"/> structure as displayed to the user - these values are one-based.
		/// </summary>
		public TextPosition DisplayPosition {
			get {
				TextPosition position = this.Position;
				return new TextPosition(position.Line + 1, position.Character + 1);
			}
		}

		/// <summary>
		/// Gets or sets a <see cref="CaretStyle"/> to use when inserting text.
		/// </summary>
		public CaretStyle InsertStyle {
			get { return this.insertStyle; }
			set {
				// Suspend the blinking
				this.SuspendBlinking(false);

				// Set the style
				this.insertStyle = value;

				// Resume the caret blinking
				this.ResumeBlinking();
			}
		}

		/// <summary>
		/// Gets or sets the width, in pixels, of the caret when inserting text.
		/// </summary>
		public int InsertWidth {
			get { return this.insertWidth; }
			set {
				if ((value <= 0) || (value > 8)) throw new ArgumentOutOfRangeException("value", SR.GetString(SRName.ExInvalidCaretWidth));

				// Suspend the blinking
				this.SuspendBlinking(false);

				// Set the type
				this.insertWidth = (byte)value;

				// Resume the caret blinking
				this.ResumeBlinking();
			}
		}

		/// <summary>
		/// Gets a boolean value indicating whether the <see cref="Caret"/> is visible.
		/// </summary>
		/// <remarks>This value is set by the caret blinking code.</remarks>
		public bool IsVisible {
			get { return this.isVisible; }
			internal set {
				this.isVisible = value;
				this.OnVisibilityChanged(EventArgs.Empty);
			}
		}

		/// <summary>
		/// Gets or sets the offset of the caret.
		/// </summary>
		public int Offset {
			get { return syntaxEditor.ActiveView.Selection.EndOffset; }
			set { syntaxEditor.ActiveView.Selection.StartOffset = value; }
		}

		/// <summary>
		/// Gets or sets a <see cref="CaretStyle"/> to use when overwriting text.
		/// </summary>
		public CaretStyle OverwriteStyle {
			get { return this.overwriteStyle; }
			set {
				// Suspend the blinking
				this.SuspendBlinking(false);

				// Set the style
				this.overwriteStyle = value;

				// Resume the caret blinking
				this.ResumeBlinking();
			}
		}

		/// <summary>
		/// Gets or sets the width, in pixels, of the caret when overwriting text.
		/// </summary>
		public int OverwriteWidth {
			get { return this.overwriteWidth; }
			set {
				if ((value <= 0) || (value > 8)) throw new ArgumentOutOfRangeException("value", SR.GetString(SRName.ExInvalidCaretWidth));

				// Suspend the blinking
				this.SuspendBlinking(false);

				// Set the type
				this.overwriteWidth = (byte)value;

				// Resume the caret blinking
				this.ResumeBlinking();
			}
		}

		/// <summary>
		/// Gets the caret position in <see cref="TextPosition"/> structure.
		/// </summary>
		public TextPosition Position {
			get { return syntaxEditor.ActiveView.Selection.EndPosition; }
			set { syntaxEditor.ActiveView.Selection.StartPosition = value; }
		}

		/// <summary>
		/// Resumes the caret blinking and removes any suspended state.
		/// </summary>
		public void ResumeBlinking() {
			// Reset the blink time
			IsVisible = true;
			ResumeBlinkingCore();
		}

		/// <summary>
		/// Suspends the caret blinking, leaving it in the visible state.
		/// </summary>
		public void SuspendBlinking(bool show) {
			// Set suspended state
			suspended = true;

			// Show or hide the caret
			IsVisible = show;
		}

	}

}
