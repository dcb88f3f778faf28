// Other names under which 001's files call 001's own classes or the vendor's (001's files come from several versions
// of the vendor's Editors assembly): each alias points the name at the class that does the work.
global using SpinBehaviors = QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior;
global using PartSpinBehavior = QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior;
global using DoubleSpinBehavior = QuaneniaSoftware.Windows.Controls.Editors.SpinBehavior;
global using PatternHelper = QuaneniaSoftware.Windows.Controls.Editors.Primitives.RegexHelper;
global using GenericTextRunProperties = SimpleTextRunProperties;
global using GenericTextParagraphProperties = SimpleTextParagraphProperties;
global using FormattedTextSource = FrameworkElementPresenter_UsingTextFlow.SimpleTextSource;
global using TextBoxAutomationPeer = QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers.TextBoxAutomationPeer;
global using PasswordBoxAutomationPeer = QuaneniaSoftware.Windows.Controls.Editors.Automation.Peers.PasswordBoxAutomationPeer;

using System;
using System.Windows;
using QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar;

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>Turns a wildcard mask into the masked text box's regular expression (au's translation).</summary>
	internal static class WildcardTranslator {
		public static string Translate(string wildcard) {
			return au.a(wildcard);
		}
	}

	/// <summary>Parses a mask; an invalid mask throws <see cref="RegularExpressions.InvalidRegexPatternException"/> (au's parser).</summary>
	internal static class MaskParser {
		public static void Parse(string mask) {
			new au().b(mask, false);
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors {

	public partial class MonthCalendar {

		/// <summary>Returns <paramref name="day"/>, or the culture's first day of the week in place of null.</summary>
		internal static DayOfWeek ToDayOfWeek(DayOfWeek? day) {
			return GetFirstDayOfWeek(day);
		}

		/// <summary>Focuses <paramref name="item"/>; an item of a neighbouring period (overflow) makes its date the active one.</summary>
		internal void AcquireFocusInternal(ViewItemBase item, bool overflow) {
			if (item == null)
				return;
			if (overflow)
				ActiveDate = item.Date;
			item.Focus();
		}

		/// <summary>An item was pressed: applies the selection rules of the item.</summary>
		internal void OnViewItemMouseEnter(ViewItemBase item) {
			if (item != null)
				ApplySelectionRules(item);
		}

		/// <summary>The pointer left an item: a later change of the selection is no item click.</summary>
		internal void OnViewItemMouseLeave(ViewItemBase item) {
			this.selectionAction = CalendarSelectionAction.Unknown;
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {

	public abstract partial class ViewItemBase {

		/// <summary>Selects the item through its calendar's selection rules.</summary>
		internal void Select(bool clearSelection) {
			MonthCalendar monthCalendar = this.MonthCalendar;
			if (monthCalendar != null)
				monthCalendar.ApplySelectionRules(this, clearSelection);
		}

		/// <summary>Removes the item from its calendar's selection.</summary>
		internal void UnselectCore() {
			MonthCalendar monthCalendar = this.MonthCalendar;
			if (monthCalendar != null)
				monthCalendar.RemoveSelectionRules(this);
		}

		/// <summary>Acts as a click on the item.</summary>
		internal void OnClick() {
			MonthCalendar monthCalendar = this.MonthCalendar;
			if (monthCalendar != null)
				monthCalendar.ApplySelectionRules(this);
		}
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	public partial class SlottedItemCollection {

		/// <summary>Adds <paramref name="item"/> and then lets <paramref name="initializer"/> bind it.</summary>
		public void Add(FrameworkElement item, Action<FrameworkElement, EventArgs> initializer) {
			Add(item);
			if (initializer != null)
				initializer(item, EventArgs.Empty);
		}
	}
}
