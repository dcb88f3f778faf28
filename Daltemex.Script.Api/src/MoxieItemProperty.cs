namespace Daltemex.Script.Api
{
    using System.Linq;
    using Daltemex.Script.Api;

    /// <summary>
    /// This class is used to identify the item properties.
    /// </summary>
    public sealed class MoxieItemProperty
    {
        #region Static Attributes

        /// <summary>
        /// Used to manage the single instance of the item property.
        /// </summary>
        public static readonly MoxieItemProperty Instance = new MoxieItemProperty();

        #endregion

        /// <summary>
        /// Collection of application specific property names.
        /// </summary>
        internal readonly string[] AppProperties;

        /// <summary>
        /// Item property title.
        /// </summary>
        public readonly string Title = "Title";

        /// <summary>
        /// Item property extension.
        /// </summary>
        public readonly string Extension = "Extension";

        /// <summary>
        /// Item property item type.
        /// </summary>
        public readonly string ItemType = "ItemType";

        /// <summary>
        /// Item property last write time.
        /// </summary>
        public readonly string LastWriteTime = "LastWriteTime";

        /// <summary>
        /// Item property creation date.
        /// </summary>
        public readonly string CreationDate = "CreationDate";

        /// <summary>
        /// Item property file size.
        /// </summary>
        public readonly string FileSize = "FileSize";

        /// <summary>
        /// Item property width.
        /// </summary>
        public readonly string Width = "Width";

        /// <summary>
        /// Item property height.
        /// </summary>
        public readonly string Height = "Height";

        /// <summary>
        /// Item property color space.
        /// </summary>
        public readonly string ColorSpace = "ColorSpace";

        /// <summary>
        /// Item property bit depth.
        /// </summary>
        public readonly string BitDepth = "BitDepth";

        /// <summary>
        /// Item property horizontal resolution.
        /// </summary>
        public readonly string HorizontalResolution = "HorizontalResolution";

        /// <summary>
        /// Item property vertical resolution.
        /// </summary>
        public readonly string VerticalResolution = "VerticalResolution";

        /// <summary>
        /// Item property frame width.
        /// </summary>
        public readonly string FrameWidth = "FrameWidth";

        /// <summary>
        /// Item property frame height.
        /// </summary>
        public readonly string FrameHeight = "FrameHeight";

        /// <summary>
        /// Item property frame rate.
        /// </summary>
        public readonly string FrameRate = "FrameRate";

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxieItemProperty" /> class.
        /// </summary>
        private MoxieItemProperty()
        {
            // Only these names pass IsValidPropertyName, so a property added as a field above must
            // also be listed here or scripts that use it are rejected. Order carries no meaning
            // here, because the list is searched and never indexed.
            this.AppProperties = new[]
            {
                this.Title,
                this.Extension,
                this.ItemType,
                this.LastWriteTime,
                this.CreationDate,
                this.FileSize,
                this.Width,
                this.Height,
                this.ColorSpace,
                this.BitDepth,
                this.HorizontalResolution,
                this.VerticalResolution,
                this.FrameHeight,
                this.FrameWidth,
                this.FrameRate,
            };
        }

        /// <summary>
        /// Check the property name is valid
        /// </summary>
        /// <param name="propertyName">ItemProperty name.</param>
        /// <returns>True property name is valid, otherwise false.</returns>
        public static bool IsValidPropertyName(string propertyName)
        {
            // Comparison not case sensitive OrdinalIgnoreCase 
            return Instance.AppProperties.Contains(propertyName, System.StringComparer.OrdinalIgnoreCase);
        }
    }
}
