namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation {
	using QuaneniaSoftware.Text;
	using System;
	using System.Collections.Generic;
	using QuaneniaSoftware.Text.Tagging;

	/// <summary>
	/// Represents a provider for quick info popups that display collapsed region contents. 
	/// </summary>
	public class CollapsedRegionQuickInfoProvider : QuickInfoProviderBase {

		private int embedIndex;

		private class CollapsedRegionContext {
			public TagSnapshotRange<IIntraTextSpacerTag> RegionTag;

			public override bool Equals(object obj) {
				CollapsedRegionContext objectHtmlBlockRange = obj as CollapsedRegionContext;
				if (objectHtmlBlockRange != null)
					return objectHtmlBlockRange.RegionTag.Equals(this.RegionTag);
				return false;
			}

			public override int GetHashCode() {
				return this.RegionTag.GetHashCode();
			}
		}

		/// <summary>
		/// Gets the <see cref="Type"/> instances that represent valid contexts for this provider.
		/// </summary>
		/// <value>An <see cref="IEnumerable{T}"/> containing <see cref="Type"/> instances.</value>
		protected override IEnumerable<Type> ContextTypes {
			get {
				return new Type[] { 
					typeof(CollapsedRegionContext),
				};
			}
		}

		/// <summary>
		/// Gets the context at the specified hit test.
		/// </summary>
		/// <param name="hitTestResult">An <see cref="IHitTestResult"/> that represents the current hit test.</param>
		/// <returns>A token that represents the context or <c>null</c>.</returns>
		public override object GetContext(IHitTestResult hitTestResult) {
			if ((hitTestResult.Type == HitTestResultType.ViewTextAreaOverIntraTextSpacer) && (hitTestResult.IntraTextSpacerTag != null)) {
				TextSnapshotRange snapshotRange = hitTestResult.IntraTextSpacerTag.SnapshotRange;
				if ((!snapshotRange.IsZeroLength) && (hitTestResult.IntraTextSpacerTag.Tag is ICollapsedRegionTag)) {
					var collapsedRegionContext = new CollapsedRegionContext();
					collapsedRegionContext.RegionTag = hitTestResult.IntraTextSpacerTag;
					return collapsedRegionContext;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the context at the specified offset.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> interface for the view that's currently active.</param>
		/// <param name="offset">The offset at which the mouse is currently hovering.</param>
		/// <returns>A token that represents the context or <c>null</c>.</returns>
		public override object GetContext(IEditorView view, int offset) {
			return null;
		}

		/// <summary>
		/// Requests a session for the specified context.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> interface for the view that's currently active.</param>
		/// <param name="context">The session context.</param>
		/// <returns><c>true</c> if the session was provided; otherwise <c>false</c>.</returns>
		protected override bool RequestSession(IEditorView view, object context) {
			QuickInfoSession session = new QuickInfoSession();
			session.Context = context;

			var collapsedRegionContext = context as CollapsedRegionContext;
			if (collapsedRegionContext != null) {
				var snapshotRange = collapsedRegionContext.RegionTag.SnapshotRange;
				session.Content = PlainTextContentProvider.GenerateContent(snapshotRange, this.embedIndex).GetContent();
				session.Open(view, snapshotRange.TextRange);
				return true;
			}

			return false;
		}
	}
}
