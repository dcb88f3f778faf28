/*
 * Two choices for a pass-phrase edit: Add (0) or Change (1).
 */
namespace Daltemex.SystemManager
{
	public enum PassPhraseAction
	{
		Add,
		Change
	}
}
