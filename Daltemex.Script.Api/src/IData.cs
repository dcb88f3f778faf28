/*
 * Declares access to sheet data: a sheet is found by full path, by location and name, or by
 * location and index, and batched changes use Begin, End, Cancel and Flush update calls.
 */
namespace Daltemex.Script.Api
{
    public interface IData
    {
        ISheet GetSheet(string fullPath);

        ISheet GetSheet(string location, string sheetName);

        ISheet GetSheet(string location, int sheetIndex);

        object GetSheetIndex(string location, string sheetName);

        void BeginUpdate();

        void EndUpdate();

        void CancelUpdate();

        void FlushUpdates();

        bool IsSheetLoaded(string fullPath);

        bool IsSheetLoaded(string location, int sheetIndex);

        bool IsSheetLoaded(string location, string sheetName);
    }
}
