/*
 * Chooses the small icon shown for each ScriptRunMode by loading a fixed resource path per mode
 * through ImageDpiHelper, with a private fallback that loads images from this assembly's
 * resources.
 */
namespace Daltemex.Tasks.Common
{
	using Daltemex.Moxie.ImageResources;
	using Script.RunRequests;
	using System.Windows.Media.Imaging;

	public class AppImageHelper
	{
		public static BitmapImage GetImageForKnownType(ScriptRunMode runMode)
		{
			switch (runMode)
			{
			case ScriptRunMode.Manual:
				return ImageDpiHelper.GetImageResourse("Modules/ScriptManager/Tasks/Manual_small_144.png");

			case ScriptRunMode.Timed:
				return ImageDpiHelper.GetImageResourse("Modules/LayoutDesigner/ClockTools/Timer_small_144.png");

			case ScriptRunMode.Value:
				return ImageDpiHelper.GetImageResourse("Studio/SimplifiedUi/DataServerStatus_small_144.png");

			case ScriptRunMode.Player:
				return ImageDpiHelper.GetImageResourse("Common/ModuleImages/Player_Small_144.png");

			case ScriptRunMode.OnStartup:
				return ImageDpiHelper.GetImageResourse("Common/HeaderToolbar/Redo_Small_144.png");
			}
			// Modes without a case get an empty BitmapImage rather than null, so callers of this
			// method never receive null.
			return new BitmapImage();
		}

		/// <summary>
		/// Returns appBmp when it is already set, otherwise loads resourceUri from this assembly
		/// via TaskGroupModeImageConverter; appBmp is a by-value parameter, so the loaded image
		/// reaches the caller only as the return value.
		/// </summary>
		private static BitmapImage GetMoxieImage(BitmapImage appBmp, string resourceUri)
		{
			if (appBmp != null)
			{
				return appBmp;
			}
			appBmp = TaskGroupModeImageConverter.GetImageFromLocalResource(resourceUri);
			return appBmp;
		}
	}
}
