/*
 * Builds a new WebZoneModern from an existing one during zone conversion. It copies position,
 * size, browser and viewport bounds, timing, reflection, visual and transition settings, then
 * picks a renderer and marks the result as converted. Any exception in that path makes the method
 * return null, so callers must check for null. A second helper uses reflection to copy each public
 * property that has a setter from one WebZoneModern to another, skipping any property whose get or
 * set throws. The two helpers share no state and can be called in any order.
 */
using Daltemex.Common;
using Daltemex.Controls;
using Daltemex.Data;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Module;
using Daltemex.Module.Client;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Media3D;
using Daltemex.Presentation.Zones;
using System;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using Daltemex.BackboneShared;
using System.Windows.Controls;
using Daltemex.Moxie.PropertyEditor;

namespace Daltemex.Presentation.Design
{
    public partial class LayoutDesignerModule : AddInBase
    {
        #region Fields

        /// <summary>
        /// Static and readonly, so one value is fixed for every instance of the module.
        /// </summary>
        private static readonly Guid _applicationId = new Guid("5f7a6d56-bab7-47b1-976f-f13b53446274");
        /// <summary>
        /// Initialized to null and readonly, so it stays null for the lifetime of the type.
        /// </summary>
        private static readonly string _moduleGroup = null;

        #endregion

        #region Methods
        #region OnInitialize

        /// <summary>
        /// Returns a fresh zone built from the given one, or null if any getter, setter or renderer
        /// step throws; the input zone is only read, never changed.
        /// </summary>
        private Daltemex.Presentation.Zones.WebZoneModern CopyZoneToWebZoneModren(Daltemex.Presentation.Zones.WebZoneModern geckoWebZone)
        {
            try
            {
                // WebRenderer and Source are left out of this initializer and set after it. A null
                // input or a throwing accessor anywhere here jumps straight to the catch below.
                Daltemex.Presentation.Zones.WebZoneModern webModern = new Daltemex.Presentation.Zones.WebZoneModern()
                {
                    AdornerRotationAngle = geckoWebZone.AdornerRotationAngle,
                    Top = geckoWebZone.Top,
                    Left = geckoWebZone.Left,
                    Width = geckoWebZone.Width,
                    Height = geckoWebZone.Height,
                    BrowserLeft = geckoWebZone.BrowserLeft,
                    BrowserTop = geckoWebZone.BrowserTop,
                    BrowserWidth = geckoWebZone.BrowserWidth,
                    BrowserHeight = geckoWebZone.BrowserHeight,
                    BeginTime = geckoWebZone.BeginTime,
                    Duration = geckoWebZone.Duration,
                    JsVariables = geckoWebZone.JsVariables,
                    Name = geckoWebZone.Name,
                    Reflection = geckoWebZone.Reflection,
                    ReflectionDistance = geckoWebZone.ReflectionDistance,
                    ReflectionHeight = geckoWebZone.ReflectionHeight,
                    ReflectionTransparency = geckoWebZone.ReflectionTransparency,
                    ViewportHeight = geckoWebZone.ViewportHeight,
                    ViewportLeft = geckoWebZone.ViewportLeft,
                    ViewportTop = geckoWebZone.ViewportTop,
                    ViewportWidth = geckoWebZone.ViewportWidth,
                    ContentClipToBounds = geckoWebZone.ContentClipToBounds,
                    Stretch = geckoWebZone.Stretch,
                    AllowDrop = geckoWebZone.AllowDrop,
                    Background = geckoWebZone.Background,
                    CacheMode = geckoWebZone.CacheMode,
                    Clip = geckoWebZone.Clip,
                    ClipToBounds = geckoWebZone.ClipToBounds,
                    DebugLinesOn = geckoWebZone.DebugLinesOn,
                    Effect = geckoWebZone.Effect,
                    Focusable = geckoWebZone.Focusable,
                    IsEnabled = geckoWebZone.IsEnabled,
                    IsManipulationEnabled = geckoWebZone.IsManipulationEnabled,
                    IsLocked = geckoWebZone.IsLocked,
                    IsHitTestVisible = geckoWebZone.IsHitTestVisible,
                    Opacity = geckoWebZone.Opacity,
                    OpacityBrush = geckoWebZone.OpacityBrush,
                    OpacityMask = geckoWebZone.OpacityMask,
                    RenderSize = geckoWebZone.RenderSize,
                    RefreshTime = geckoWebZone.RefreshTime,
                    RenderTransform = geckoWebZone.RenderTransform,
                    RenderTransformOrigin = geckoWebZone.RenderTransformOrigin,
                    RotationAngle = geckoWebZone.RotationAngle,
                    TransitionIn = geckoWebZone.TransitionIn,
                    TransitionOut = geckoWebZone.TransitionOut,
                    Transparency = geckoWebZone.Transparency,
                    ZoneEffect = geckoWebZone.ZoneEffect,
                    ShowScrollbars = geckoWebZone.ShowScrollbars
                };
                // Only Gecko maps to GeckoAxHost; any other renderer value, for example
                // ChromiumWebBrowser, becomes ChromiumWebBrowser.
                if (geckoWebZone.WebRenderer == WebRendererType.Gecko)
                {
                    webModern.WebRenderer = WebRendererType.GeckoAxHost;
                }
                else
                {
                    webModern.WebRenderer = WebRendererType.ChromiumWebBrowser;
                }
                // Flags the new zone as the product of a conversion rather than a zone created
                // directly.
                webModern.IsFromConversion = true;
                // Source is written through the dependency property with SetValue, which stores
                // the local value directly instead of going through the CLR property wrapper.
                webModern.SetValue(WebZoneModern.SourceProperty, geckoWebZone.Source);

                return webModern;
            }
            catch (Exception ex)
            {
                // The exception is discarded; callers only see the null result.
                return null;
            }
        }

        /// <summary>
        /// Copies property values between two zones of the same type, so the destination ends up
        /// sharing whatever values the source getters return.
        /// </summary>
        private void CopyProperties(Daltemex.Presentation.Zones.WebZoneModern source, Daltemex.Presentation.Zones.WebZoneModern destination)
        {
            // Both lists come from the same type, so every source property has a destination
            // property with the same name and type, and the Any check below always finds it.
            var sourceProperties = typeof(Daltemex.Presentation.Zones.WebZoneModern).GetProperties().ToList();
            var destinationProperties = typeof(Daltemex.Presentation.Zones.WebZoneModern).GetProperties().ToList();
            foreach (var sourceProperty in sourceProperties)
            {
                // Accommodate two things here:
                // 1. Cover cases where destination doesn't have a mathcing property name
                // 2. Cover cases where there is a name match but the types don't match

                if (destinationProperties.Any(x => x.Name == sourceProperty.Name && x.PropertyType == sourceProperty.PropertyType))
                {
                    // Destinatioin zone has a property of the same name and the same type as the source

                    // Get the destination property of same name
                    PropertyInfo destinationProperty = destinationProperties.First(x => x.Name == sourceProperty.Name && x.PropertyType == sourceProperty.PropertyType);

                    // Copy the value from same named property in source zone to the same-named property in destination zone,
                    //   except when the destination can't be written to.
                    try
                    {
                        // Get-only properties report CanWrite as false and are skipped without an
                        // attempt to set them.
                        if (destinationProperty.CanWrite)
                        {
                            // A throw here, for example from an indexer property read without
                            // index arguments, is caught per property, so the remaining properties
                            // are still copied.
                            destinationProperty.SetValue(destination, sourceProperty.GetValue(source));
                        }
                    }
                    catch (Exception ex)
                    {
                        // One case where this can occur is with read-only properties, i.e. those that don't have a 'set'
                    }
                }
            }
        }
        #endregion
        #endregion
    }
}
