// Stand-in for enumerations of the vendor's Editors assembly that 001 uses and does not hold, written from the
// values 001 names. Where 001's files come from several versions and name one value differently, the names share
// one value.
using System;

namespace QuaneniaSoftware.Windows.Controls.Editors {

	/// <summary>What a part does when it is spun past its limits (001's versions name the two values differently).</summary>
	public enum SpinBehavior {
		/// <summary>The default: the part stops at its limits.</summary>
		NoWrap = 0,
		Default = NoWrap,
		Stop = NoWrap,
		StopAtLimits = NoWrap,
		StopAtMinMax = NoWrap,
		Limit = NoWrap,
		Never = NoWrap,
		None = NoWrap,
		Freeze = NoWrap,
		Contained = NoWrap,
		FromValue = NoWrap,
		Saturate = NoWrap,
		/// <summary>The part wraps around to its other limit.</summary>
		Wrap = 1,
		Loop = Wrap,
	}

	/// <summary>When a part's text becomes the part's value.</summary>
	[Flags]
	public enum PartValueCommitTriggers {
		None = 0,
		StringValueChange = 1,
		SpinnerChange = 2,
		EnterKeyDown = 4,
		SpinnerChangeOrEnterKeyDown = SpinnerChange | EnterKeyDown,
	}

	[Flags]
	public enum ColorEditableParts {
		None = 0,
		Alpha = 1,
		Red = 2,
		Green = 4,
		Blue = 8,
		RGB = Red | Green | Blue,
		RGBHSV = RGB,
		ColorWithoutAlphaLocked = RGB,
		ColorWithAlphaLocked = Alpha | RGB,
		All = Alpha | RGB,
		ALL = All,
	}

	[Flags]
	public enum DateTimeEditableParts {
		None = 0,
		Year = 1,
		Month = 2,
		Day = 4,
		DayOfWeek = 8,
		Hour = 16,
		Minute = 32,
		Second = 64,
		Ticks = 128,
		AMPMDesignator = 256,
		DateAndTime = Year | Month | Day | DayOfWeek | Hour | Minute | Second | AMPMDesignator,
		All = DateAndTime | Ticks,
	}

	[Flags]
	public enum TimeSpanEditableParts {
		None = 0,
		Sign = 1,
		Days = 2,
		Hours = 4,
		Minutes = 8,
		Seconds = 16,
		Milliseconds = 32,
		Ticks = 64,
		All = Sign | Days | Hours | Minutes | Seconds | Milliseconds | Ticks,
	}

	[Flags]
	public enum PointEditableParts {
		None = 0,
		X = 1,
		Y = 2,
		All = X | Y,
	}

	[Flags]
	public enum VectorEditableParts {
		None = 0,
		X = 1,
		Y = 2,
		All = X | Y,
	}

	[Flags]
	public enum SizeEditableParts {
		None = 0,
		Width = 1,
		Height = 2,
		All = Width | Height,
	}

	[Flags]
	public enum RectEditableParts {
		None = 0,
		X = 1,
		Y = 2,
		Width = 4,
		Height = 8,
		All = X | Y | Width | Height,
	}

	/// <summary>How a colour part reads and writes its value.</summary>
	public enum ColorProcessMode {
		Value,
		Hexadecimal,
		Percent,
		HSL,
	}

	/// <summary>How an Int32 part reads and writes its value.</summary>
	public enum Int32ProcessMode {
		Integer,
		Percentage,
		NormalPercent = Percentage,
		Hex,
		HexidecimalSigned = Hex,
		HexidecimalUnsigned,
	}

	/// <summary>What a brush edit box edits.</summary>
	public enum BrushEditMode {
		NoBrush,
		SolidColorBrush,
	}

	/// <summary>How an enum list box shows its values.</summary>
	public enum EnumListBoxDisplayMode {
		Name,
		Description,
	}

	/// <summary>What a date/time edit box drops down.</summary>
	public enum DateTimeEditBoxDefaultDropDownContentType {
		None,
		MonthCalendar,
		TimeEditor,
		DateTimeEditor,
	}

	/// <summary>How a password box shows the characters of the password.</summary>
	public enum IndicatorType {
		Character,
		Geometry,
	}

	/// <summary>When an indicator shows.</summary>
	public enum IndicatorVisibility {
		Always,
		FocusedOnly,
		Never,
	}

	/// <summary>The language of a masked text box's mask.</summary>
	public enum MaskType {
		Regex,
		Wildcard,
	}

	/// <summary>Days of the week, as flags.</summary>
	[Flags]
	public enum DaysOfWeek {
		None = 0,
		Sunday = 1,
		Monday = 2,
		Tuesday = 4,
		Wednesday = 8,
		Thursday = 16,
		Friday = 32,
		Saturday = 64,
		All = Sunday | Monday | Tuesday | Wednesday | Thursday | Friday | Saturday,
	}

	/// <summary>What caused a calendar selection.</summary>
	public enum CalendarSelectionAction {
		Unknown,
		ItemClick,
		Command,
	}

	/// <summary>How the names of the days of the week are written.</summary>
	public enum CalendarDayOfWeekFormat {
		Full,
		Abbreviated,
		Shortest,
		SingleLetter,
	}

	/// <summary>How many dates a month calendar lets the user select.</summary>
	public enum CalendarSelectionMode {
		None,
		Single,
		Multiple,
		Extended,
		Range,
	}

	/// <summary>Which date a calendar shows again when it is reset.</summary>
	public enum CalendarViewResetMode {
		None,
		Active,
		FirstSelected,
		Today,
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives {

	/// <summary>How a Double part reads and writes its value.</summary>
	public enum DoubleProcessMode {
		Number,
		Percent,
	}

	/// <summary>Where a slotted item is placed.</summary>
	public enum ItemPlacementSlot {
		Left,
		Center,
		Right,
	}
}

namespace QuaneniaSoftware.Windows.Controls.Editors.Primitives.Calendar {

	/// <summary>The views of a month calendar, from the most detailed.</summary>
	public enum CalendarViewMode {
		Month,
		Year,
		Decade,
		Century,
	}
}
