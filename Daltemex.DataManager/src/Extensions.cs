/*
 * Keeps per-sheet scroll offsets keyed by the data item's pointer Guid, creating an empty position
 * the first time a sheet is asked for. Also supplies the group names that split metadata fields
 * into a properties group and a metadata group.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.DataManager;

namespace Daltemex.DataManager
{
    internal class SheetScrollPosition
    {
        public double HScroll { get; set; }
        public double VScroll { get; set; }
    }

    internal class SheetViewState
    {
        private System.Collections.Generic.Dictionary<Guid, SheetScrollPosition> _InternalDictionary =
            new System.Collections.Generic.Dictionary<Guid, SheetScrollPosition>();

        private SheetScrollPosition _DefaultPosition = new SheetScrollPosition();

        /// <summary>
        /// Anything that is not a data item holding a BackboneDataSheet gets one shared default
        /// position, so scroll values written to it are shared by all such callers.
        /// </summary>
        public SheetScrollPosition GetScrollPosition(BackboneDataItem dataItem)
        {
            if (dataItem == null ||
                dataItem.Value == null ||
                !(dataItem.Value is BackboneDataSheet))
            {
                return _DefaultPosition;
            }
            return GetScrollPositionInternal(dataItem);
        }

        private SheetScrollPosition GetScrollPositionInternal(BackboneDataItem dataItem)
        {
            SheetScrollPosition ScrollPosition = null;
            // Returns the same object for the same Guid, so callers can store scroll values into
            // it and read them back later.
            if (!(_InternalDictionary.TryGetValue(dataItem.Pointer.Guid, out ScrollPosition)))
            {
                ScrollPosition = new SheetScrollPosition();
                _InternalDictionary.Add(dataItem.Pointer.Guid, ScrollPosition);
            }
            return ScrollPosition;
        } 
    }

    public class DMMetadataFieldsGroupDescription : GroupDescription
    {
        public static string PropertiesGroupDisplayName
        {
            get { return Localized.GetCommonString(Localized.MoxieCommon.Properties); }
        }

        public override object GroupNameFromItem(object item, int level, System.Globalization.CultureInfo culture)
        {
            // ReadonlyMetadataFieldItem is tested before MetadataFieldItem, and any other item
            // falls into the properties group.
            if (item is ReadonlyMetadataFieldItem)
            {
                return DMMetadataFieldsGroupDescription.PropertiesGroupDisplayName;
            }
            else if (item is MetadataFieldItem)
            {
                return MetadataHeaderTemplateSelector.GroupName.Metadata;
            }

            return DMMetadataFieldsGroupDescription.PropertiesGroupDisplayName;
        }
    }
}
