/*
 * Flag set of arrow end styles; every member but None owns one bit, so values combine.
 */
using System;

namespace Daltemex.MapBuilder.Controls
{
	[Flags]
	public enum ArrowEnds
	{
		None        = 0x00,
		StartOpen   = 0x01,
		EndOpen     = 0x02,
		BothOpen    = 0x04,
		StartClosed = 0x08,
		EndClosed   = 0x10,
		StartOpenEndClosed = 0x20,
		StartClosedEndClosed = 0x40,
		StartClosedEndOpen = 0x80
	};
}
