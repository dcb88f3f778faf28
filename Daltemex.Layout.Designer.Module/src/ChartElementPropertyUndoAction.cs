/*
 * Builds and applies undo entries for property changes on chart elements inside a chart zone.
 * GetUndoActions compares two sets of captured property serializations, pairing entries by zone
 * path, element id, element type and property, and creates one action for each pair whose value
 * really changed. Each action keeps only those keys and the two serialized values. On undo or redo
 * it resolves the zone from its path, finds the element again, deserializes the stored value and
 * sets it. Bound values are compared after DataReference and Key attributes are removed, so a
 * difference only in those attributes yields no action.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using Daltemex.Presentation.ChartElements;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
    public class ChartElementPropertyUndoAction : ZoneUndoAction
    {
        /// <summary>
        /// The element is identified by its id plus its exact runtime type and is looked up again
        /// on each undo or redo, so the action holds no reference to the live element.
        /// </summary>
        private string _ChartElementId;
        private Type _ChartElementType;
        private DependencyProperty _DependencyProperty;
        private string _OldValueSerialization;
        private string _NewValueSerialization;

        public ChartElementPropertyUndoAction(string chartZonePath, string chartElementId, Type chartElementType, DependencyProperty dependencyProperty, string oldValueSerialization, string newValueSerialization, IServiceProvider serviceProvider)
            : base(chartZonePath, serviceProvider)
        {
            _ChartElementId = chartElementId;
            _ChartElementType = chartElementType;
            _DependencyProperty = dependencyProperty;
            _OldValueSerialization = oldValueSerialization;
            _NewValueSerialization = newValueSerialization;
        }

        protected override void UndoCore()
        {
            // Undo and redo differ only in which stored string they deserialize; both then apply
            // the value through SwapValue.
            var value = GetUndoValue();
            SwapValue(value);
        }

        private object GetUndoValue()
        {
            var value = ZoneSerializer.Deserialize(_OldValueSerialization, this._ServiceProvider);
            return value;
        }

        protected override void RedoCore()
        {
            var value = GetRedoValue();
            SwapValue(value);
        }

        private object GetRedoValue()
        {
            var value = ZoneSerializer.Deserialize(_NewValueSerialization, this._ServiceProvider);
            return value;
        }

        /// <summary>
        /// Finds the element whose Id matches and whose runtime type equals the recorded type
        /// exactly, so an instance of a derived type does not match. If several elements share id
        /// and type, the first in ChartElements is used. The value is set through
        /// PropertyUndoAction.SetPropertyValue.
        /// </summary>
        private void SwapValue(object value)
        {
            // The stored path is expected to resolve to a ChartZone, because GetZone<T> gives null
            // for a zone of any other kind.
            var zone = GetZone<ChartZone>();
            var element = zone.ChartElements.Where(item => item.Id == _ChartElementId && item.GetType() == _ChartElementType).FirstOrDefault();
            var property = _DependencyProperty;

            // Throws with the id and type name when no element matches, instead of skipping the
            // change.
            if (element == null)
            {
                var message = string.Format(CultureInfo.InvariantCulture, "Could not find the chart element with Id '{0}' and Type '{1}'.", _ChartElementId, _ChartElementType.Name);
                throw new Exception(message);
            }

            PropertyUndoAction.SetPropertyValue(zone, element, property, value);
        }

        /// <summary>
        /// Iterates the old set only, so a property captured only in the new set never produces an
        /// action. For each old entry, the first new entry with the same four keys is its partner.
        /// Example: old and new both hold Palette for element "a1"; if their texts differ and
        /// neither is a binding, one action results; if the texts are equal, none results.
        /// </summary>
        public static ChartElementPropertyUndoAction[] GetUndoActions(ChartZoneChartElementPropertySerialization[] oldSerializations, ChartZoneChartElementPropertySerialization[] newSerializations, IServiceProvider serviceProvider)
        {
            var undoActions = new List<ChartElementPropertyUndoAction>();

            foreach (var oldSerialization in oldSerializations)
            {
                var newSerialization = newSerializations.Where(item => item.ChartZonePath == oldSerialization.ChartZonePath && item.ChartElementId == oldSerialization.ChartElementId && item.ChartElementType == oldSerialization.ChartElementType && item.DependencyProperty == oldSerialization.DependencyProperty).FirstOrDefault();
                if (newSerialization == null) continue;

                ChartElementPropertyUndoAction undoAction = null;
                // Ordinal string comparison; identical serializations produce no action.
                if (newSerialization.ValueSerialization != oldSerialization.ValueSerialization)
                {
                    if (newSerialization.HasBinding && oldSerialization.HasBinding)
                    {
                        // In order to decide if certain bindings have changed, we have to remove the references and keys from the serializations.
                        if (PropertyBindingsAreDifferent(oldSerialization.ValueSerialization, newSerialization.ValueSerialization))
                        {
                            undoAction = GetUndoAction(oldSerialization, newSerialization, serviceProvider);
                        }
                    }
                    else
                    {
                        // When at most one side is a binding, any text difference counts as a
                        // change.
                        undoAction = GetUndoAction(oldSerialization, newSerialization, serviceProvider);
                    }
                }

                if (undoAction != null)
                    undoActions.Add(undoAction);
            }

            return undoActions.ToArray();
        }

        public static ChartElementPropertyUndoAction GetUndoAction(ChartZoneChartElementPropertySerialization oldSerialization, ChartZoneChartElementPropertySerialization newSerialization, IServiceProvider serviceProvider)
        {
            string chartZonePath = oldSerialization.ChartZonePath;
            string chartElementId = oldSerialization.ChartElementId;
            Type chartElementType = oldSerialization.ChartElementType;
            DependencyProperty dependencyProperty = oldSerialization.DependencyProperty;
            string oldValueSerialization = oldSerialization.ValueSerialization;
            string newValueSerialization = newSerialization.ValueSerialization;

            var undoAction = new ChartElementPropertyUndoAction(chartZonePath, chartElementId, chartElementType, dependencyProperty, oldValueSerialization, newValueSerialization, serviceProvider);
            return undoAction;
        }

        /// <summary>
        /// Parses both texts as XML and strips DataReference and Key from every element. It then
        /// compares them structurally with XNodeEqualityComparer. Example: two bindings that differ
        /// only in Key="a" versus Key="b" compare equal, and the method returns false.
        /// </summary>
        private static bool PropertyBindingsAreDifferent(string oldSerialization, string newSerialization)
        {
            bool ret = false;

            try
            {
                var oldElement = XElement.Parse(oldSerialization);
                var newElement = XElement.Parse(newSerialization);

                RemoveReferenceAttributeValues(oldElement);
                RemoveReferenceAttributeValues(newElement);

                var xelementComparer = new XNodeEqualityComparer();
                ret = !xelementComparer.Equals(oldElement, newElement);

            }
            catch (Exception exception)
            {
                // OutOfMemoryException is rethrown; any other failure, such as text that is not
                // well-formed XML, leads to true.
                if (exception is OutOfMemoryException) throw;

                // We are not certain.  So we have to say the properties are different.
                ret = true;
            }

            return ret;
        }

        /// <summary>
        /// SetAttributeValue with a null value removes the attribute and does nothing when it is
        /// absent, so elements without these attributes are left unchanged.
        /// </summary>
        private static void RemoveReferenceAttributeValues(XElement element)
        {
            var descendants = element.DescendantsAndSelf();

            foreach (var descendant in descendants)
            {
                descendant.SetAttributeValue((XName)"DataReference", null);
                descendant.SetAttributeValue((XName)"Key", null);
            }
        }
    }
}
