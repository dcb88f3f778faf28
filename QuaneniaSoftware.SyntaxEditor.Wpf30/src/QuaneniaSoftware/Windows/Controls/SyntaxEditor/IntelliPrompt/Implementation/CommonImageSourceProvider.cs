/*
 * Supplies a bitmap for a CommonImage value, loaded lazily from a URI built from the enum's name
 * and cached until ImageType changes.
 */
namespace QuaneniaSoftware.Windows.Controls.SyntaxEditor.IntelliPrompt.Implementation {
  public class CommonImageSourceProvider : IImageSourceProvider {

    private System.Windows.Media.ImageSource imageSource = null;
    private CommonImage imageType = CommonImage.Keyword;

		public CommonImageSourceProvider(CommonImage imageType) => ImageType = imageType;
		public virtual System.Windows.Media.ImageSource GetImageSource() {

			if (imageSource == null) {
				// Invariant culture keeps the URI text the same under any locale.
				System.Uri uri = new System.Uri(string.Format(System.Globalization.CultureInfo.InvariantCulture, global::Module.a("ŠȤƿĺİé̗˙", 19), ImageType.ToString()));
				imageSource = new System.Windows.Media.Imaging.BitmapImage(uri);
			}
			return imageSource;
		}
    public CommonImage ImageType {
			get => this.imageType;

			set {
				if (this.imageType == value) {
					return;
				}
				this.imageType = value;
				// Clearing the cache makes the next GetImageSource call load the new type's image;
				// assigning the same value returns early and keeps the cache.
				imageSource = null;
			}
		}
	}
}
