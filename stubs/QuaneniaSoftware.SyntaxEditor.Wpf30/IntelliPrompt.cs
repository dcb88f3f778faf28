// Stand-in for the syntax editor core's IntelliPrompt contracts (QuaneniaSoftware.Windows.Controls.SyntaxEditor
// .IntelliPrompt): sessions and session types, completion items, filters, matchers and selections, the providers
// a language registers, and the session types and commands the popups use.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Media;
using QuaneniaSoftware.Text;
using QuaneniaSoftware.Text.Utility;

namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt {

	/// <summary>The kind of an IntelliPrompt session.</summary>
	public interface IIntelliPromptSessionType : IKeyedObject {
		/// <summary>Gets whether several sessions of this type may be open at once.</summary>
		bool AreMultipleSessionsAllowed { get; }
	}

	/// <summary>A popup session (completion list, quick info ...) opened over a view.</summary>
	public interface IIntelliPromptSession {
		bool ClosesOnLostFocus { get; }
		bool IsOpen { get; }
		IIntelliPromptSessionType SessionType { get; }
		IEditorView View { get; }
		void Close(bool complete);
		void Reposition();
	}

	/// <summary>The open sessions of an editor.</summary>
	public interface IIntelliPromptSessionCollection : IList<IIntelliPromptSession> {
		IIntelliPromptSession this[IIntelliPromptSessionType sessionType] { get; }
		bool Contains(IIntelliPromptSessionType sessionType);
		int IndexOf(IIntelliPromptSessionType sessionType);
	}

	/// <summary>The IntelliPrompt sessions of an editor.</summary>
	public interface IIntelliPromptManager {
		IIntelliPromptSessionCollection Sessions { get; }
		void CloseAllSessions();
		void CloseSessions(IIntelliPromptSessionType sessionType);
		void RepositionAll();
	}

	/// <summary>A session type with a key.</summary>
	public class IntelliPromptSessionType : IIntelliPromptSessionType {

		public IntelliPromptSessionType(string key, bool areMultipleSessionsAllowed) {
			Key = key;
			AreMultipleSessionsAllowed = areMultipleSessionsAllowed;
		}

		public string Key { get; private set; }
		public bool AreMultipleSessionsAllowed { get; private set; }
	}

	/// <summary>The session types of the editor's own popups.</summary>
	public static class IntelliPromptSessionTypes {
		public static readonly IIntelliPromptSessionType Completion = new IntelliPromptSessionType("Completion", false);
		public static readonly IIntelliPromptSessionType ParameterInfo = new IntelliPromptSessionType("ParameterInfo", false);
		public static readonly IIntelliPromptSessionType QuickInfo = new IntelliPromptSessionType("QuickInfo", false);
	}

	/// <summary>The commands of the completion list.</summary>
	public static class IntelliPromptCommands {
		public static readonly RoutedUICommand ToggleFilters = new RoutedUICommand("Toggle filters", "ToggleFilters", typeof(IntelliPromptCommands));
		public static readonly RoutedUICommand DeactivateFilters = new RoutedUICommand("Deactivate filters", "DeactivateFilters", typeof(IntelliPromptCommands));
	}

	/// <summary>How typed text is matched against completion items.</summary>
	[Flags]
	public enum CompletionMatchOptions {
		None = 0,
		IsCaseInsensitive = 1,
		TargetsDisplayText = 2,
		UseAcronyms = 4,
		UseShorthand = 8,
	}

	/// <summary>Whether a completion item matches the typed text fully or in part.</summary>
	public enum CompletionSelectionState {
		Partial,
		Full,
	}

	/// <summary>How a completion filter shows in the list.</summary>
	public enum CompletionFilterDisplayMode {
		Hidden,
		ToggleButton,
		Tab,
		AllTab,
	}

	/// <summary>The images of common completion items.</summary>
	public enum CommonImage {
		Keyword,
		ClassPublic,
		MethodPublic,
		PropertyPublic,
		FieldPublic,
		Namespace,
	}

	/// <summary>An item of a completion list.</summary>
	public interface ICompletionItem {
		string AutoCompletePreText { get; }
		string AutoCompletePostText { get; }
		IContentProvider DescriptionProvider { get; }
		IImageSourceProvider ImageSourceProvider { get; }
		string Text { get; }
		object Tag { get; }
	}

	/// <summary>The items of a completion session.</summary>
	public interface ICompletionItemCollection : IList<ICompletionItem> {
	}

	/// <summary>A completion item and how well it matches.</summary>
	public class CompletionSelection {

		public CompletionSelection(ICompletionItem item, CompletionSelectionState state) {
			Item = item;
			State = state;
		}

		public ICompletionItem Item { get; private set; }
		public CompletionSelectionState State { get; private set; }
	}

	/// <summary>Hides the completion items that it does not let through.</summary>
	public interface ICompletionFilter : IKeyedObject {
		bool IsActive { get; set; }
		/// <summary>Returns whether the filter hides <paramref name="item"/>.</summary>
		bool Filter(ICompletionSession session, ICompletionItem item);
	}

	/// <summary>The filters of a completion session.</summary>
	public interface ICompletionFilterCollection : IList<ICompletionFilter> {
	}

	/// <summary>Matches typed text against completion items.</summary>
	public interface ICompletionItemMatcher : IKeyedObject {
		CompletionSelection Match(ICompletionSession session, IEnumerable items, string text, bool uniqueFullMatchOnly);
		IEnumerable<TextRange> GetHighlightedTextRanges(ICompletionSession session, ICompletionItem item, string text);
	}

	/// <summary>The item matchers of a completion session.</summary>
	public interface ICompletionItemMatcherCollection : IList<ICompletionItemMatcher> {
	}

	/// <summary>A completion list session.</summary>
	public interface ICompletionSession : IIntelliPromptSession {
		bool CanFilterUnmatchedItems { get; }
		bool CanHighlightMatchedText { get; }
		ICompletionFilterCollection Filters { get; }
		ICompletionItemMatcherCollection ItemMatchers { get; }
		ICompletionItemCollection Items { get; }
		CompletionMatchOptions MatchOptions { get; }
		CompletionSelection Selection { get; set; }
		string TypedText { get; }
		void CloseDescriptionTip();
		void Commit();
		void RestartDescriptionTipTimer();
	}

	/// <summary>A quick info session.</summary>
	public interface IQuickInfoSession : IIntelliPromptSession {
		object Context { get; }
		object Content { get; }
	}

	/// <summary>A language service that opens completion sessions.</summary>
	public interface ICompletionProvider : IOrderable {
		bool RequestSession(IEditorView view, bool canCommitWithoutPopup);
	}

	/// <summary>A language service that opens quick info sessions, over the mouse or at the caret.</summary>
	public interface IQuickInfoProvider : IOrderable, IEditorViewMouseInputEventSink {
		object GetContext(IEditorView view, int offset);
		object GetContext(IHitTestResult hitTestResult);
		bool RequestSession(IEditorView view, object context, bool canTrackMouse);
	}

	/// <summary>Makes the content of a popup.</summary>
	public interface IContentProvider {
		object GetContent();
	}

	/// <summary>Makes the image of a completion item.</summary>
	public interface IImageSourceProvider {
		ImageSource GetImageSource();
	}
}
