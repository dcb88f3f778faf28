namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation {

	using QuaneniaSoftware.Text.Utility;
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Input;

	/// <remarks>
	/// This class is intended to be subclassed in order to provide custom quick info support.
	/// </remarks>
	public abstract class QuickInfoProviderBase : IQuickInfoProvider {

		private string key;
		private bool canTrackMouse = true;
		private IEnumerable<Ordering> orderings;
		private IIntelliPromptSessionType quickInfoSessionType = IntelliPromptSessionTypes.QuickInfo;

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickInfoProviderBase"/> class.
		/// </summary>
		protected QuickInfoProviderBase()
			: this(System.Guid.NewGuid().ToString(), null) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickInfoProviderBase"/> class.
		/// </summary>
		/// <param name="key">A key to uniquely identify a language.</param>
		protected QuickInfoProviderBase(string key)
			: this(key, null) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="QuickInfoProviderBase"/> class.
		/// </summary>
		/// <param name="key">A key to uniquely identify a language.</param>
		/// <param name="orderings">An <see cref="IEnumerable{T}"/> containing the set of orderings relative to other language services.</param>
		protected QuickInfoProviderBase(string key, params Ordering[] orderings) {
			if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
			this.Key = key;
			this.Orderings = orderings;
		}
	
		#region IEditorViewMouseInputEventSink Implementation

		/// <summary>
		/// Processes a <see cref="UIElement.PreviewMouseDown"/> or <see cref="UIElement.MouseDown"/> event routed through a view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that received the event.</param>
		/// <param name="e">A <see cref="MouseButtonEventArgs"/> that contains the event data.</param>
		void IEditorViewMouseInputEventSink.NotifyMouseDown(IEditorView view, MouseButtonEventArgs e) {
		}

		/// <summary>
		/// Processes a <see cref="UIElement.MouseEnter"/> event routed through a view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that received the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		void IEditorViewMouseInputEventSink.NotifyMouseEnter(IEditorView view, MouseEventArgs e) {
		}

		/// <summary>
		/// Processes a MouseHover event routed through a view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that received the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		void IEditorViewMouseInputEventSink.NotifyMouseHover(IEditorView view, MouseEventArgs e) {
			this.NotifyMouseHover(view, e);
		}

		/// <summary>
		/// Processes a <see cref="UIElement.MouseLeave"/> event routed through a view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that received the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		void IEditorViewMouseInputEventSink.NotifyMouseLeave(IEditorView view, MouseEventArgs e) {
			this.NotifyMouseMove(view, e);
		}

		/// <summary>
		/// Processes a <see cref="UIElement.MouseMove"/> event routed through a view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that received the event.</param>
		/// <param name="e">A <see cref="MouseEventArgs"/> that contains the event data.</param>
		void IEditorViewMouseInputEventSink.NotifyMouseMove(IEditorView view, MouseEventArgs e) {
			this.NotifyMouseMove(view, e);
		}

		/// <summary>
		/// Processes a <see cref="UIElement.PreviewMouseUp"/> or <see cref="UIElement.MouseUp"/> event routed through a view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that received the event.</param>
		/// <param name="e">A <see cref="MouseButtonEventArgs"/> that contains the event data.</param>
		void IEditorViewMouseInputEventSink.NotifyMouseUp(IEditorView view, MouseButtonEventArgs e) {
		}

		/// <summary>
		/// Processes a <see cref="UIElement.MouseWheel"/> event routed through a view.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> that received the event.</param>
		/// <param name="e">A <see cref="MouseWheelEventArgs"/> that contains the event data.</param>
		void IEditorViewMouseInputEventSink.NotifyMouseWheel(IEditorView view, MouseWheelEventArgs e) {
		}

		private void CloseSessionsForContext(IEditorView editorView, object source) {
			if (source == null)
				return;

			if ((this.ContextTypes != null) && (editorView.SyntaxEditor != null) && (editorView.SyntaxEditor.IntelliPrompt != null)) {
				foreach (Type contextType in this.ContextTypes) {
					if (source.GetType() == contextType) {
						this.canTrackMouse = true;
						editorView.SyntaxEditor.IntelliPrompt.CloseSessions(this.quickInfoSessionType);
						break;
					}
				}
			}
		}

		private IQuickInfoSession GetActiveSession(IEditorView editorView) {
			if ((editorView.SyntaxEditor != null) && (editorView.SyntaxEditor.IntelliPrompt != null))
				return editorView.SyntaxEditor.IntelliPrompt.Sessions[this.quickInfoSessionType] as IQuickInfoSession;
			return null;
		}

		private bool IsSessionForContext(IEditorView editorView, object context) {
			IQuickInfoSession session = this.GetActiveSession(editorView);
			if ((session != null) && (session.Context != null))
				return session.Context.Equals(context);
			return false;
		}

		private void NotifyMouseHover(IEditorView editorView, MouseEventArgs e) {
			IQuickInfoSession activeSession = this.GetActiveSession(editorView);
			if (activeSession == null)
				this.canTrackMouse = true;

			if ((!this.canTrackMouse) || (editorView.SyntaxEditor == null))
				return;

			if ((e.LeftButton != MouseButtonState.Released) || (e.RightButton != MouseButtonState.Released) || (e.MiddleButton != MouseButtonState.Released) || (e.XButton1 != MouseButtonState.Released) || (e.XButton2 != MouseButtonState.Released))
				return;

			IHitTestResult hitTestResult = editorView.SyntaxEditor.HitTest(e.GetPosition(editorView.SyntaxEditor));
			object context = (hitTestResult != null ? this.GetContext(hitTestResult) : null);

			if (context != null) {
				if (!this.IsSessionForContext(editorView, context))
					this.RequestSession(editorView, context, true);
			}
			else if (activeSession != null) {
				this.CloseSessionsForContext(editorView, activeSession.Context);
			}
		}

		private void NotifyMouseMove(IEditorView editorView, MouseEventArgs e) {
			IQuickInfoSession activeSession = this.GetActiveSession(editorView);
			if (activeSession == null) {
				this.canTrackMouse = true;
				return;
			}

			if ((!this.canTrackMouse) || (editorView.SyntaxEditor == null))
				return;

			IHitTestResult hitTestResult = editorView.SyntaxEditor.HitTest(e.GetPosition(editorView.SyntaxEditor));
			if (hitTestResult != null) {
				object context = this.GetContext(hitTestResult);
				if ((context != null) && (this.IsSessionForContext(editorView, context)))
					return;
			}

			this.CloseSessionsForContext(editorView, activeSession.Context);
		}

		#endregion

		/// <summary>
		/// Gets the context at the specified hit test.
		/// </summary>
		/// <param name="hitTestResult">An <see cref="IHitTestResult"/> that represents the current hit test.</param>
		/// <returns>A token that represents the context or <c>null</c>.</returns>
		public virtual object GetContext(IHitTestResult hitTestResult) {
			if ((hitTestResult.View != null) && (hitTestResult.Type == HitTestResultType.ViewTextAreaOverCharacter)) {
				return this.GetContext(hitTestResult.View, hitTestResult.Offset);
			}
			return null;
		}

		/// <summary>
		/// Gets the <see cref="Type"/> instances that represent valid contexts for this provider.
		/// </summary>
		/// <value>An <see cref="IEnumerable{T}"/> containing <see cref="Type"/> instances.</value>
		protected abstract IEnumerable<Type> ContextTypes { get; }

		/// <summary>
		/// Gets the key that identifies a quick info provider.
		/// </summary>
		/// <value>The key as a <see cref="String"/>.</value>
		public string Key {
			get { return this.key; }
			private set { this.key = value; }
		}

		/// <summary>
		/// Gets an <see cref="IEnumerable{T}"/> containing the set of key-based orderings relative to other quick info providers.
		/// </summary>
		/// <value>An <see cref="IEnumerable{T}"/>.</value>
		public IEnumerable<Ordering> Orderings {
			get { return this.orderings; }
			private set { this.orderings = value; }
		}

		/// <summary>
		/// Returns the context at the specified offset.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> interface for the view that's currently active.</param>
		/// <param name="offset">The offset at which the mouse is currently hovering.</param>
		/// <returns>A token that represents the context or <c>null</c>.</returns>
		public abstract object GetContext(IEditorView view, int offset);

		/// <summary>
		/// Requests a session for the specified context at the current mouse position.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> interface for the view that's currently active.</param>
		/// <param name="context">The session context.</param>
		/// <param name="canTrackMouse"><c>true</c> if the session should be allowed to hide when the mouse is moved from the current context.</param>
		/// <returns><c>true</c> if the session quick info was handled.</returns>
		public bool RequestSession(IEditorView view, object context, bool canTrackMouse) {
			this.canTrackMouse = canTrackMouse;
			return this.RequestSession(view, context);
		}

		/// <summary>
		/// Requests a session for the specified context.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> interface for the view that's currently active.</param>
		/// <param name="context">The session context.</param>
		/// <returns><c>true</c> if the session was provided; otherwise <c>false</c>.</returns>
		protected abstract bool RequestSession(IEditorView view, object context);

	}

}
