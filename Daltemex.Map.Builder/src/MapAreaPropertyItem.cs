/*
 * Adapts single properties of a MapArea (name, index, image source, width, height) into editable
 * property-grid rows. The constructor picks a label and editor template for each property.
 * GetSourceValue reads from the area and CommitSourceValue writes the edited value back.
 * BuildPropertyList creates the rows for an area; when both dimensions are nonzero it links the
 * height and width rows through Related, so editing one recomputes the other from the stored
 * aspect ratio. MapAreaPropGroupDescription groups the rows by their area's name.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using Daltemex.Presentation.Data;
using Daltemex.Controls;
using System.ComponentModel;
using Daltemex.Data;
using System.Windows.Media;
using Daltemex.Presentation.Wayfinding.Data;


namespace Daltemex.MapBuilder
{
    public class MapAreaPropertyItem : EditPropertyItem
    {
        #region private fields
        MapAreaPropertyItemName _PropertyId;
        MapArea _MapAreaDef;
        #endregion
        #region public fields
        #endregion

        #region ctors
        public MapAreaPropertyItem(MapArea mappoint, MapAreaPropertyItemName propertyId)
        {
            _MapAreaDef = mappoint;
            _PropertyId = propertyId;
            // This is the default editor; the ImageSource, Width and Height cases below replace
            // it, while Name and MapAreaIndex keep it.
            Editor = PropertyResourceHelper.Resources["MapAreaPropertyEditBox"] as DataTemplate;

            switch (propertyId)
            {
                case MapAreaPropertyItemName.Name:
                    this.Name = Daltemex.MapBuilder.Properties.Resources.AreaNameLabel;
                    break;
                case MapAreaPropertyItemName.MapAreaIndex:
                    this.Name = Daltemex.MapBuilder.Properties.Resources.AreaLevelLabel;
                    break;
                case MapAreaPropertyItemName.ImageSource:
                    this.Name = Daltemex.MapBuilder.Properties.Resources.AreaImageSource;
                    this.Editor = PropertyResourceHelper.Resources["MapAreaImageSource"] as DataTemplate;
                    break;

                case MapAreaPropertyItemName.Width:
                    this.Name = Daltemex.MapBuilder.Properties.Resources.AreaWidth;
                    this.Editor = PropertyResourceHelper.Resources["MapAreaWidthEditor"] as DataTemplate;
                    break;
                case MapAreaPropertyItemName.Height:
                    this.Name = Daltemex.MapBuilder.Properties.Resources.AreaHeight;
                    this.Editor = PropertyResourceHelper.Resources["MapAreaHeightEditor"] as DataTemplate;
                    break;
            }            

            Initialize();

        }
        #endregion

        #region public properties

        public MapAreaPropertyItemName PropertyId
        {
            get
            {
                return _PropertyId;
            }
            set
            {
                _PropertyId = value;
            }
        }

        public bool DeleteField { get; set; }

        public MapArea MapAreaDef
        {
            get
            {
                return _MapAreaDef;
            }
        }

        /// <summary>
        /// Width divided by height, recomputed from the area every time a Width or Height row reads
        /// its source value; a 1000 by 500 area gives 2.
        /// </summary>
        internal double ImageAspectRatio
        {
            get; set;
        }

        /// <summary>
        /// The partner row of the other dimension, set by BuildPropertyList and cleared once this
        /// row commits, which ends the linkage.
        /// </summary>
        internal MapAreaPropertyItem Related { get; set; }

        #endregion

        #region event handlers
        /// <summary>
        /// Keeps the paired dimension in proportion, rounding up to a whole number. With ratio 2,
        /// setting height to 301 makes width ceil(602) = 602, and setting width to 601 makes height
        /// ceil(300.5) = 301. Nothing happens when there is no partner or its value is not a
        /// double, and comparing before assigning leaves the partner untouched when the recomputed
        /// size already matches.
        /// </summary>
        protected override void OnValueChanged(object newValue)
        {
            base.OnValueChanged(newValue);

            if ((MapAreaPropertyItemName.Height == _PropertyId) && (Related != null) && (Related.Value is double))
            {
                double relatedSize = (double)Related.Value;
                double newSize = Math.Ceiling(ImageAspectRatio * (double)newValue);

                if (newSize != relatedSize)
                {
                    Related.IsModified = true;
                    Related.BeginUpdate();

                    Related.Value = newSize;

                    Related.EndUpdate();
                }
            }

            if ((MapAreaPropertyItemName.Width == _PropertyId) && (Related != null) && (Related.Value is double))
            {
                double relatedSize = (double)Related.Value;
                double newSize = Math.Ceiling((double)newValue / ImageAspectRatio);

                if (newSize != relatedSize)
                {
                    Related.IsModified = true;
                    Related.BeginUpdate();

                    Related.Value = newSize;

                    Related.EndUpdate();
                }
            }
        }
        #endregion



        #region PropertyItem overrides
        protected override void CommitSourceValue(object value)
        {
            // Without a source area, edits are dropped.
            if (_MapAreaDef == null)
                return;

            switch (_PropertyId)
            {
                case MapAreaPropertyItemName.MapAreaIndex:
                    {

                        if ((value == null) || (string.IsNullOrEmpty(value.ToString())))
                            return;

                        int formDigits = _MapAreaDef.MapAreaIndex;

                        // Text that does not parse as an integer leaves the index unchanged.
                        if (int.TryParse(value.ToString(), out formDigits))
                            _MapAreaDef.MapAreaIndex = formDigits;

                        break;
                    }
                case MapAreaPropertyItemName.Name:
                    {
                        // An empty name is ignored, so the area keeps its previous name.
                        if ((value == null) || (string.IsNullOrEmpty(value.ToString())))
                            return;

                        _MapAreaDef.Name = value.ToString();
                    }
                    break;
                case MapAreaPropertyItemName.ImageSource:
                    {
                        // A value that is not an IDataReference is stored as null, clearing the
                        // image source.
                        _MapAreaDef.ImageSource = value as IDataReference;
                        break;
                    }

                case MapAreaPropertyItemName.Width:
                    {
                        _MapAreaDef.Width = (double)value;
                        // After a dimension is committed, this row no longer drives its partner.
                        Related = null;               
                        break;
                    }
                case MapAreaPropertyItemName.Height:
                    {
                        _MapAreaDef.Height = (double)value;
                        Related = null;
                        break;
                    }
                default:
                    break;
            }
        }

        protected override object GetSourceValue()
        {
            if (_MapAreaDef == null)
                return null;

            switch (_PropertyId)
            {
                case MapAreaPropertyItemName.MapAreaIndex:
                    return  _MapAreaDef.MapAreaIndex;
                    
                case MapAreaPropertyItemName.Name:
                    return _MapAreaDef.Name;
                    
                case MapAreaPropertyItemName.ImageSource:
                    return _MapAreaDef.ImageSource;
                    
                case MapAreaPropertyItemName.Width:
                    // Reading either dimension refreshes the ratio from the area and runs
                    // OnValueChanged with the current value, so the partner row is brought back in
                    // proportion whenever the grid reads the source.
                    ImageAspectRatio = MapAreaDef.Width / MapAreaDef.Height;
                    OnValueChanged(_MapAreaDef.Width);
                    return _MapAreaDef.Width;                    
                case MapAreaPropertyItemName.Height:
                    ImageAspectRatio = MapAreaDef.Width / MapAreaDef.Height;
                    OnValueChanged(_MapAreaDef.Height);
                    return _MapAreaDef.Height;
                    
                default:
                    return null;
                    
            }
            
        }
        #endregion

        #region static methods

        public static ObservableList<PropertyItem> BuildPropertyList(MapArea sourceObject)
        {
            ObservableList<PropertyItem> ret = new ObservableList<PropertyItem>();
            ret.Add(new MapAreaPropertyItem(sourceObject, MapAreaPropertyItemName.Name));            
            ret.Add(new MapAreaPropertyItem(sourceObject, MapAreaPropertyItemName.ImageSource));
            // Both dimensions must be nonzero; a zero height would make the aspect ratio used by
            // the linked rows infinite or undefined.
            if (sourceObject.Width != 0 && sourceObject.Height != 0)
            {
                MapAreaPropertyItem spHeight = new MapAreaPropertyItem(sourceObject, MapAreaPropertyItemName.Height);
                MapAreaPropertyItem spWidth = new MapAreaPropertyItem(sourceObject, MapAreaPropertyItemName.Width);
                ret.Add(spHeight);
                ret.Add(spWidth);
                spHeight.Related = spWidth;
                spWidth.Related = spHeight;
            }
            return ret;
        }

        public static ObservableList<PropertyItem> BuildPropertyList(List<MapArea> sourceList)
        {
            ObservableList<PropertyItem> ret = new ObservableList<PropertyItem>();

            // A null list yields an empty list rather than an error.
            if (sourceList == null)
                return ret;

            // Rows of every area are flattened into one list in the order of the source list.
            foreach (MapArea mp in sourceList)
            {
                ObservableList<Daltemex.Controls.PropertyItem> propList = BuildPropertyList(mp);
                foreach (Daltemex.Controls.PropertyItem pi in propList)
                {
                    ret.Add(pi);
                }
            }

            return ret;
        }
        #endregion
    }

    #region Supporting classes

    internal sealed class MapAreaPropGroupDescription : GroupDescription
    {
        public override object GroupNameFromItem(object item,
                                               int level, System.Globalization.CultureInfo culture)
        {
            MapAreaPropertyItem mpItem = item as MapAreaPropertyItem;

            if (mpItem != null)
            {
                // Rows from different areas that share a name fall into the same group.
                return mpItem.MapAreaDef.Name;
            }

            // Items that are not map-area rows share a single fallback group.
            return "Properties";
        }
    }
    #endregion

}
