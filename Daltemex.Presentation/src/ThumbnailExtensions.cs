using System.IO;
using System.Windows.Media.Imaging;

namespace Daltemex.Data
{
    /// <summary>The designers' thumbnails (WPF pictures) kept through the data server connection as PNG.</summary>
    public static class ThumbnailExtensions
    {
        /// <summary>Keeps the picture as the item's thumbnail (no picture removes it).</summary>
        public static void UpdateThumbnail(this BackboneConnection connection, BackboneDataItem item, BitmapSource thumbnail)
        {
            byte[] png = null;
            if (thumbnail != null)
            {
                var encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(thumbnail));
                using (var stream = new MemoryStream())
                {
                    encoder.Save(stream);
                    png = stream.ToArray();
                }
            }
            connection.UpdateThumbnail(item, png);
        }
    }
}
