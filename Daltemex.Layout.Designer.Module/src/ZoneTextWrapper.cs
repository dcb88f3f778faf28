/*
 * Connects a text-formatting control to the zones selected in the ribbon zone manager. When the
 * selection changes, it reads the shared font, colour, alignment and underline values from the
 * selected text-capable zones. It loads them into the inherited properties between
 * BeginInternalUpdate and EndInternalUpdate. When the user changes one of those properties, the
 * overridden change handlers route the new value through SetProperty to the matching zones and to
 * every cell of any selected table. Whether editing is allowed, and which properties may be set,
 * is recomputed after each selection change and each property-type change reported by the manager.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Zones;
using TableCell = Daltemex.Presentation.Zones.TableCell;

namespace Daltemex.Presentation.Design
{
    /// <summary>
    /// A wrapper control for properties that are shared between TextZone, TableCell, and others.
    /// </summary>
    internal sealed class ZoneTextWrapper : TextWrapper, IWeakEventListener
    {
        /// <summary>
        /// Every dependency must report IsEnabled for the control to be editable; changes to any of
        /// them trigger a recheck.
        /// </summary>
        private IEnumerable<IPropertyDependency> _Dependencies;
        /// <summary>
        /// Number of selected zones of the six text-capable types, as of the last non-Move
        /// selection change; it stays 0 until a change is received.
        /// </summary>
        private int _ZoneCount;
        private IRibbonZoneManager _Manager;

        public ZoneTextWrapper(IRibbonZoneManager manager, IEnumerable<IPropertyDependency> dependencies)
        {
            _Manager = manager;
            _Manager.ItemPropertyTypeChanged += new EventHandler<PropertyTypeChangedEventArgs>(_Manager_ItemPropertyTypeChanged);
            // The selection collection is observed through the weak event manager, so that
            // collection keeps no strong reference to this wrapper.
            CollectionChangedEventManager.AddListener(_Manager.SelectedZones as INotifyCollectionChanged, this);

            if (dependencies == null)
                throw new ArgumentNullException("dependencies");
            
            _Dependencies = dependencies;
            foreach (IPropertyDependency dep in dependencies)
                dep.IsEnabledChanged += new EventHandler(dep_IsEnabledChanged);
        }

        void dep_IsEnabledChanged(object sender, EventArgs e)
        {
            IsEnabled = GetIsEditable();
        }

        private bool GetIsEditable()
        {
            // With no matching zones the control is never editable, even if all dependencies are
            // enabled.
            if (_ZoneCount > 0)
                return _Dependencies.All(dp => dp.IsEnabled);
            else
                return false;
        }

        private void _Manager_ItemPropertyTypeChanged(object sender, PropertyTypeChangedEventArgs e)
        {
            UpdateCanSets();
        }

        void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Move only reorders the selection, so the selected set and its shared values cannot
            // change.
            if (e.Action != NotifyCollectionChangedAction.Move)
            {
                // Table zones are included here so their cell values are read through the
                // GetPropertyValue override.
                BaseZone[] selectedZones = (from z in _Manager.SelectedZones
                                            where z is TextZone || 
                                                z is ClockZone || 
                                                z is TableZone ||
                                                z is DirectoryZone ||
                                                z is GaugeZone ||
                                                z is ChartLegendZone
                                            select z).ToArray();

                _ZoneCount = selectedZones.Length;

                bool? underline = GetStructProperty<bool>(selectedZones, TextZone.UnderlineProperty);
                
                if (_ZoneCount > 0)
                {
                    FontFamily fontFamily = GetReferenceProperty<FontFamily>(selectedZones, TextElement.FontFamilyProperty);
                    double? fontSize = GetStructProperty<double>(selectedZones, TextElement.FontSizeProperty);
                    FontWeight? fontWeight = GetStructProperty<FontWeight>(selectedZones, TextElement.FontWeightProperty);
                    FontStyle? fontStyle = GetStructProperty<FontStyle>(selectedZones, TextElement.FontStyleProperty);
                    Brush foreground = GetReferenceProperty<Brush>(selectedZones, TextElement.ForegroundProperty);
                    TextAlignment? textAlignment = GetStructProperty<TextAlignment>(selectedZones, Block.TextAlignmentProperty);
                    VerticalAlignment? verticalAlignment = GetStructProperty<VerticalAlignment>(selectedZones, FrameworkElement.VerticalAlignmentProperty);

                    BeginInternalUpdate();
                    FontFamily = fontFamily;
                    FontSize = fontSize;
                    // A selection that is all Bold gives true and one that is all Normal gives
                    // false.
                    FontItalic = fontStyle != FontStyles.Normal;
                    FontBold = fontWeight != FontWeights.Normal;
                    Foreground = foreground;
                    TextAlignment = textAlignment;
                    VerticalAlignment = verticalAlignment;
                    HasUnderlineTextDecoration = underline == null ? false : underline.Value;
                    EndInternalUpdate();
                }
                else
                {
                    BeginInternalUpdate();
                    FontFamily = null;
                    FontSize = null;
                    FontItalic = false;
                    FontBold = false;
                    Foreground = null;
                    TextAlignment = null;
                    VerticalAlignment = null;
                    LineSpacing = null;
                    HasUnderlineTextDecoration = underline == null ? false : underline.Value;
                    EndInternalUpdate();
                }

                // Enablement and the CanSet flags are recomputed after the values are loaded, on
                // every non-Move change, including one that empties the selection.
                IsEnabled = GetIsEditable();
                UpdateCanSets();
            }
        }

        private void UpdateCanSets()
        {
            // Text alignment is checked against HorizontalAlignmentProperty below, because
            // SetProperty writes text alignment to zones through that property.
            CanSetFontFamily = GetCanSetPropertyValue(TextZone.FontFamilyProperty);
            CanSetFontSize = GetCanSetPropertyValue(TextZone.FontSizeProperty);
            CanSetFontItalic = GetCanSetPropertyValue(TextZone.FontStyleProperty);
            CanSetFontBold = GetCanSetPropertyValue(TextZone.FontWeightProperty);
            CanSetForeground = GetCanSetPropertyValue(TextZone.ForegroundProperty);
            CanSetTextAlignment = GetCanSetPropertyValue(TextZone.HorizontalAlignmentProperty);
            CanSetVerticalAlignment = GetCanSetPropertyValue(FrameworkElement.VerticalAlignmentProperty);
            CanSetUnderlineTextDecoration = GetCanSetPropertyValue(TextZone.UnderlineProperty);
        }

        private bool GetCanSetPropertyValue(DependencyProperty property)
        {
            // Returns false as soon as any selected item fails a check, and true for an empty
            // selection.
            foreach (DependencyObject item in _Manager.SelectedItems)
            {
                // Gauge and chart legend zones refuse both horizontal and vertical alignment.
                if ((item is GaugeZone || item is ChartLegendZone) && (property == TextZone.HorizontalAlignmentProperty || property == FrameworkElement.VerticalAlignmentProperty))
                    return false;
                    
                // Underline is offered only when every selected item is a TextZone.
                if (property == TextZone.UnderlineProperty && !(item is TextZone))
                    return false;

                if (!_Manager.CanSetProperty(item, property))
                    return false;
            }

            return true;            
        }

        /// <summary>
        /// Supplies per-item values to the base class; a table with cells is read from its cells
        /// instead of from the zone itself.
        /// </summary>
        protected override object GetPropertyValue(DependencyObject item, DependencyProperty property)
        {
            TableZone table = item as TableZone;
            if (table != null && table.Cells.Count > 0)
            {
                // Cells carry vertical placement as VerticalContentAlignment, the same property
                // SetProperty writes to cells.
                if (property == FrameworkElement.VerticalAlignmentProperty)
                    property = Control.VerticalContentAlignmentProperty;

                object firstCellValue = table.Cells.FirstOrDefault().GetValue(property);

                if (firstCellValue == null)
                    return null;

                // Yields the shared value only if every cell agrees, by Equals or by reference.
                // For example, cell font sizes 12, 12 and 14 give null, which shows as a mixed
                // value.
                foreach (TableCell cell in table.Cells.Skip(1))
                {
                    object cellValue = cell.GetValue(property);

                    if (!firstCellValue.Equals(cellValue) && firstCellValue != cellValue)
                        return null;
                }

                return firstCellValue;
            }
            else
            {
                TextZone text = item as TextZone;
                // Text zones store text alignment as their HorizontalAlignment, so that value is
                // read instead.
                if (text != null && property == Block.TextAlignmentProperty)
                    return text.HorizontalAlignment;

                return base.GetPropertyValue(item, property);
            }
        }

        private void SetProperty(DependencyProperty property, object value)
        {
            // Tables are left out of this list and handled cell by cell below. The query is
            // deferred and is evaluated when the manager enumerates it.
            IEnumerable<DependencyObject> items = (from z in _Manager.SelectedZones
                                                   where z is TextZone || 
                                                        z is ClockZone || 
                                                        z is DirectoryZone ||
                                                        z is GaugeZone ||
                                                        z is ChartLegendZone 
                                                   select (DependencyObject)z);

            // All zone and cell writes happen between the manager's BeginUpdate and EndUpdate.
            _Manager.BeginUpdate();

            if (property == Block.TextAlignmentProperty)
                _Manager.SetProperty(items, TextZone.HorizontalAlignmentProperty, value);
            else
                _Manager.SetProperty(items, property, value);

            // The remap comes after the zone write, so zones get VerticalAlignment and table cells
            // get VerticalContentAlignment. Text alignment is not remapped for cells and is
            // written as Block.TextAlignmentProperty.
            if (property == FrameworkElement.VerticalAlignmentProperty)
                property = Control.VerticalContentAlignmentProperty;

            foreach (TableZone table in _Manager.SelectedZones.OfType<TableZone>())
                foreach (TableCell cell in table.Cells)
                    _Manager.SetProperty(cell, property, value);

            _Manager.EndUpdate();
        }

        public void ToggleBullet()
        {
            // Single throws unless exactly one zone is selected, and the cast throws if that zone
            // is not a TextZone.
            TextZone text = (TextZone)_Manager.SelectedZones.Single();
            text.ToggleBullets();
        }

        public void ToggleNumbering()
        {
            TextZone text = (TextZone)_Manager.SelectedZones.Single();
            text.ToggleNumbering();
        }

        protected override void OnTextAlignmentChanged(TextAlignment? newValue, TextAlignment? oldValue)
        {
            // A null value, which stands for a mixed selection, is not written to any zone.
            if (newValue != null)
                SetProperty(Block.TextAlignmentProperty, newValue.Value);
        }

        protected override void OnVerticalAlignmentChanged(VerticalAlignment? newValue, VerticalAlignment? oldValue)
        {
            if (newValue != null)
                SetProperty(FrameworkElement.VerticalAlignmentProperty, newValue.Value);
        }

        protected override void OnFontBoldChanged(bool newValue, bool oldValue)
        {
            // The check box maps to only two weights, so unchecking writes Normal rather than
            // restoring any other weight.
            FontWeight value = newValue ? FontWeights.Bold : FontWeights.Normal;
            SetProperty(TextElement.FontWeightProperty, value);
        }

        protected override void OnFontItalicChanged(bool newValue, bool oldValue)
        {
            FontStyle value = newValue ? FontStyles.Italic : FontStyles.Normal;
            SetProperty(TextElement.FontStyleProperty, value);
        }

        protected override void OnFontFamilyChanged(FontFamily newValue, FontFamily oldValue)
        {
            // The family is forwarded as given, including null.
            SetProperty(TextElement.FontFamilyProperty, newValue);
        }

        protected override void OnFontSizeChanged(double? newValue, double? oldValue)
        {
            // A null size, which stands for mixed sizes, writes nothing.
            if(newValue !=null)
                SetProperty(TextElement.FontSizeProperty, newValue.Value);
        }

        protected override void OnForegroundChanged(Brush newValue, Brush oldValue)
        {
            SetProperty(TextElement.ForegroundProperty, newValue);
        }

        protected override void OnHasUnderlineTextDecorationChanged(bool newValue, bool oldValue)
        {
            SetProperty(TextZone.UnderlineProperty, newValue);
        }

        /// <summary>
        /// Only collection-change notifications from CollectionChangedEventManager are handled.
        /// Returning true reports them as handled, and any other manager type gets false.
        /// </summary>
        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            if (managerType == typeof(CollectionChangedEventManager))
            {
                OnCollectionChanged(sender, e as NotifyCollectionChangedEventArgs);
                return true;
            }
            else
                return false;
        }
    }
}
