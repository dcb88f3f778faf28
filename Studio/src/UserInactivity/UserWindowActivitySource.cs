/*
 * Reports activity whenever a mouse button or key is pressed in a given window, and Disable stops
 * the reporting and detaches from the window.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Daltemex.Studio.UserInactivity
{
	internal sealed class UserWindowActivitySource : UserActivitySourceBase
	{
		private readonly Window _form;
		public UserWindowActivitySource(Window form, String name)
			: base(name)
		{
			if (form == null) throw new ArgumentNullException("form");
			_form = form;
			// Preview events tunnel from the window down to the target, so presses reach these
			// handlers before child controls see them, and input a control handles still counts as
			// activity.
			_form.PreviewMouseDown += OnMouseDown;
			_form.PreviewKeyDown += OnKeyDown;
			IsActive = true;
		}

		public override void Disable()
		{
			IsActive = false;
			_form.PreviewMouseDown -= OnMouseDown;
			_form.PreviewKeyDown -= OnKeyDown;
		}

		private void OnKeyDown(object sender, KeyEventArgs e)
		{
			Trace.TraceInformation("UserWindowActivitySource >>>>> Got key press down");
			OnUserActivityRecorded();
		}

		private void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			Trace.TraceInformation("UserWindowActivitySource >>>>> Got mouse down");
			OnUserActivityRecorded();
		}
	}
}
