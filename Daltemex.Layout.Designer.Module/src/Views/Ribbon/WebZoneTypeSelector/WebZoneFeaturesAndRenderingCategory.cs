namespace Daltemex.Presentation.Design.Views.Ribbon.WebZoneTypeSelector
{
    /// <summary>
    /// Defines the categories for web zone rendering and features
    /// </summary>
    public enum WebZoneFeaturesAndRenderingCategory
    {
        /// <summary>
        /// Explicit values; keep numbers stable when adding members.
        /// </summary>
        WpfDaltemexSnapshotMethod = 0,
        NativeWinFormHosted = 1,
    }
}
