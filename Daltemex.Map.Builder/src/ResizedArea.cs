namespace Daltemex.MapBuilder
{
    /// <summary>
    /// An area together with the width and height it had before its properties dialog changed them
    /// (DesignerManager.DoMapAreaProperties moves its points after the change).
    /// </summary>
    internal sealed class ResizedArea<TArea, TWidth, THeight>
    {
        public readonly TArea area;
        public readonly TWidth oldWidth;
        public readonly THeight oldHeight;

        public ResizedArea(TArea area, TWidth oldWidth, THeight oldHeight)
        {
            this.area = area;
            this.oldWidth = oldWidth;
            this.oldHeight = oldHeight;
        }
    }
}
