namespace Daltemex.Tasks.Common
{
	/// <summary>
	/// TaskGroupModeImageConverter matches these names as text, so renaming a member changes which
	/// image is shown.
	/// </summary>
	public enum TaskActiveState
	{
		False = 0,
		True = 1,
		TrueFalse = 2,
		Missing = 3,
		// The script manager's (055) state of a task whose last run failed: neither activated nor deactivated alone.
		// The task lists here do not report it.
		LastRunFailed = 4
	}
}
