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
		Missing = 3
	}
}
