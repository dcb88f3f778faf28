namespace Daltemex.Presentation.Design
{
	using System;
	using Daltemex.Presentation.Data;
	using Daltemex.Presentation.Zones;

	/// <summary>
	/// Members the other pieces of LayoutDesigner use and none holds: the handlers of the item property-type event, and
	/// the image zone's first source.
	/// </summary>
	internal sealed partial class LayoutDesigner
	{
		private EventHandler<PropertyTypeChangedEventArgs> _itemPropertyTypeChanged;

		/// <summary>A new image zone asks for its picture (unless it has one): the picked picture becomes its source.</summary>
		private void NewImageZoneCreated(ImageZone imageZone)
		{
			if (imageZone.Source != null)
			{
				return;
			}

			IMediaSelector imageSelector;
			if (Dialogs.SelectImage(imageZone.Source, out imageSelector))
			{
				SetProperty(imageZone, ImageZone.SourceProperty, imageSelector);
			}
		}
	}
}
