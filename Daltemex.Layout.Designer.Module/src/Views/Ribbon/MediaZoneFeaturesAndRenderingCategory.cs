namespace Daltemex.Presentation.Design.Views.Ribbon
{
    /// <summary>
    /// Defines the categories for zone rendering and features
    /// </summary>
    public enum MediaZoneFeaturesAndRenderingCategory
    {
        /// <summary>
        /// Explicit values; keep numbers stable because callers may store them.
        /// </summary>
        Default = 0,
        ActiveX = 1,
    }
}
