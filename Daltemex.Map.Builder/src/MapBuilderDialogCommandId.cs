/*
 * Dialog command identifiers; SelectImageSource is the single member.
 */
namespace Daltemex.MapBuilder
{
      public enum MapBuilderDialogCommandId
    {
        SelectImageSource
    }
}
