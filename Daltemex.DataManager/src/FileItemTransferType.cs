/*
 * Tells whether a file item transfer is an upload (0) or a download (1).
 */
namespace Daltemex.DataManager
{
    public enum FileItemTransferType
    {
        Upload = 0,
        Download
    }
}
