using System.Collections.Generic;
using System.Windows;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Controls
{
	public partial class DialogManager
	{
		Stack<Window> _WindowStack;

		/// <summary>
		/// The owners of the open dialogs: the main window at the bottom, each open dialog above its owner, so a dialog
		/// opened from another is owned by it (the designers push a dialog while it shows and pop it when it closes).
		/// </summary>
		protected Stack<Window> WindowStack
		{
			get
			{
				if (_WindowStack == null)
				{
					_WindowStack = new Stack<Window>(4);
					_WindowStack.Push(MainWindow);
				}
				return _WindowStack;
			}
		}

		/// <summary>The root of the layout the dialogs pick zones from (none here; a designer's dialog manager gives its own).</summary>
		protected virtual BaseZone GetRootZone()
		{
			return null;
		}
	}
}
