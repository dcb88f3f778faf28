namespace Daltemex.MapBuilder
{
    /// <summary>
    /// An area together with the width and height it had before its properties dialog changed them
    /// (DesignerManager.DoMapAreaProperties moves its points after the change).
    /// </summary>
    internal sealed class q<TArea, TWidth, THeight>
    {
        public readonly TArea area;
        public readonly TWidth oldw;
        public readonly THeight oldh;

        public q(TArea area, TWidth oldw, THeight oldh)
        {
            this.area = area;
            this.oldw = oldw;
            this.oldh = oldh;
        }
    }
}
