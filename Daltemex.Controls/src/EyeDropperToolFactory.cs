/*
 * Returns a new transparent-mask eye dropper, typed as its base view.
 */
using Daltemex.Controls.EyeDropperTool;
namespace Daltemex.Controls
{
	public static class EyeDropperToolFactory
    {
		public static EyeDropperSelectorMainView GetMainWindowTool() => new EyeDropperToolWithTranparentMaskWindow();
	}
}
