namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation {
	using QuaneniaSoftware.Text.Utility;
	using System;
	using System.Collections.Generic;

	/// <remarks>
	/// This class is intended to be subclassed in order to provide custom statement completion support.
	/// </remarks>
	public abstract class CompletionProviderBase : ICompletionProvider {

		private string key;
		private IEnumerable<Ordering> orderings;

		/// <summary>
		/// Initializes a new instance of the <see cref="CompletionProviderBase"/> class.
		/// </summary>
		protected CompletionProviderBase()
			: this(System.Guid.NewGuid().ToString(), null)
		{}

		/// <summary>
		/// Initializes a new instance of the <see cref="CompletionProviderBase"/> class.
		/// </summary>
		/// <param name="key">A key to uniquely identify a language.</param>
		protected CompletionProviderBase(string key)
			: this(key, null) {}

		/// <summary>
		/// Initializes a new instance of the <see cref="CompletionProviderBase"/> class.
		/// </summary>
		/// <param name="key">A key to uniquely identify a language.</param>
		/// <param name="orderings">An <see cref="IEnumerable{T}"/> containing the set of orderings relative to other language services.</param>
		protected CompletionProviderBase(string key, params Ordering[] orderings) {
			if (string.IsNullOrEmpty(key)) throw new ArgumentNullException("key");
			this.Key = key;
			this.Orderings = orderings;
		}

		/// <summary>
		/// Gets the key that identifies a completion provider.
		/// </summary>
		/// <value>The key as a <see cref="String"/>.</value>
		/// <remarks>This key is used when ordering completion providers.</remarks>
		public string Key {
			get { return this.key; }
			private set { this.key = value; }
		}

		/// <summary>
		/// Gets an <see cref="IEnumerable{T}"/> containing the set of key-based orderings relative to other completion providers.
		/// </summary>
		/// <value>An <see cref="IEnumerable{T}"/>.</value>
		public IEnumerable<Ordering> Orderings {
			get { return this.orderings; }
			private set { this.orderings = value; }
		}

		/// <summary>
		/// Requests a commit for the current context using the default provider behavior.
		/// </summary>
		/// <param name="view">The <see cref="IEditorView"/> interface for the view that's currently active.</param>
		/// <param name="canCommitWithoutPopup">Indicates whether the commit is allowed to occur in the absence of a visible completion popup.</param>
		/// <returns><c>true</c> if the commit was handled; otherwise <c>false</c> to allow the default behavior.</returns>
		public abstract bool RequestSession(IEditorView view, bool canCommitWithoutPopup);

	}

}
