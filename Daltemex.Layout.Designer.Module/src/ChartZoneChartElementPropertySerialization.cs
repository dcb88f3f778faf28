/*
 * Takes snapshots of chart element property values so that ChartElementPropertyUndoAction can
 * compare a before set with an after set. The zone-level method goes through the chart zone's
 * elements and sends each supported element to an overload that captures a fixed list of its
 * dependency properties. Each capture records the zone path, element id, a declared element type
 * and the property. It also records the serialized value, or the serialized binding when the
 * property is bound. Callers take one snapshot before an edit and one after, and then pass both
 * arrays to GetUndoActions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// One captured property. ChartZonePath, ChartElementId, ChartElementType and
    /// DependencyProperty together form the key used to pair an old capture with a new one.
    /// ValueSerialization is the text that is compared and later deserialized on undo or redo.
    /// </summary>
    public class ChartZoneChartElementPropertySerialization
    {
        public string ChartZonePath { get; private set; }
        public string ChartElementId { get; private set; }
        public Type ChartElementType { get; private set; }
        public DependencyProperty DependencyProperty { get; private set; }
        public string ValueSerialization { get; private set; }
        /// <summary>
        /// Set by the capture methods when the property held a binding. ValueSerialization then
        /// holds the serialized binding, not the current value. It defaults to false.
        /// </summary>
        public bool HasBinding { get; internal set; }

        /// <summary>
        /// All five inputs must be non-null; an empty string is accepted.
        /// </summary>
        public ChartZoneChartElementPropertySerialization(string chartZonePath, string chartElementId, Type chartElementType, DependencyProperty dependencyProperty, string valueSerialization)
        {
            if (chartZonePath == null)
                throw new ArgumentNullException("chartZonePath");
            if (chartElementId == null)
                throw new ArgumentNullException("chartElementId");
            if (chartElementType == null)
                throw new ArgumentNullException("chartElementType");
            if (dependencyProperty == null)
                throw new ArgumentNullException("dependencyProperty");
            if (valueSerialization == null)
                throw new ArgumentNullException("valueSerialization");

            this.ChartZonePath = chartZonePath;
            this.ChartElementId = chartElementId;
            this.ChartElementType = chartElementType;
            this.DependencyProperty = dependencyProperty;
            this.ValueSerialization = valueSerialization;
        }

        /// <summary>
        /// Only ChartAreaElement, ChartConstantLine and ChartAxisElement instances contribute, so
        /// changes to any other element never produce undo actions. The type checks run in that
        /// order, and an element that matches more than one goes to the first matching branch.
        /// Output order follows ChartElements, then each overload's fixed property list.
        /// </summary>
        public static ChartZoneChartElementPropertySerialization[] GetPropertySerializations(ChartZone chartZone, IZoneNameResolver zoneNameResolver)
        {
            var ret = new List<ChartZoneChartElementPropertySerialization>();

            foreach (var element in chartZone.ChartElements)
            {
                if (element is ChartAreaElement)
                {
                    ret.AddRange(GetPropertySerializations(chartZone, (ChartAreaElement)element, zoneNameResolver));
                }
                else if (element is ChartConstantLine)
                {
                    ret.AddRange(GetPropertySerializations(chartZone, (ChartConstantLine)element, zoneNameResolver));
                }
                else if (element is ChartAxisElement)
                {
                    ret.AddRange(GetPropertySerializations(chartZone, (ChartAxisElement)element, zoneNameResolver));
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Captures a fixed list of four properties. Properties not listed here are not tracked, so
        /// edits to them are not undoable through this path.
        /// </summary>
        public static ChartZoneChartElementPropertySerialization[] GetPropertySerializations(ChartZone chartZone, ChartConstantLine element, IZoneNameResolver zoneNameResolver)
        {
            var ret = new ChartZoneChartElementPropertySerialization[]
            {
                GetPropertySerialization(chartZone, element, ChartConstantLine.ShowLineProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartConstantLine.BrushProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartConstantLine.ThicknessProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartConstantLine.ValueProperty, zoneNameResolver),
            };
            return ret;
        }

        public static ChartZoneChartElementPropertySerialization GetPropertySerialization(ChartZone chartZone, ChartConstantLine element, DependencyProperty dependencyProperty, IZoneNameResolver zoneNameResolver)
        {
            // The path is resolved once per property, so capturing one constant line calls GetPath
            // four times.
            var chartZonePath = zoneNameResolver.GetPath(chartZone);
            var value = element.GetValue(dependencyProperty);
            bool hasBinding = false;
            // When the property is bound, the binding itself is serialized instead of its
            // evaluated value, so restoring the capture reinstates the binding.
            if (PropertyExtensionManager.GetPropertyType(element, dependencyProperty) == PropertyType.Binding)
            {
                value = PropertyExtensionManager.GetBinding(element, dependencyProperty);
                hasBinding = true;
            }

            var valueSerialization = ZoneSerializer.Serialize(value);
            // The recorded type is typeof(ChartConstantLine), not element.GetType(). SwapValue
            // matches runtime types exactly, so these must agree for undo to find the element.
            var ret = new ChartZoneChartElementPropertySerialization(chartZonePath, element.Id, typeof(ChartConstantLine), dependencyProperty, valueSerialization) { HasBinding = hasBinding };
            return ret;
        }

        /// <summary>
        /// Fourteen area properties. A property missing from this list is never compared, so its
        /// edits create no undo action.
        /// </summary>
        public static ChartZoneChartElementPropertySerialization[] GetPropertySerializations(ChartZone chartZone, ChartAreaElement element, IZoneNameResolver zoneNameResolver)
        {
            var ret = new ChartZoneChartElementPropertySerialization[]
            {
                GetPropertySerialization(chartZone, element, ChartAreaElement.AreaStyleProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.BarStyleProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.PaletteProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.DataPointLabelBackgroundProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.DataPointLabelFontFamilyProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.DataPointLabelFontSizeProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.DataPointLabelFontStyleProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.DataPointLabelFontWeightProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.DataPointLabelForegroundProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.FunnelStyleProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.ShowGridProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.LineStyleProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.PointMarkerStyleProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAreaElement.ShowPointLabelsProperty, zoneNameResolver)
            };

            return ret;
        }

        /// <summary>
        /// Same capture steps as the ChartConstantLine overload, with typeof(ChartAreaElement)
        /// recorded as the element type.
        /// </summary>
        public static ChartZoneChartElementPropertySerialization GetPropertySerialization(ChartZone chartZone, ChartAreaElement element, DependencyProperty dependencyProperty, IZoneNameResolver zoneNameResolver)
        {
            var chartZonePath = zoneNameResolver.GetPath(chartZone);
            var value = element.GetValue (dependencyProperty);
            bool hasBinding = false;
            if (PropertyExtensionManager.GetPropertyType(element, dependencyProperty) == PropertyType.Binding)
            {
                value = PropertyExtensionManager.GetBinding(element, dependencyProperty);
                hasBinding = true;
            }

            var valueSerialization = ZoneSerializer.Serialize(value);
            var ret = new ChartZoneChartElementPropertySerialization(chartZonePath, element.Id, typeof(ChartAreaElement), dependencyProperty, valueSerialization) { HasBinding = hasBinding };
            return ret;
        }

        /// <summary>
        /// Fourteen axis properties, covering label font, range, step, origin and label settings.
        /// </summary>
        public static ChartZoneChartElementPropertySerialization[] GetPropertySerializations(ChartZone chartZone, ChartAxisElement element, IZoneNameResolver zoneNameResolver)
        {
            var ret = new ChartZoneChartElementPropertySerialization[]
            {
                GetPropertySerialization(chartZone, element, ChartAxisElement.FontFamilyProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.FontSizeProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.FontStyleProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.FontWeightProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.ForegroundProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.FromProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.IsTimeProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.MaxValueProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.MinValueProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.OriginProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.StepProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.LabelFormatProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.LabelRotationProperty, zoneNameResolver),
                GetPropertySerialization(chartZone, element, ChartAxisElement.ShowLabelsProperty, zoneNameResolver)
            };
            return ret;
        }

        /// <summary>
        /// Same capture steps as the other overloads, with typeof(ChartAxisElement) recorded as the
        /// element type.
        /// </summary>
        public static ChartZoneChartElementPropertySerialization GetPropertySerialization(ChartZone chartZone, ChartAxisElement element, DependencyProperty dependencyProperty, IZoneNameResolver zoneNameResolver)
        {
            var chartZonePath = zoneNameResolver.GetPath(chartZone);
            var value = element.GetValue(dependencyProperty);
            bool hasBinding = false;
            if (PropertyExtensionManager.GetPropertyType(element, dependencyProperty) == PropertyType.Binding)
            {
                value = PropertyExtensionManager.GetBinding(element, dependencyProperty);
                hasBinding = true;
            }

            var valueSerialization = ZoneSerializer.Serialize(value);
            var ret = new ChartZoneChartElementPropertySerialization(chartZonePath, element.Id, typeof(ChartAxisElement), dependencyProperty, valueSerialization) { HasBinding = hasBinding };
            return ret;
        }
    }
}
