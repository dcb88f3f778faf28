/*
 * Records layout metadata on the presentation file's data item after a save, repoints a data
 * reference at an item in the layout's content folder, handles a few designer events, and converts
 * web browser zones to WebZoneModern zones. UpdateLayoutSystemMetadata writes the timeline length
 * and then calls the modified-by/last-write update and the dimensions update. Web conversion takes
 * a detached WebZoneModern snapshot of each old zone and builds a factory from its geometry. The
 * designer adds the new zone from that factory before removing the old one, then the snapshot's
 * data and the old z-index go onto the new zone. When any zone was converted, the z-order of all
 * top-level zones is reapplied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Daltemex.AutoSave;
using Daltemex.Controls.Commands;
using Daltemex.Controls.Dialogs;
using Daltemex.Data;
using Daltemex.Module;
using Daltemex.Moxie.BachelorMode;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.PropertyEditor;
using Daltemex.Presentation;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Properties;
using Daltemex.Presentation.Effects;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;

namespace Daltemex.Presentation.Design
{
  public partial class LayoutDesignerModule : AddInBase
  {
    #region Private Methods
         
      /// <summary>
    /// Updates the system metadata. This method is called just after saving
    /// a layout template. This method is not thread safe, it must be called
    /// from the UI thread.
    /// </summary>
    /// <param name="designer">The current designer.</param>
    /// <param name="presentationFileDataItem">The presentation file's
    /// data item.</param>
    private void UpdateLayoutModifiedMetadata(Designer designer,
      BackboneDataItem presentationFileDataItem)
    {
      // Any failure except OutOfMemoryException is traced and swallowed, so a metadata problem
      // never fails the save that triggered it.
      try
      {
        if (designer == null || presentationFileDataItem == null)
        {
          return;
        }

        MetaDataField lastWriteMetaField = null;

        // Whether or not the entry exists, a new field object carrying the current UTC time
        // replaces it, so an existing last-write field is never modified in place.
        if (presentationFileDataItem.SystemMetadata.TryGetValue(LayoutLastWriteMetadataName, out lastWriteMetaField))
        {
          lastWriteMetaField = new MetaDataField(LayoutLastWriteMetadataName, DateTime.UtcNow,
            BackboneDataType.DateTimeDataType);
          presentationFileDataItem.SystemMetadata[LayoutLastWriteMetadataName] = lastWriteMetaField;
        }
        else
        {
          lastWriteMetaField = new MetaDataField(LayoutLastWriteMetadataName, DateTime.UtcNow,
            BackboneDataType.DateTimeDataType);
          presentationFileDataItem.SystemMetadata.Add(LayoutLastWriteMetadataName, lastWriteMetaField);
        }

        // The last-write field is already stored when this step runs, so if reading the user name
        // throws, only the timestamp ends up updated.
        MetaDataField modifiedByField = null;
        if (presentationFileDataItem.SystemMetadata.TryGetValue(LayoutModifiedByMetadataName, out modifiedByField))
        {
          // A key present with a null value gets a new field; a non-null field keeps its object
          // and only its Value changes.
          if (modifiedByField == null)
          {
            modifiedByField = new MetaDataField(LayoutModifiedByMetadataName, _localBackboneServer.UserName,
              BackboneDataType.StringDataType);
            presentationFileDataItem.SystemMetadata[LayoutModifiedByMetadataName] = modifiedByField;
          }
          else
          {
            modifiedByField.Value = _localBackboneServer.UserName;
          }
        }
        else
        {
          modifiedByField = new MetaDataField(LayoutModifiedByMetadataName, _localBackboneServer.UserName,
            BackboneDataType.StringDataType);
          presentationFileDataItem.SystemMetadata.Add(LayoutModifiedByMetadataName, modifiedByField);
        }
      }
      catch (Exception ex)
      {
        if (ex is OutOfMemoryException)
        {
          throw;
        }

        Trace.TraceError("Exception  {0}", ex);
      }

    }

    /// <summary>
    /// Updates the layout reference, and creates the reference content
    /// to it if it does not already exist.
    /// </summary>
    /// <param name="backboneConnection">The current backbone connection.</param>
    /// <param name="contentFolder">The layout's content folder.</param>
    /// <param name="publishContent">If set to <c>true</c>, then
    /// the main layout is to be queued for publishing. If set to
    /// <c>false</c>, then the main layout has already been queued
    /// and note should be made to wait for both the content and
    /// the layout to publish.</param>
    /// <param name="reference">The data reference.</param>
    private static void UpdateLayoutReference(BackboneConnection backboneConnection,
      BackboneDataFolder contentFolder, ref bool publishContent, IDataReference reference)
    {
      // The reference's full path gives both the item name and the extension; for a path ending in
      // "clip.mp4" the name is "clip.mp4" and TrimStart turns ".mp4" into "mp4".
      try
      {
        string url = reference.Pointer.FullPath;
        string referenceName = Path.GetFileName(url);
        string extension = Path.GetExtension(url).TrimStart('.');

        var dataItem = contentFolder.FindItem(referenceName);

        // The path must parse as an absolute URI here, otherwise the constructor throws and the
        // reference is left untouched.
        Uri backboneUri = new Uri(url);

        if (dataItem != null)
        {
          // An existing item is coerced to the unknown-file type, gets its Extension metadata
          // created or overwritten, and has its value replaced by the new URI.
          if (dataItem.DataType != BackboneDataType.UnknownFileDataType)
          {
            dataItem.DataType = BackboneDataType.UnknownFileDataType;
          }

          if (dataItem.SystemMetadata.ContainsKey("Extension"))
          {
            dataItem.SystemMetadata["Extension"].Value = extension;
          }
          else
          {
            dataItem.SystemMetadata.Add("Extension", new MetaDataField("Extension", extension));
          }

          dataItem.Value = backboneUri;
        }
        else
        {
          // A missing item is created and queued for publishing, and only this path sets
          // publishContent to true; the method never sets it back to false.
          dataItem = new BackboneDataItem(referenceName, backboneUri, BackboneDataType.UnknownFileDataType); 

          backboneConnection.AppendPublishItem(contentFolder, dataItem);

          publishContent = true;
        }

        // Data source and pointer are changed inside one BeginUpdate/EndUpdate pair, so both
        // change together rather than as two separate updates.
        reference.BeginUpdate();

        reference.DataSource = backboneConnection;
        reference.Pointer = dataItem.Pointer;

        reference.EndUpdate();
      }
      catch (Exception)
      {
        
      }
    }

    /// <summary>
    /// Updates the layout system metadata. This method is called just after saving
    /// a layout template. This method is not thread safe, it must be called
    /// from the UI thread.
    /// </summary>
    /// <param name="designer">The current designer.</param>
    /// <param name="presentationFileDataItem">The presentation file's data item.</param>
    private void UpdateLayoutSystemMetadata(Designer designer, BackboneDataItem presentationFileDataItem)
    {
      try
      {
        if (designer == null || presentationFileDataItem == null)
        {
          return;
        }

        // The stored length is the root timeline's Duration as a TimeSpan.
        TimeSpan layoutLength = designer.RootTimeline.Duration;

        MetaDataField timelineField = null;
        // Same three cases as the modified-by field: absent key adds a field, a key mapped to null
        // is replaced, and an existing field has only its Value updated.
        if (presentationFileDataItem.SystemMetadata.TryGetValue(LayoutTimelineLengthMetadataFieldName,
          out timelineField))
        {
          if (timelineField == null)
          {
            timelineField = new MetaDataField(LayoutTimelineLengthMetadataFieldName,
              layoutLength, BackboneDataType.TimeSpanDataType);

            presentationFileDataItem.SystemMetadata[LayoutTimelineLengthMetadataFieldName] = timelineField;
          }
          else
          {
            timelineField.Value = layoutLength;
          }
        }
        else
        {
          timelineField = new MetaDataField(LayoutTimelineLengthMetadataFieldName,
            layoutLength, BackboneDataType.TimeSpanDataType);

          presentationFileDataItem.SystemMetadata.Add(LayoutTimelineLengthMetadataFieldName, timelineField);
        }

        // UpdateLayoutModifiedMetadata catches its own failures, so an error there does not stop
        // the dimensions update that follows.
        UpdateLayoutModifiedMetadata(designer, presentationFileDataItem);
        UpdateLayoutDimensionsMetadata(designer, presentationFileDataItem);
      }
      catch (Exception ex)
      {
        if (ex is OutOfMemoryException)
        {
          throw;
        }

        Trace.TraceError("Exception  {0}", ex);
      }
    }

    /// <summary>
    /// False when no local server object exists, not only when it reports a lost connection.
    /// </summary>
    private bool WeAreConnectedToDataServer()
    {
      return (_localBackboneServer != null && _localBackboneServer.IsDataServerConnected);
    }

    /// <summary>
    /// Searches the current design's timeline adapters for the one whose zone timeline refers to
    /// this zone and reports it hidden when that adapter is not visible; with no designer or no
    /// matching adapter the zone counts as visible.
    /// </summary>
    private bool ZoneIsHidden(BaseZone zone)
    {
      if (_layoutDesigner != null)
      {
        IEnumerable<TimelineAdapter> adapters = GetAllAdapters(_layoutDesigner.CurrentDesign.RootTimeline);

        foreach (var item in adapters)
        {
          ZoneTimeline zoneTimeline = item.Timeline as ZoneTimeline;
          if (zoneTimeline.Zone == zone)
          {
            return !item.Visible;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Stores the fit-to-height zoom and also executes the standard Zoom navigation command with
    /// that value as its parameter.
    /// </summary>
    private void ZoomLayoutToFitToHeightPage()
    {
      double zoom = GetZoomForFitToHeight();
      Zoom.Value = zoom;
      NavigationCommands.Zoom.Execute(zoom, null);
    }

    /// <summary>
    /// Only stores the fit-to-width zoom in Zoom.Value, without executing the navigation command.
    /// </summary>
    private void ZoomLayoutToFitToWidthPage()
    {
      double zoom = GetZoomFitToWidth();
      Zoom.Value = zoom;
      
    }
    #endregion

    #region Event Handlers

    private void _AutoSaveManager_AutoSaved(object sender, AutoSavableDocumentEventArgs<Designer> e)
    {
    }

    private void _AutoSaveManager_AutoSaving(object sender, AutoSavableDocumentEventArgs<Designer> e)
    {
    }

    private void _BackboneConnection_Initialized(object sender, EventArgs e)
    {
      // Unsubscribing first means this handler runs once per subscription even if Initialized is
      // raised again.
      _backboneConnection.Initialized -= _BackboneConnection_Initialized;

      BackboneConnectionEstablishedAsync();
    }

    private void _MainContent_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Escape switches the design surface back to plain selection mode.
      if (e.Key == System.Windows.Input.Key.Escape)
      {
        _layoutDesigner.DesignState = DesignSurfaceState.Selection;
      }
    }

    private void _ShutdownDialog_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      // Closing is cancelled while any layout upload is still listed; a null or empty upload list
      // lets the dialog close.
      e.Cancel = (_currentLayoutUploads != null && _currentLayoutUploads.Count > 0);
    }

    #endregion

    /// <summary>
    /// Converts legacy WebBrowser zones and WebBrowserModern zones that still use an old IE
    /// renderer into new WebZoneModern zones. Only direct children of the root container zone are
    /// visited. Any exception shows the failure dialog, and zones converted before the failure stay
    /// converted.
    /// </summary>
    private void DoWebBrowserConversion()
    {
      try
      {
        bool anyConverted = false;

        ZoneCollection zones = ((ContainerZone)_currentDesigner.PresentationFile.Content).Children;



        // Iterating a ToList snapshot keeps the loop apart from the zones that AddZone and
        // RemoveZone insert or drop while it runs.
        foreach (BaseZone zone in zones.ToList())
        {
          if (zone.ZoneType == ZoneType.WebBrowser)
          {
            WebZone webZone = zone as WebZone;
            if (webZone != null)
            {
              // The z-index is read before the old zone is removed, so the new zone can be put
              // back at the same depth.
              int zindex = Panel.GetZIndex(webZone);
              WebZoneModern webZoneModern = CopyZoneToWebZoneModren(webZone);
              ElementFactory zoneFactory = CreateWebZoneModrenFactoryForConversionProcess(webZone);
              if (zoneFactory != null)
              {
                // The new zone is added before the old one is removed; when no factory or no zone
                // is produced, the old zone stays in the layout.
                BaseZone addedZone = _layoutDesigner.AddZone(webZone.Parent, zoneFactory);
                if (addedZone != null)
                {
                  _layoutDesigner.RemoveZone(webZone);
                  WebZoneModern newWebZone = addedZone as WebZoneModern;
                  if (newWebZone != null)
                  {
                    // The factory preset only position, size and timing, so the remaining
                    // properties and the source come from the snapshot taken before removal.
                    CopyDataToNewWebZone(webZoneModern, newWebZone);
                    newWebZone.Parent.SetIndex(newWebZone, zindex);
                    anyConverted = true;
                  }
                }
              }
            }
          }
          else if (zone.ZoneType == ZoneType.WebBrowserModern)
          {
            WebZoneModern iEWebZoneModren = zone as WebZoneModern;
            // Modern zones on WpfOldIE or WinformsOldIE renderers are rebuilt the same way as
            // legacy zones; modern zones on any other renderer are left alone.
            if (iEWebZoneModren.WebRenderer == WebRendererType.WpfOldIE ||
                iEWebZoneModren.WebRenderer == WebRendererType.WinformsOldIE)
            {
              WebZoneModern oldiEWebZone = zone as WebZoneModern;
              int zindex = Panel.GetZIndex(oldiEWebZone);
              WebZoneModern webZoneModern = CopyZoneToWebZoneModren(oldiEWebZone);

              ElementFactory zoneFactory = CreateWebZoneModrenFactoryForConversionProcess(oldiEWebZone);
              if (zoneFactory != null)
              {
                BaseZone addedZone = _layoutDesigner.AddZone(oldiEWebZone.Parent, zoneFactory);
                if (addedZone != null)
                {
                  _layoutDesigner.RemoveZone(oldiEWebZone);
                  WebZoneModern webZoneModernNew = addedZone as WebZoneModern;
                  if (webZoneModernNew != null)
                  {
                    CopyDataToNewWebZone(webZoneModern, webZoneModernNew);
                    webZoneModernNew.Parent.SetIndex(webZoneModernNew, zindex);
                    anyConverted = true;
                  }
                }

              }
              // The designer is marked modified whenever an old-IE modern zone is found, even if
              // its replacement was not added.
              _currentDesigner.IsModified = true;
            }

          }
        }

        // Reapplies every zone's z-index in ascending order; zones at 3, 1 and 2 are set in the
        // order 1, 2, 3, and OrderBy keeps ties in collection order.
        if (anyConverted == true)
        {
          List<KeyValuePair<int, BaseZone>> zoneAndZoneIndex =
            zones.Select(z => new KeyValuePair<int, BaseZone>(Panel.GetZIndex(z), z))
              .OrderBy(a => a.Key).ToList();
          foreach (KeyValuePair<int, BaseZone> item in zoneAndZoneIndex)
          {
            _layoutDesigner.SetZoneZIndex(item.Value, item.Key);
          }
        }

      }
      catch (Exception)
      {
        // The dialog replaces the exception, and no rollback of earlier conversions is attempted.
        ShowWebConversionFailureDialog("Web Conversion Failed.");
      }
    }
    /// <summary>
    /// Copies layout, timing, viewport, transition, effect and renderer settings from the
    /// conversion snapshot onto the zone the designer created. The flag is set on the snapshot, not
    /// the target; the target's flag was already preset by the conversion factory. Source is
    /// assigned last, after all the other settings.
    /// </summary>
    private void CopyDataToNewWebZone(WebZoneModern Source, WebZoneModern Target)
    {
      Target.AdornerRotationAngle = Source.AdornerRotationAngle;
      Target.Top = Source.Top;
      Target.Left = Source.Left;
      Target.Width = Source.Width;
      Target.Height = Source.Height;
      Target.BrowserLeft = Source.BrowserLeft;
      Target.BrowserTop = Source.BrowserTop;
      Target.BrowserWidth = Source.BrowserWidth;
      Target.BrowserHeight = Source.BrowserHeight;
      Target.BeginTime = Source.BeginTime;
      Target.Duration = Source.Duration;
      Target.JsVariables = Source.JsVariables;
      Target.Name = Source.Name;
      Target.Reflection = Source.Reflection;
      Target.WebRenderer = Source.WebRenderer;
      Target.ViewportHeight = Source.ViewportHeight;
      Target.ViewportLeft = Source.ViewportLeft;
      Target.ViewportTop = Source.ViewportTop;
      Target.ViewportWidth = Source.ViewportWidth;
      Target.RotationAngle = Source.RotationAngle;
      Target.TransitionIn = Source.TransitionIn;
      Target.TransitionOut = Source.TransitionOut;
      Target.Transparency = Source.Transparency;
      Target.ZoneEffect = Source.ZoneEffect;
      Target.Background = Source.Background;
      Target.ShowScrollbars = Source.ShowScrollbars;
      Target.Stretch = Source.Stretch;
      Source.IsFromConversion = true;
      Target.Source = Source.Source;
    }
    /// <summary>
    /// Builds a WebBrowserModern factory preset with the old zone's position, size, begin time and
    /// duration and flagged as coming from a conversion; on any exception it returns null, which
    /// makes the caller skip that zone.
    /// </summary>
    private ElementFactory CreateWebZoneModrenFactoryForConversionProcess(BaseZone webZone)
    {
      try
      {
        ElementFactory ZoneFactoryRemoved = new ElementFactory(ZoneType.WebBrowserModern);
        ZoneFactoryRemoved.SetValue(BaseZone.LeftProperty, webZone.Left);
        ZoneFactoryRemoved.SetValue(BaseZone.TopProperty, webZone.Top);
        ZoneFactoryRemoved.SetValue(BaseZone.WidthProperty, webZone.Width);
        ZoneFactoryRemoved.SetValue(BaseZone.HeightProperty, webZone.Height);
        ZoneFactoryRemoved.SetValue(BaseZone.BeginTimeProperty, webZone.BeginTime);
        ZoneFactoryRemoved.SetValue(BaseZone.DurationProperty, webZone.Duration);
        ZoneFactoryRemoved.SetValue(WebZoneModern.IsFromConversionProperty, true);
        return ZoneFactoryRemoved;
      }
      catch (Exception)
      {
        return null;
      }
    }
    /// <summary>
    /// Builds a detached WebZoneModern that holds the old zone's settings until the designer has
    /// created the real replacement. Returns null on any exception, in which case the snapshot used
    /// later by CopyDataToNewWebZone is null.
    /// </summary>
    private WebZoneModern CopyZoneToWebZoneModren(WebZone iEWebZone)
    {
      try
      {
        WebZoneModern convertedZone;
        WebZoneModern SourceZone = new WebZoneModern();
        SourceZone.AdornerRotationAngle = iEWebZone.AdornerRotationAngle;
        SourceZone.Top = iEWebZone.Top;
        SourceZone.Left = iEWebZone.Left;
        SourceZone.Width = iEWebZone.Width;
        SourceZone.Height = iEWebZone.Height;
        SourceZone.BrowserLeft = iEWebZone.BrowserLeft;
        SourceZone.BrowserTop = iEWebZone.BrowserTop;
        SourceZone.BrowserWidth = iEWebZone.BrowserWidth;
        SourceZone.BrowserHeight = iEWebZone.BrowserHeight;
        SourceZone.BeginTime = iEWebZone.BeginTime;
        SourceZone.Duration = iEWebZone.Duration;
        SourceZone.JsVariables = iEWebZone.JsVariables;
        SourceZone.Name = iEWebZone.Name;
        SourceZone.Reflection = iEWebZone.Reflection;
        SourceZone.ReflectionDistance = iEWebZone.ReflectionDistance;
        SourceZone.ReflectionHeight = iEWebZone.ReflectionHeight;
        SourceZone.ReflectionTransparency = iEWebZone.ReflectionTransparency;
        SourceZone.ViewportHeight = iEWebZone.ViewportHeight;
        SourceZone.ViewportLeft = iEWebZone.ViewportLeft;
        SourceZone.ViewportTop = iEWebZone.ViewportTop;
        SourceZone.ViewportWidth = iEWebZone.ViewportWidth;
        SourceZone.ContentClipToBounds = iEWebZone.ContentClipToBounds;
        SourceZone.Stretch = iEWebZone.Stretch;
        SourceZone.AllowDrop = iEWebZone.AllowDrop;
        SourceZone.Background = iEWebZone.Background;
        SourceZone.CacheMode = iEWebZone.CacheMode;
        SourceZone.Clip = iEWebZone.Clip;
        SourceZone.ClipToBounds = iEWebZone.ClipToBounds;
        SourceZone.DebugLinesOn = iEWebZone.DebugLinesOn;
        SourceZone.Effect = iEWebZone.Effect;
        SourceZone.Focusable = iEWebZone.Focusable;
        SourceZone.IsEnabled = iEWebZone.IsEnabled;
        SourceZone.IsManipulationEnabled = iEWebZone.IsManipulationEnabled;
        SourceZone.IsLocked = iEWebZone.IsLocked;
        SourceZone.IsHitTestVisible = iEWebZone.IsHitTestVisible;
        SourceZone.Opacity = iEWebZone.Opacity;
        SourceZone.OpacityBrush = iEWebZone.OpacityBrush;
        SourceZone.OpacityMask = iEWebZone.OpacityMask;
        SourceZone.RenderSize = iEWebZone.RenderSize;
        SourceZone.RefreshTime = iEWebZone.RefreshTime;
        SourceZone.RenderTransform = iEWebZone.RenderTransform;
        SourceZone.RenderTransformOrigin = iEWebZone.RenderTransformOrigin;
        SourceZone.RotationAngle = iEWebZone.RotationAngle;
        SourceZone.TransitionIn = iEWebZone.TransitionIn;
        SourceZone.TransitionOut = iEWebZone.TransitionOut;
        SourceZone.Transparency = iEWebZone.Transparency;
        SourceZone.ZoneEffect = iEWebZone.ZoneEffect;
        SourceZone.ShowScrollbars = iEWebZone.ShowScrollbars;
        convertedZone = SourceZone;
        // Renderer mapping: only WpfDevIE becomes WpfNewEdge, and every other renderer, including
        // WpfOldIE, becomes WinformsNewEdge, which CopyDataToNewWebZone then carries onto the new
        // zone.
        if (iEWebZone.WebRenderer == WebRendererType.WpfDevIE)
        {
          convertedZone.WebRenderer = WebRendererType.WpfNewEdge;
        }
        else
        {
          convertedZone.WebRenderer = WebRendererType.WinformsNewEdge;
        }

        convertedZone.IsFromConversion = true;
        // Source is set through its dependency property after the conversion flag, so the snapshot
        // is already marked as converted when it receives a source.
        convertedZone.SetValue(WebZoneModern.SourceProperty, iEWebZone.Source);

        return convertedZone;
      }
      catch (Exception)
      {
        return null;
      }
    }

  }
}
