/*
 * Raises IsEnabledChanged with empty EventArgs whenever the IsEnabled setter actually changes the
 * value.
 */
using System;

namespace Daltemex.Script.Execution.Management.RunRequests
{
	public partial class RunRequestManagerBase : IRunRequestManager
	{
		#region IsEnabledChanged

		public event EventHandler IsEnabledChanged;
		private void OnIsEnabledChanged()
		{
			if (IsEnabledChanged != null)
				IsEnabledChanged(this, new EventArgs());
		}
		#endregion
	}
}
