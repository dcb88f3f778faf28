using System.Collections.Generic;
using System.Windows;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Controls
{
	public partial class DialogManager
	{
		Stack<Window> _WindowStack;

		/// <summary>
		/// The windows open over one another, the main window at the bottom: a dialog is owned by the window on top and
		/// is pushed while it is shown.
		/// </summary>
		protected Stack<Window> WindowStack
		{
			get
			{
				if (_WindowStack == null)
				{
					_WindowStack = new Stack<Window>(4);
					if (MainWindow != null)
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
