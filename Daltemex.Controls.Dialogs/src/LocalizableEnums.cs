/*
 * Declares a column enum whose values LocalizedEnumConverter turns into text, and a two-value
 * ContentType enum that has no converter.
 */
using System.ComponentModel;
using Localization = Daltemex.Common.Localization;

namespace Daltemex.Controls.Dialogs
{
    [TypeConverter(typeof(LocalizedEnumConverter))]
    public enum ReferenceColumnsEnum
    {
        ThumbnailImagePath,
        Name,
        Location,
        ToBeDeleted,
        Cell,
        UsedFor,
        Details,
        FullText
    }

    public enum ContentType
    {
        Content,
        Metadata
    }
}
