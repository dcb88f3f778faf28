/*
 * Registers property-editor wrappers for text, video capture, web, modern web and table zones,
 * filing each under a PropertyGroup and, where it is passed one, the Dependency of a source such
 * as _ScrollingEnabled or _wpfRendererCompatible. ValueChanged handlers on controlling properties
 * (scrolling flag, web renderer, alternate row colour, font auto-decrease) set the IsEnabled of
 * those sources. ComputeWebZonesSelection stores the selected web zones in _webZones and sets
 * _wpfRendererCompatible from their renderers. EnsureWebPropertyState later reads _webZones to
 * lock the source editor when more than one web zone is selected. The handler factories at the end
 * build EventHandlers that close over a dependency source.
 */
using System;
using System.Linq;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources.Web;

namespace Daltemex.Presentation.Design
{
  ///  <summary>
  ///This is the default implementation of the LayoutDesigner componenet.
  ///  </summary>
  internal sealed partial class LayoutDesigner : IEffectManager, IRibbonZoneManager, IDesignSurfaceZoneManager, IServiceProvider, IDesignerManager, ITableEditorManager, ITimelineManager, ILayoutDesigner, IZoneActionManager, IActionManager, IZoneArrangeManager, IZoneEditorManager, IZoneManager, IZonePropertyManager, IPropertyManager
  {
    #region Zone Specific

    ///  <summary>
    ///Creates the text zone properties.
    ///  </summary>
    private void CreateTextZoneProperties ()
    {
      // Scrolling
      CreatePropertyWrapper(TextZone.ScrollingProperty, PropertyGroup.Scrolling).ValueChanged += GetValueChangeEventHandler(this._ScrollingEnabled);
      // Speed, direction, end spacing and text flow direction all hang on _ScrollingEnabled, which
      // the handler on ScrollingProperty sets from its value; for example, scrolling false sets
      // IsEnabled false.
      CreatePropertyWrapper(TextZone.ScrollSpeedProperty, PropertyGroup.Scrolling, new IPropertyDependency[] {this._ScrollingEnabled.Dependency});
      CreatePropertyWrapper(TextZone.ScrollDirectionProperty, PropertyGroup.Scrolling, new IPropertyDependency[] {this._ScrollingEnabled.Dependency});
      CreatePropertyWrapper(TextZone.ScrollEndSpacingProperty, PropertyGroup.Scrolling, new IPropertyDependency[] {this._ScrollingEnabled.Dependency});
      CreatePropertyWrapper(TextZone.ScrollTextFlowDirectionProperty, PropertyGroup.Scrolling, new IPropertyDependency[] {this._ScrollingEnabled.Dependency});

      // Text
      CreatePropertyWrapper(TextZone.FontFamilyProperty, PropertyGroup.Text, new IPropertyDependency[] {this._FontsEnabled.Dependency});
      CreatePropertyWrapper(TextZone.FontSizeProperty, PropertyGroup.Text, new IPropertyDependency[] {this._FontsEnabled.Dependency});
      CreatePropertyWrapper(TextZone.FontStyleProperty, PropertyGroup.Text, new IPropertyDependency[] {this._FontsEnabled.Dependency});
      CreatePropertyWrapper(TextZone.FontWeightProperty, PropertyGroup.Text, new IPropertyDependency[] {this._FontsEnabled.Dependency});
      CreatePropertyWrapper(TextZone.UnderlineProperty, PropertyGroup.Text, new IPropertyDependency[] {this._FontsEnabled.Dependency});
      CreatePropertyWrapper(TextZone.ForegroundProperty, PropertyGroup.Text, new IPropertyDependency[] {this._FontsEnabled.Dependency});
      CreatePropertyWrapper(TextZone.HorizontalAlignmentProperty, PropertyGroup.Text, new IPropertyDependency[] {this._FontsEnabled.Dependency});
      CreatePropertyWrapper(TextZone.VerticalAlignmentProperty, PropertyGroup.Text, new IPropertyDependency[] {this._FontsEnabled.Dependency});
      // Data format uses its own source, _DataFormatEnabled, which EnsureDataFormatEnabledDisabled
      // sets from the selected zones' data sources, not from the fonts source.
      CreatePropertyWrapper(TextZone.DataFormatDescriptorProperty, PropertyGroup.Text, new IPropertyDependency[] {this._DataFormatEnabled.Dependency});
      CreatePropertyWrapper(TextZone.FontSizeAutoDecreaseProperty, PropertyGroup.Text, new IPropertyDependency[] { this._TextAutoDecreaseEnabled.Dependency }).ValueChanged += TextAutoDecreaseValueChanged;
      // The minimum size is tied to _TextAutoDecreaseMinEnabled, a different source from the one
      // on the auto-decrease property itself.
      CreatePropertyWrapper(TextZone.MinAutoDecreaseFontSizeProperty, PropertyGroup.Text, new IPropertyDependency[] {this._TextAutoDecreaseMinEnabled.Dependency});
    }

    ///  <summary>
    ///Creates the video capture64 properties.
    ///  </summary>
    private void CreateVideoCapture64Properties ()
    {
      // Only the audio capture index is filed under Audio; the remaining capture settings go under
      // Video and take no dependency.
      CreatePropertyWrapper(VideoCapture64Zone.AudioCaptureIndexProperty, PropertyGroup.Audio);
      CreatePropertyWrapper(VideoCapture64Zone.CaptureCardIndexProperty, PropertyGroup.Video);
      CreatePropertyWrapper(VideoCapture64Zone.CaptureResolutionProperty, PropertyGroup.Video);
      CreatePropertyWrapper(VideoCapture64Zone.UseEVRProperty, PropertyGroup.Video);
      CreatePropertyWrapper(VideoCapture64Zone.FPSProperty, PropertyGroup.Video);
      CreatePropertyWrapper(VideoCapture64Zone.DebugProperty, PropertyGroup.Video);

      // After registration, the media audio and balance sources are turned on and
      // _VideoCapture64ZoneSelectedEnabled is turned off.
      this._MediaZoneAudio.IsEnabled = true;
      this._MediaZoneBalance.IsEnabled = true;
      this._VideoCapture64ZoneSelectedEnabled.IsEnabled = false;
    }

    ///  <summary>
    ///Creates the web zone properties.
    ///  </summary>
    private void CreateWebZoneProperties ()
    {
      // Source
      CreatePropertyWrapper(WebZone.WebRendererProperty, PropertyGroup.Source).ValueChanged += (s, e) => EnsureWebPropertyState(s, e);
      // Browser position, refresh time, scrollbars and JS variables take no dependency, so their
      // editors do not follow the renderer; the size and viewport wrappers below depend on
      // _wpfRendererCompatible.
      CreatePropertyWrapper(WebZone.BrowserLeftProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZone.BrowserTopProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZone.BrowserWidthProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZone.BrowserHeightProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZone.ViewportLeftProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZone.ViewportTopProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZone.ViewportWidthProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZone.ViewportHeightProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZone.RefreshTimeProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZone.ShowScrollbarsProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZone.JsVariablesProperty, PropertyGroup.Source);
    }

    /// <summary>
    /// Mirrors CreateWebZoneProperties for WebZoneModern, with the same renderer handler, and adds
    /// automation tasks gated by _WebZoneZoneModernAutomationEnabled.
    /// </summary>
    private void CreateWebZoneModernProperties ()
    {
      // Source
      CreatePropertyWrapper(WebZoneModern.WebRendererProperty, PropertyGroup.Source).ValueChanged += (s, e) => EnsureWebPropertyState(s, e);
      CreatePropertyWrapper(WebZoneModern.BrowserLeftProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZoneModern.BrowserTopProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZoneModern.BrowserWidthProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZoneModern.BrowserHeightProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZoneModern.ViewportLeftProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZoneModern.ViewportTopProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZoneModern.ViewportWidthProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZoneModern.ViewportHeightProperty, PropertyGroup.Source, new IPropertyDependency[] { this._wpfRendererCompatible.Dependency });
      CreatePropertyWrapper(WebZoneModern.RefreshTimeProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZoneModern.ShowScrollbarsProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZoneModern.JsVariablesProperty, PropertyGroup.Source);
      CreatePropertyWrapper(WebZoneModern.WebAutomationTasksProperty, PropertyGroup.Source, new IPropertyDependency[] { this._WebZoneZoneModernAutomationEnabled.Dependency });
    }

    /// <summary>
    /// Runs on a renderer change; senders that are not a PropertyWrapper, or that have no Manager,
    /// are ignored.
    /// </summary>
    private void EnsureWebPropertyState (object sender, System.EventArgs args)
    {
      if (sender is PropertyWrapper propWrapper && propWrapper.Manager != null)
      {
        // _webZones is filled by ComputeWebZonesSelection. With two or more web zones the source
        // editor is made non-editable; a null array or a single zone leaves it alone here.
        if (this._webZones != null && this._webZones.Length > 1)
        {
          this._sourceWrapper.DisableEdit();
        }

        // If the value is not a WebRendererType (for example null), both sources keep their
        // current state.
        if (propWrapper.Value is WebRendererType)
        {
          var renderEngine = (WebRendererType)propWrapper.Value;
          // The WPF-compatible group is turned on for a WPF renderer and off for any other
          // renderer.
          this._wpfRendererCompatible.IsEnabled = WebRendererFactory.IsWpfRenderer(renderEngine);

          // Automation is allowed for any renderer except Cef and WebKit; for example WebView2
          // enables it and Cef disables it.
          this._WebZoneZoneModernAutomationEnabled.IsEnabled = renderEngine != WebRendererType.Cef && renderEngine != WebRendererType.WebKit;
        }
      }
    }

    /// <summary>
    /// Returns false when no web zones are selected and true when exactly one is selected, whatever
    /// else is selected. With two or more it returns true only if every selected zone is a web or
    /// modern web zone. Each path also sets _wpfRendererCompatible.
    /// </summary>
    private bool ComputeWebZonesSelection ()
    {
      // Cached for EnsureWebPropertyState, which checks its length.
      this._webZones = this.SelectedZones.Where(z => z.ZoneType == ZoneType.Web || z.ZoneType == ZoneType.WebModern).ToArray();
      var webzoneCount = this._webZones.Length;

      if (webzoneCount == 0)
      {
        // With no web zone selected, the compatibility source is reset to enabled.
        this._wpfRendererCompatible.IsEnabled = true;
        return false;
      }
      if (webzoneCount == 1)
      {
        // A single zone that is not a WebZone is taken to be a WebZoneModern, and its renderer
        // decides compatibility.
        var m_Webzone = this._webZones[0] as WebZone;

        if (m_Webzone == null)
        {
          var moWebzone = this._webZones[0] as WebZoneModern;
          this._wpfRendererCompatible.IsEnabled = WebRendererFactory.IsWpfRenderer(moWebzone.WebRenderer);
        }
        else
        {
          this._wpfRendererCompatible.IsEnabled = WebRendererFactory.IsWpfRenderer(m_Webzone.WebRenderer);
        }
        return true;
      }


      // With several web zones, the classic zones are gathered for the checks below and the source
      // editor is locked.
      var meterWebZones = this._webZones.Where(z => z.ZoneType == ZoneType.Web).OfType<WebZone>().ToArray();
      this._sourceWrapper.DisableEdit();

      // Case 1: All Zones are Meter Webzones
      if (webzoneCount == meterWebZones.Length)
      {
        // Classic-only selection: compatible only when every renderer is InternetExplorer; IE plus
        // IE gives true, IE plus Gecko gives false.
        if (meterWebZones.All(z => z.WebRenderer == WebRendererType.InternetExplorer))
        {
          this._wpfRendererCompatible.IsEnabled = true;
        }
        else
        {
          this._wpfRendererCompatible.IsEnabled = false;
        }
      }
      else // Case 2: All Zones are Modern Webzone
      {
        var modernWebZones = this._webZones.Where(z => z.ZoneType == ZoneType.WebModern).OfType<WebZoneModern>().ToArray();
        if (webzoneCount == modernWebZones.Length)
        {
          // Modern-only selection: any WebView2 or Cef zone turns compatibility off; otherwise it
          // stays on.
          if (modernWebZones.Any(z => z.WebRenderer == WebRendererType.WebView2 || z.WebRenderer == WebRendererType.Cef))
          {
            this._wpfRendererCompatible.IsEnabled = false;
          }
          else
          {
            this._wpfRendererCompatible.IsEnabled = true;
          }
        }
        else
        {
          // Case 3: Mixture or Modern and Meter Webzones
          if (meterWebZones.Any(z => z.WebRenderer == WebRendererType.Gecko))
          {
            // Mixed selection: a Gecko classic zone or a WebView2/Cef modern zone turns it off;
            // for example, IE classic plus WebKit modern leaves it on.
            this._wpfRendererCompatible.IsEnabled = false;
          }
          else if (modernWebZones.Any(z => z.WebRenderer == WebRendererType.WebView2 || z.WebRenderer == WebRendererType.Cef))
          {
            this._wpfRendererCompatible.IsEnabled = false;
          }
          else
          {
            this._wpfRendererCompatible.IsEnabled = true;
          }
        }
      }

      // For example, two web zones plus one other zone still get compatibility computed, but the
      // method returns false.
      if (webzoneCount == this.SelectedZones.Count) // All selected Zones are Webzones
      {
        return true;
      }
      
      return false;
    }

    ///  <summary>
    ///Creates the table zone properties.
    ///  </summary>
    private void CreateTableZoneProperties ()
    {
      // Only a boolean true enables the odd/even colour editors; null or a non-bool value, as with
      // differing values, disables them.
      CreatePropertyWrapper(TableZone.AlternateRowColorProperty, PropertyGroup.Table).ValueChanged += (s, e) =>
      {
        var wrapper = s as PropertyWrapper;

        if (wrapper != null && wrapper.Value != null && wrapper.Value is bool)
        {
          var value = (bool)wrapper.Value;
          this._tableAlternateRowColorsEnabled.IsEnabled = value;
        }
        else
        {
          this._tableAlternateRowColorsEnabled.IsEnabled = false;
        }
      };
      CreatePropertyWrapper(TableZone.OddRowColorProperty, PropertyGroup.Table, new IPropertyDependency[] { this._tableAlternateRowColorsEnabled.Dependency });
      CreatePropertyWrapper(TableZone.EvenRowColorProperty, PropertyGroup.Table, new IPropertyDependency[] { this._tableAlternateRowColorsEnabled.Dependency });
    }

    /// <summary>
    /// Acts only for a MultiplePropertyWrapper on TextZone.SourceProperty. Data format is enabled
    /// only when no selected text zone has a StaticData source.
    /// </summary>
    private void EnsureDataFormatEnabledDisabled (object sender, EventArgs e)
    {
      var mp = sender as MultiplePropertyWrapper;

      if (mp != null && mp.Property == TextZone.SourceProperty)
      {
        var selectedZonesCount = this.SelectedZones.Count;
        if (selectedZonesCount == 0)
        {
          // The early return here also skips the auto-decrease update at the end of the method.
          this._DataFormatEnabled.IsEnabled = true;
          return;
        }
        else
        {
          if (selectedZonesCount >= 1)
          {
            // For example, one text zone with StaticData and one with another source gives a
            // match, so data format is disabled.
            var tz = this._selectedZones.AsEnumerable<BaseZone>().FirstOrDefault((z) => z is TextZone && (z as TextZone).Source is StaticData) as BaseZone;
            this._DataFormatEnabled.IsEnabled = (tz == null);
          }
        }
      }

      // Reached for other senders too; that method applies its own SourceProperty check.
      this.EnsureTextAutoDecreaseEnabledDisabled(sender, e);
    }

    /// <summary>
    /// Applies the same StaticData rule as EnsureDataFormatEnabledDisabled to
    /// _TextAutoDecreaseEnabled; no selection enables it.
    /// </summary>
    private void EnsureTextAutoDecreaseEnabledDisabled (object sender, EventArgs e)
    {
      var mp = sender as MultiplePropertyWrapper;

      if (mp != null && mp.Property == TextZone.SourceProperty )
      {
        var selectedZonesCount = this.SelectedZones.Count;

        if (selectedZonesCount == 0)
        {
          this._TextAutoDecreaseEnabled.IsEnabled = true;
        }
        else
        {
          if (selectedZonesCount >= 1)
          {
            var tz = this._selectedZones.AsEnumerable<BaseZone>().FirstOrDefault((z) => z is TextZone && (z as TextZone).Source is StaticData) as BaseZone;
            this._TextAutoDecreaseEnabled.IsEnabled = (tz == null);
          }
        }
      }
    }

    ///  <summary>
    ///Gets the value changed event handler method
    ///  </summary>
    ///  <param name="source">The source.</param>
    ///  <returns>EventHandler.</returns>
    private EventHandler GetValueChangeEventHandler (PropertyDependencySource source)
    {
      // The value is cast to bool, so the property must hold a bool or null. Null or false
      // disables the source, and true enables it.
      return new EventHandler((s, e) =>
      {
        var wrapper = s as PropertyWrapper;
        var value = wrapper.Value;
        source.IsEnabled = (value != null && (bool)value) ? true : false;
      });
    }

    private EventHandler GetMediaChangeEventHandler(PropertyDependencySource source)
    {
      // The source argument and the sender are unused; every change re-evaluates media states from
      // the current selection count.
      return new EventHandler((s, e) =>
      {
        this.CheckMediaZoneEnabledStates(this.SelectedZones.Count);
      });
    }

    ///  <summary>
    ///Gets the timer mode change event handler.
    ///  </summary>
    ///  <param name="source">The source.</param>
    ///  <returns>EventHandler.</returns>
    private EventHandler GetTimerModeChangeEventHandler (PropertyDependencySource source)
    {
      // The source is enabled only for CountUp or CountDown; null or any other TimerMode disables
      // it.
      return new EventHandler((s, e) =>
      {
        var wrapper = s as PropertyWrapper;
        var value = wrapper.Value;
        if (value == null)
        {
          source.IsEnabled = false;
          return;
        }
        var mode = (TimerMode)value;
        source.IsEnabled = (mode == TimerMode.CountUp || mode == TimerMode.CountDown) ? true : false;
      });
    }
    #endregion
  }
}
