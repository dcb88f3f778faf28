/*
 * Holds small predicates the ribbon uses to classify data references and to read the selected
 * media zone's type, plus an immutable item type that describes a zone entry by its factory, name
 * and image.
 */
using ComponentArt.Win.DataVisualization;
using ComponentArt.Win.DataVisualization.Gauges;
using DevComponents.Collections;
using DevComponents.WpfRibbon;
using Microsoft.Win32;
using Daltemex.Controls;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Design.Views.Ribbon;
using Daltemex.Presentation.Zones;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using UserControl = System.Windows.Controls.UserControl;
using Validation = System.Windows.Controls.Validation;
using System.Security.Cryptography;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// Interaction logic for Ribbon.xaml
    /// </summary>
    public partial class Ribbon
    {
        /// <summary>
        /// True only when the reference exists, has a data source and points at either a data-sheet
        /// range or a single data item; any other pointer type gives false.
        /// </summary>
        private static bool IsRangeOrItemReference(IDataReference reference)
        {
            return reference != null && reference.DataSource != null
                && (reference.Pointer.Type == PointerType.DataSheetRange ||
                reference.Pointer.Type == PointerType.DataItem);
        }
        private static MediaZone.MediaType GetSelectedMediaType(MediaZone z) { return z.SelectedMediaType; }
        /// <summary>
        /// A range counts only when its data item is a BackboneDataSheetRange with more than one
        /// column; a null reference or another pointer type gives false.
        /// </summary>
        private static bool IsMultiColumnRange(IDataReference p) { return p != null && p.Pointer.Type == PointerType.DataSheetRange && p.GetDataItem() is BackboneDataSheetRange && (p.GetDataItem() as BackboneDataSheetRange).Columns > 1; }
        /// <summary>
        /// True for one-row or one-column ranges: a 1×5 or 3×1 range passes, but a 2×2 range does
        /// not.
        /// </summary>
        private static bool IsSingleRowOrColumnRange(IDataReference p) { return p != null && p.Pointer.Type == PointerType.DataSheetRange && p.GetDataItem() is BackboneDataSheetRange && ((p.GetDataItem() as BackboneDataSheetRange).Rows == 1 || (p.GetDataItem() as BackboneDataSheetRange).Columns == 1); }

        /// <summary>
        /// Its properties are set only by the constructor, so an item's factory, name and image
        /// never change after creation.
        /// </summary>
        private class ZoneRibbonItem
        {
            public string Name { get; private set; }
            public ImageSource Image { get; private set; }
            public ElementFactory Factory { get; private set; }

            public ZoneRibbonItem(ElementFactory factory, string name, ImageSource image)
            {
                Name = name;
                Factory = factory;
                Image = image;
            }
        }
    }
}
