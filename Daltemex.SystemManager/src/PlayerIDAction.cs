/*
 * Two choices for a player ID edit: Add (0) or Change (1).
 */
namespace Daltemex.SystemManager
{
	public enum PlayerIDAction
	{
		Add,
		Change
	}
}
