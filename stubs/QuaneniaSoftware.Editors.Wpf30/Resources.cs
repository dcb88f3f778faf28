// Stand-in for the string resource names of the vendor's Editors assembly (QuaneniaSoftware.Products.Editors.SRName):
// the names of the strings of 001's Resources class, which SR and SRExtension look up.
namespace QuaneniaSoftware.Products.Editors {

	/// <summary>The names of the Editors string resources.</summary>
	public enum SRName {
		UIBrushEditBoxNullContent,
		UIBrushEditorNoBrushToolTip,
		UIBrushEditorSolidColorBrushToolTip,
		UICalendarClearButtonText,
		UICalendarTodayButtonFormat,
		UIColorEditBoxNullContent,
		UICommandBackspaceText,
		UICommandClosePopup,
		UICommandMoveLeftText,
		UICommandMoveRightText,
		UICommandMoveToLineEndText,
		UICommandMoveToLineStartText,
		UICommandPasteFromClipboardText,
		UICommandSelectAllText,
		UICommandSelectLeftText,
		UICommandSelectRightText,
		UICommandSelectToLineEndText,
		UICommandSelectToLineStartText,
		UICommandSetValueToNewGuid,
		UIDateTimeEditBoxNullContent,
		UIDateTimeEditorNoTime,
		UIDoubleEditBoxNullContent,
		UIEnumEditBoxNullContent,
		UIGuidEditBoxNullContent,
		UIInt32EditBoxNullContent,
		UIInt32RectEditBoxNullContent,
		UIPartEditBoxNullContent,
		UIPointEditBoxNullContent,
		UIRectEditBoxNullContent,
		UISizeEditBoxNullContent,
		UITimeSpanEditBoxNullContent,
		UIVectorEditBoxNullContent,
	}
}
