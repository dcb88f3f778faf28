/*
 * Names the views a detail panel can show, with the metadata view at 0.
 */
namespace Daltemex.DataManager
{
    public enum DetailPanelView
    {
        MetadataView = 0,
        ContentsViewStandardGrid,
        ContentsViewTumbnail,
        ContentsSheetView,
        ContentsDefault
    }
}
