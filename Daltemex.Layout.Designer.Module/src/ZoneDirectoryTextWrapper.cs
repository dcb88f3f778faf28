/*
 * Lets the text controls edit the font, color and alignment of every selected DirectoryZone at
 * once. A weak listener on the manager's SelectedZones collection reloads the control values from
 * the selected DirectoryZones each time the selection changes, and enables or disables the
 * controls. Edits made in the controls come back through the On...Changed overrides, which write
 * the value to every selected DirectoryZone through the manager. The CanSet flags are recomputed
 * after each selection change and whenever the manager raises ItemPropertyTypeChanged. No values
 * are loaded until the selection first changes.
 */
namespace Daltemex.Presentation.Design
{
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Linq;
    using System.Windows;
    using System.Windows.Media;

    using Daltemex.Presentation.Zones;

    /// <summary>
    /// Wraps the text properties of the selected <see cref="DirectoryZone"/>s so that they can be edited together.
    /// </summary>
    internal sealed class ZoneDirectoryTextWrapper : TextWrapper, IWeakEventListener
    {
        /// <summary>
        /// Must not be null, because the constructor dereferences it straight away.
        /// </summary>
        private IRibbonZoneManager _Manager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoneDirectoryTextWrapper"/> class.
        /// </summary>
        /// <param name="manager">The manager.</param>
        public ZoneDirectoryTextWrapper(IRibbonZoneManager manager)
        {
            _Manager = manager;

            _Manager.ItemPropertyTypeChanged += _Manager_ItemPropertyTypeChanged;

            // The weak event manager keeps the selection collection from holding this wrapper
            // alive. Updates only arrive if SelectedZones implements INotifyCollectionChanged.
            CollectionChangedEventManager.AddListener(_Manager.SelectedZones as INotifyCollectionChanged, this);
        }

        private void _Manager_ItemPropertyTypeChanged(object sender, PropertyTypeChangedEventArgs e)
        {
            UpdateCanSets();
        }

        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A Move only reorders the selection, so the shown values and the CanSet flags stay as
            // they are.
            if (e.Action != NotifyCollectionChangedAction.Move)
            {
                // Selected zones of other types are ignored when reading values, so a mixed
                // selection shows only the DirectoryZone values.
                var zones = _Manager.SelectedZones.Where(z => z is DirectoryZone).ToArray();

                if (zones.Length > 0)
                {
                    FontFamily fontFamily = GetReferenceProperty<FontFamily>(zones, DirectoryZone.FontFamilyProperty);
                    double? fontSize = GetStructProperty<double>(zones, DirectoryZone.FontSizeProperty);
                    FontWeight? fontBold = GetStructProperty<FontWeight>(zones, DirectoryZone.FontWeightProperty);
                    FontStyle? fontStyle = GetStructProperty<FontStyle>(zones, DirectoryZone.FontStyleProperty);
                    Brush foreground = GetReferenceProperty<Brush>(zones, DirectoryZone.ForegroundProperty);
                    TextAlignment? textAlignment = GetStructProperty<TextAlignment>(zones, DirectoryZone.HorizontalAlignmentProperty);
                    VerticalAlignment? verticalAlignment = GetStructProperty<VerticalAlignment>(zones, DirectoryZone.VerticalAlignmentProperty);

                    BeginInternalUpdate();

                    FontFamily = fontFamily;
                    FontSize = fontSize;
                    // When fontStyle is null, the lifted comparison is true, so FontItalic becomes
                    // true. Oblique also counts as italic.
                    FontItalic = (fontStyle != FontStyles.Normal);
                    // Any weight other than Normal, such as SemiBold, shows as bold, and a null
                    // weight also gives true.
                    FontBold = (fontBold != FontWeights.Normal);
                    Foreground = foreground;
                    TextAlignment = textAlignment;
                    VerticalAlignment = verticalAlignment;

                    EndInternalUpdate();

                    IsEnabled = true;
                }
                else
                {
                    // When no DirectoryZone is selected, the values are cleared and the controls
                    // are disabled.
                    BeginInternalUpdate();

                    FontFamily = null;
                    FontSize = null;
                    FontItalic = false;
                    FontBold = false;
                    Foreground = null;
                    TextAlignment = null;
                    VerticalAlignment = null;

                    EndInternalUpdate();

                    IsEnabled = false;
                }

                UpdateCanSets();
            }
        }

        private void UpdateCanSets()
        {
            CanSetFontFamily = GetCanSetPropertyValue(DirectoryZone.FontFamilyProperty);
            CanSetFontSize = GetCanSetPropertyValue(DirectoryZone.FontSizeProperty);
            CanSetFontItalic = GetCanSetPropertyValue(DirectoryZone.FontStyleProperty);
            CanSetFontBold = GetCanSetPropertyValue(DirectoryZone.FontWeightProperty);
            CanSetForeground = GetCanSetPropertyValue(DirectoryZone.ForegroundProperty);
            CanSetTextAlignment = GetCanSetPropertyValue(DirectoryZone.HorizontalAlignmentProperty);
            CanSetVerticalAlignment = GetCanSetPropertyValue(DirectoryZone.VerticalAlignmentProperty);
        }

        /// <summary>
        /// Determines if all currently selected zones have the capability of
        /// having a specified property set from an instance of this class.
        /// </summary>
        /// <param name="property">The property to query.</param>
        /// <returns><b>true</b> if the property can be set, otherwise <b>false</b>.</returns>
        private bool GetCanSetPropertyValue(DependencyProperty property)
        {
            // This checks SelectedItems rather than only the DirectoryZones, so one item that
            // cannot take the property disables the control. An empty selection gives true for
            // every property.
            foreach (DependencyObject item in _Manager.SelectedItems)
            {
                if (!_Manager.CanSetProperty(item, property))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets a object value representing a specified property.  If more than
        /// one item is selected and the property differs between the items
        /// selected, then a null reference is returned.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="property">The property.</param>
        /// <returns>A <see cref="Object"/> if the values are equal, otherwise a null reference.</returns>
        protected override object GetPropertyValue(DependencyObject item, DependencyProperty property)
        {
            return base.GetPropertyValue(item, property);
        }

        private void SetProperty(DependencyProperty property, object value)
        {
            // The sequence is lazy, so the selection is filtered when the manager enumerates it,
            // inside the BeginUpdate and EndUpdate pair.
            IEnumerable<DependencyObject> zones = _Manager.SelectedZones.Where(z => z is DirectoryZone).Select(z => (DependencyObject)z);

            _Manager.BeginUpdate();
            _Manager.SetProperty(zones, property, value);
            _Manager.EndUpdate();
        }

        protected override void OnTextAlignmentChanged(TextAlignment? newValue, TextAlignment? oldValue)
        {
            // A null value is not written, so clearing the alignment control leaves the zones
            // unchanged. The TextAlignment value is written to
            // DirectoryZone.HorizontalAlignmentProperty.
            if (newValue != null)
            {
                SetProperty(DirectoryZone.HorizontalAlignmentProperty, newValue.Value);
            }
        }

        protected override void OnVerticalAlignmentChanged(VerticalAlignment? newValue, VerticalAlignment? oldValue)
        {
            if (newValue != null)
            {
                SetProperty(DirectoryZone.VerticalAlignmentProperty, newValue.Value);
            }
        }

        protected override void OnFontBoldChanged(bool newValue, bool oldValue)
        {
            // Only Bold or Normal is written, so toggling replaces weights such as SemiBold on
            // every selected zone.
            var v = newValue ? FontWeights.Bold : FontWeights.Normal;
            SetProperty(DirectoryZone.FontWeightProperty, v);
        }

        protected override void OnFontItalicChanged(bool newValue, bool oldValue)
        {
            var v = newValue ? FontStyles.Italic : FontStyles.Normal;
            SetProperty(DirectoryZone.FontStyleProperty, v);
        }

        protected override void OnFontFamilyChanged(FontFamily newValue, FontFamily oldValue)
        {
            // Unlike the nullable properties, a null font family is passed on to the zones as
            // well.
            SetProperty(DirectoryZone.FontFamilyProperty, newValue);
        }

        protected override void OnFontSizeChanged(double? newValue, double? oldValue)
        {
            if (newValue != null)
            {
                SetProperty(DirectoryZone.FontSizeProperty, newValue.Value);
            }
        }

        protected override void OnForegroundChanged(Brush newValue, Brush oldValue)
        {
            SetProperty(DirectoryZone.ForegroundProperty, newValue);
        }

        bool IWeakEventListener.ReceiveWeakEvent(Type managerType, object sender, EventArgs e)
        {
            // Only collection-change events are handled; returning false reports any other event
            // manager as unhandled.
            if (managerType == typeof(CollectionChangedEventManager))
            {
                OnCollectionChanged(sender, e as NotifyCollectionChangedEventArgs);
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
