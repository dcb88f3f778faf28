namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.Primitives {

	using QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt;
	using System;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Input;

	/// <summary>
	/// Represents the UI for a quick info overlay.
	/// </summary>
	[DesignTimeVisible(false)]
	[SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Intelli")]
	public class IntelliPromptQuickInfo : Control {

		private IQuickInfoSession session;

		/// <summary>
		/// Static constructor
		/// </summary>
		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline")]
		static IntelliPromptQuickInfo() {
			IsTabStopProperty.OverrideMetadata(typeof(IntelliPromptQuickInfo), new FrameworkPropertyMetadata(false));
			FocusManager.IsFocusScopeProperty.OverrideMetadata(typeof(IntelliPromptQuickInfo), new FrameworkPropertyMetadata(true));
			DefaultStyleKeyProperty.OverrideMetadata(typeof(IntelliPromptQuickInfo), new FrameworkPropertyMetadata(typeof(IntelliPromptQuickInfo)));
			FocusableProperty.OverrideMetadata(typeof(IntelliPromptQuickInfo), new FrameworkPropertyMetadata(false));
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="IntelliPromptQuickInfo"/> class.
		/// </summary>
		/// <param name="session">The <see cref="IQuickInfoSession"/> this quick info is associated with.</param>
		public IntelliPromptQuickInfo(IQuickInfoSession session) {
			if (session == null) throw new ArgumentNullException("_session");

			Session = session;
		}

		/// <summary>
		/// Invoked when an unhandled PreviewMouseUp routed event reaches this element.
		/// </summary>
		/// <param name="e">Event data for the event.</param>
		protected override void OnPreviewMouseUp(MouseButtonEventArgs e) {
			base.OnPreviewMouseUp(e);
			
			if (!IsKeyboardFocusWithin)
				return;

			if (Session.View == null)
				return;

			Session.View.Focus();
		}

		/// <summary>
		/// Gets or sets the <see cref="IQuickInfoSession"/> that is displaying this UI.
		/// </summary>
		/// <value>The <see cref="IQuickInfoSession"/> displaying this UI.</value>
		public IQuickInfoSession Session {
			get { return session; }
			private set { session = value; }
		}

	}

}
