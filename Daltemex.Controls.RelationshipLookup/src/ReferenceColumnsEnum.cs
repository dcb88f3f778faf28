using Daltemex.Controls.Dialogs;
namespace Daltemex.Controls.RelationshipLookup {
    using Infralution.Localization.Wpf;

    /// <summary>
    /// Defines the column names when showing a reference type.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ReferenceColumnsEnum {
        /// <summary>
        /// Each name must match a property of the row item and have a ReferenceColumnsEnum_
        /// resource entry, which LocalizedEnumConverter uses for the header text.
        /// </summary>
        ThumbnailImagePath,
        Name,
        Location
    }
}
