using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Daltemex.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Daltemex.Controls;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Design.Controls;
using Daltemex.Presentation.Design.Resources;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using Daltemex.Presentation.Media3D;
using System.Windows.Threading;
using System.Xml.Linq;
using DevComponents.Wpf.Ribbon;
using Daltemex.Controls.Dialogs;
using Daltemex.Moxie.ContentLogging.Configuration;
using System.Reactive.Linq;
using System.Text.RegularExpressions;
using Daltemex.Module.Configuration;

namespace Daltemex.Presentation.Design
{
	/// <summary>
	/// Main class for the designer command implementations.
	/// </summary>
	/// <remarks>
	/// <para>
	/// This class interacts with the UI and the <see cref="Designer"/> class to
	/// implement the designer command target handlers. All UI interaction for
	/// the designer is implemented here. The <see cref="Designer"/> class only keeps
	/// track of data to be saved.
	/// </para>
	/// <para>
	/// This class shouldn't need to modify zone styles. Special zone functionality
	/// should instead be handled in the <see cref="Designer"/> class.
	/// </para>
	/// </remarks>
	internal sealed partial class LayoutDesigner : IEffectManager, IRibbonZoneManager, IDesignSurfaceZoneManager, IServiceProvider,
		IDesignerManager, ITableEditorManager, ITimelineManager, ILayoutDesigner, IZoneActionManager, IActionManager,
		IZoneArrangeManager, IZoneEditorManager, IZoneManager, IZonePropertyManager, IPropertyManager
	{
        #region Internal operations

        #region Table editing

        /// <summary>
        /// Starts an in-place table edit. The surface enters the Editing state and listeners are
        /// told that the current editor changed.
        /// </summary>
        void BeginEditingZoneInternal(TableZone zone)
        {
            _TableZoneEditor = new TableZoneEditor(_currentDesign.DesignSurface.DesignLayer);
            _TableZoneEditor.PreviewKeyUp += Editor_PreviewKeyUp;
            _TableZoneEditor.EditEnding += _TableZoneEditor_EditEnding;
            _TableZoneEditor.BeginEdit(zone);

            DesignState = DesignSurfaceState.Editing;
            _currentDesign.CurrentEditor = _TableZoneEditor;

            OnCurrentEditorChanged();
        }

        void _TableZoneEditor_EditEnding(object sender, TableZoneEditorEndEditEventArgs e)
        {
            TableZoneEditor editor = sender as TableZoneEditor;
            // Only edits that are kept produce an undo step. Cancelled edits leave the undo stack
            // unchanged.
            if (e.Keep && editor != null)
            {
                AddTableZoneEditUndoAction(editor);
            }
        }

        #endregion

        #region Misc editing

        void BeginEditingZoneInternal(TextZone zone)
        {
            _TextZoneEditor = new DocumentZoneEditor(_currentDesign.DesignSurface.DesignLayer);
            _TextZoneEditor.PreviewKeyUp += Editor_PreviewKeyUp;
            _TextZoneEditor.EditCommitted += _TextZoneEditor_EditCommitted;
            _TextZoneEditor.BeginEdit(zone);

            DesignState = DesignSurfaceState.Editing;
            _currentDesign.CurrentEditor = _TextZoneEditor;

            OnCurrentEditorChanged();
        }

        #endregion

		void Editor_PreviewKeyUp(object sender, KeyEventArgs e)
		{
            // Escape ends the edit session for both the table and the text editor, since both
            // share this handler.
            if (e.Key == Key.Escape)
			{
				// End the text zone editing.
                EndEditingZone();
			}
        }

        void _TextZoneEditor_EditCommitted(object sender, TextZoneEditCommittedEventArgs e)
		{
			// Add to the undo stack.
			// Begin update if needed.
			bool selfUpdate = !IsUpdating;
			if (selfUpdate)
				BeginUpdate();
			
			// Modifications.
			AddPropertyChangedUndoAction(e.Zone, TextZone.SourceProperty, e.OldValue, e.NewValue);
			AddPropertyChangedUndoAction(e.Zone, TextZone.VerticalAlignmentProperty, e.OldVerticalAlignment, e.NewVerticalAlignment);

			if (selfUpdate)
				EndUpdate();
		}

		void OnCurrentEditorChanged()
		{
			EventHandler handler = _CurrentEditorChanged;
			if (handler != null)
				handler(this, EventArgs.Empty);
		}

		#endregion

		#region Operations

		#region Zone operations

		/// <summary>
		/// Adds a new zone with the designer's current zone factory specification.
		/// </summary>
		/// <param name="parent">Parent of the new zone.</param>
		/// <param name="zoneFactory">Factory containing zone creation data.</param>
		/// <returns>The created zone.</returns>
		public BaseZone AddZone(ContainerZone parent, ElementFactory zoneFactory)
		{
			if (parent == null)
				throw new ArgumentNullException("parent");
			if (zoneFactory == null)
				throw new ArgumentNullException("zoneFactory");
			if (!CanModifyZone(parent))
				throw new InvalidOperationException("Parent is locked.");
			// End zone editing operation if needed.

			EndEditingZone();
			// Create the zone that will be added.
			BaseZone newZone = zoneFactory.Build();

			// Generate the new zone name.
			newZone.Name = CreateZoneName(EnumerateAllZones(RootContainer), zoneFactory.ZoneType);

			// Add to root container.
			BeginUpdate();
			parent.Children.Add(newZone);
			OnZoneAdded(newZone, parent);
			EndUpdate();

			return newZone;
		}

		/// <summary>
		/// Removes the selected zones.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This method will remove all selected zones in the present selection set. It
		/// may or may not be possible to delete these zones due to zone lock settings
		/// for individual zones.
		/// </para>
		/// </remarks>
		public void RemoveSelectedZones()
		{
			// One update wraps every removal, so the undo actions for a multi-zone delete are
			// recorded inside a single update scope.
			BeginUpdate();
			try
			{
			// Each RemoveZone call takes the zone out of SelectedZones through OnZoneRemoved, so
			// the loop always reads index 0 and stops once the selection is empty. A locked zone
			// makes RemoveZone throw before it leaves the selection, which ends the loop with an
			// exception instead of spinning on it.
			while (SelectedZones.Count > 0)
			{
				var zone = SelectedZones[0];
				RemoveZone(zone);
			}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Removes the specified zone.
		/// </summary>
		/// <param name="zone">Zone to be removed.</param>
		public void RemoveZone(BaseZone zone)
		{
			if (zone == null)
				throw new ArgumentNullException("zone");
			if (!CanModifyZone(zone))
				throw new InvalidOperationException("Zone is locked.");

            // A zone without a parent is a root or a detached zone and cannot be removed from a
            // container.
            ContainerZone parent = null;
            if (zone.Parent != null)  parent = zone.Parent;
			if (parent == null)
				throw new ArgumentException("Zone does not have a parent container.");

			// End zone editing if needed.
			EndEditingZone();
			if (zone is IEditableZone && ((IEditableZone)zone).IsEditing)
				EndEditingZone();

			// Remove from parent.
			parent.Children.Remove(zone);
			OnZoneRemoved(zone, parent);
		}

        public ContainerZone GroupZones(IEnumerable<BaseZone> zones)
        {
            if (zones == null)
                throw new ArgumentNullException("zones");
            if (!CanGroupZones(zones))
                throw new InvalidOperationException("Unable to group zones.");

            // End any present zone editing operation.
            EndEditingZone();

            // Figure out where to place the new group zone.
            var parent = zones.First().Parent;

            // Make the move.
            BeginUpdate();
            var group = Grouping.CreateGroup(parent, CreateZoneName(EnumerateAllZones(RootContainer), "Group"), zones);
            OnGroupAdded(parent, group, zones.ToArray());
            EndUpdate();

            return group;
        }
       
		/// <summary>
		/// Undoes a group operation.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This operation moves all of the grouped child zones of the
		/// specified group, places them in the group's parent and then
		/// removes the group.
		/// </para>
		/// </remarks>
		/// <param name="group">Group to be undone.</param>
		public void UngroupZones(ContainerZone group)
		{
			if (group == null)
				throw new ArgumentNullException("group");
			if (!CanUngroupZone(group))
				throw new InvalidOperationException("Unable to ungroup zones.");

			// Close editing if needed.
			EndEditingZone();

			// Perform the ungroup operation.
			var parent = group.Parent;
			// The children are copied before DestroyGroup moves them out, because the undo action
			// needs the original member list.
			var children = group.Children.ToArray();
			Grouping.DestroyGroup(parent, group);
			OnVisualTreeModified(false);
			OnGroupRemoved(parent, group, children);
		}

		/// <summary>
		/// Creates a 3D zone from a specified zone.
		/// </summary>
		/// <param name="zone">Zone to be 3D-ized.</param>
		/// <returns>The created 3D zone.</returns>
		public SceneZone Create3DZone(BaseZone zone)
		{
			if (zone == null)
				throw new ArgumentNullException("zone");
			if (!CanModifyZone(zone))
				throw new InvalidOperationException("Unable to modify zone.");

			// Close zone editing operation if needed.
			EndEditingZone();

			// Record the path of the zone.
			var parent = zone.Parent;
			// Paths are taken before and after the 3D wrap because the undo action replays the
			// change by path, not by object reference.
			var resolver = CurrentDesign as IZoneNameResolver;
		    if (resolver == null || parent == null) throw new ArgumentException("invalid designer state");
            string zonePath = resolver.GetPath(zone);
			
			// Make the 3D zone.
			string name = CreateZoneName(EnumerateAllZones(RootContainer), "3D Scene");
			var scene = Helper3DZone.Create3DZone(zone, name);
			
			// Record the path of the 3D zone.
			string scenePath = resolver.GetPath(scene);

			// Make the move.
			BeginUpdate();
			On3DZoneAdded(parent, scene, scenePath, zonePath);
			EndUpdate();

			return scene;
		}

		/// <summary>
		/// Undoes a 3D grouping operation.
		/// </summary>
		/// <remarks>
		/// <para>
		/// This operation moves the 3D-child zone to the scene's parent zone,
		/// then removes the scene from the visual tree.
		/// </para>
		/// </remarks>
		/// <param name="scene">Owner scene zone.</param>
		public void UngroupZones3D(SceneZone scene)
		{
			if (scene == null)
				throw new ArgumentNullException("scene");

			// Close editing if needed.
			EndEditingZone();

			// Record the path of the 3D zone.
			var parent = scene.Parent;
			var resolver = CurrentDesign as IZoneNameResolver;
            if (resolver == null || parent == null) throw new ArgumentException("invalid designer state");

            // A scene with no ZoneSceneElement has no child zone to bring back, so the ungroup
            // does nothing and records no undo.
            var scenElement = scene.Children.OfType<ZoneSceneElement>().FirstOrDefault();
            if (scenElement == null) return;
            
            var child = scenElement.Zone;
			// The scene path must be read before Ungroup3DZone detaches the scene, and the child
			// path after it, once the child sits in its new parent.
			string scenePath = ((IZoneNameResolver)CurrentDesign).GetPath(scene);

			// Make the move.
			Helper3DZone.Ungroup3DZone(scene);

			// Record the path of the child zone.
			string childZonePath = ((IZoneNameResolver)CurrentDesign).GetPath(child);

			BeginUpdate();
			On3DZoneRemoved(parent, scene, scenePath, childZonePath);
			EndUpdate();
		}

		public bool CanModifyZone(BaseZone zone)
		{
			if (zone == null)
				throw new ArgumentNullException("zone");

			return !zone.IsLocked;
		}

		public bool CanGroupZones(IEnumerable<BaseZone> zones)
		{
			// All zones must share one non-null parent, that parent must not be inside a
			// SceneZone, and none of the zones may be locked. The lock check on the first zone is
			// made by CanModifyZone(parent) only for the parent, so a locked first zone is not
			// itself rejected here.
			ContainerZone parent = null;
			int count = 0;
			foreach (var zone in zones)
			{
				// Find the parent.
				if (parent == null)
				{
					if (zone.Parent == null)
						return false;
					parent = zone.Parent;
					if (VisualUtils.FindAncestor<SceneZone>(parent) != null)
						return false;
					count++;
					continue;
				}

				// Check the parent.
				if (zone.Parent != parent || zone.IsLocked)
					return false;
				count++;
			}
			// An empty set or a single zone cannot form a group. Returning here also makes sure
			// parent is non-null before it reaches CanModifyZone, which throws on null.
			if (count <= 1)
				return false;
			return CanModifyZone(parent);
		}

		public bool CanUngroupZone(ContainerZone zone)
		{
			if (zone == null)
				throw new ArgumentNullException("zone");

			// Ungrouping is refused for a top-level container, for a locked group or parent, and
			// for any group nested in a 3D scene.
			return zone.Parent != null && CanModifyZone(zone) && CanModifyZone(zone.Parent) &&
                VisualUtils.FindAncestor<SceneZone>(zone) == null;
		}

		/// <summary>
        /// Sets a zone's locked property.
		/// </summary>
		/// <param name="zone">Zone to modify.</param>
		/// <param name="isLocked"><b>True</b> if the zone should be locked, 
		/// otherwise <b>false</b>.</param>
		public void SetLocked(BaseZone zone, bool isLocked)
		{
			if (zone == null)
				throw new ArgumentNullException("zone");

			// Setting a value the zone already has records no undo and raises no modification.
			if (zone.IsLocked != isLocked)
			{
				// Update if needed.
				bool selfUpdate = !IsUpdating;
				if (selfUpdate)
				{
					BeginUpdate();
				}

				// The undo action is recorded with the old value before the property changes.
				// Calls made while an update is already open join that update instead of starting
				// their own.
				AddZoneIsLockedChangedUndoAction(zone, zone.IsLocked, isLocked);
				zone.IsLocked = isLocked;
				OnDesignerModified();

				if (selfUpdate)
				{
					EndUpdate();
				}
			}
		}

		/// <summary>
		/// Sets the zone's visible property.
		/// </summary>
		/// <param name="zone">Zone to modify.</param>
		/// <param name="isVisible"><b>True</b> if the zone should be visible, 
		/// otherwise <b>false</b>.</param>
		public void SetVisible(BaseZone zone, bool isVisible)
		{
			if (zone == null)
				throw new ArgumentNullException("zone");

			if (zone.Visible != isVisible)
			{
				// Update if needed.
				bool selfUpdate = !IsUpdating;
				if (selfUpdate)
				{
					BeginUpdate();
				}

				AddZoneVisibleChangedUndoAction(zone, zone.Visible, isVisible);
				zone.Visible = isVisible;
				OnDesignerModified();

				if (selfUpdate)
				{
					EndUpdate();
				}
			}
		}

		#region Helpers

		static IEnumerable<BaseZone> EnumerateAllZones(BaseZone zone)
		{
			yield return zone;
			var children = zone as ContainerZone;
			if (children != null)
			{
				foreach (var child in children.Children)
				{
					foreach (var childZone in EnumerateAllZones(child))
						yield return childZone;
				}
			}
		}

		/// <summary>
		/// Walks every existing zone and returns beginString followed by a number that no matching
		/// name uses yet. Zones whose prefix matches but whose suffix is not numeric are ignored.
		/// </summary>
		static string CreateZoneName(IEnumerable<BaseZone> zones, string beginString)
		{
			// Add to the existing zone names.
			int nextNumber = 1;
			foreach (var zone in zones)
			{
				if (zone != null)
				{
					// Group number.
					if (zone.Name.StartsWith(beginString) &&
						int.TryParse(zone.Name.Substring(beginString.Length).TrimEnd(), out int grpNum) && 
						grpNum >= nextNumber)
					{
						// The result is one past the highest number in use, not the first gap.
						// With "Group 1" and "Group 5" present the new name is "Group 6", and with
						// no match it stays "Group 1".
						nextNumber = grpNum + 1;
					}
				}
			}
			return string.Format("{0} {1}", beginString, nextNumber);
		}

		/// <summary>
		/// Builds the name for a pasted copy. The first copy gets "&lt;name&gt; - Copy", later
		/// copies get "&lt;name&gt; - Copy (n)" with n one above the highest copy number present.
		/// </summary>
		string CreateZoneNameForPaste(List<BaseZone> zones, string originalName)
		{
            string beginString = originalName + " - Copy";
			int copyNumber = -1;
			foreach (var zone in zones)
			{
				if (zone != null && zone.Name.StartsWith(originalName) && zone.Name.StartsWith(beginString))
				{
                    string subStr = zone.Name.Substring(beginString.Length);
                    // An exact "<name> - Copy" already exists, so the next copy needs at least
                    // "(2)". Setting copyNumber to 2 only when it is below 1 keeps a higher number found
                    // earlier.
                    if (subStr.Length == 0)
                    {
                        if (copyNumber < 1)
                            copyNumber = 2;

                        continue;
                    }

					// The parentheses and spaces are trimmed so that " (3)" parses as 3, which
					// makes the next copy "(4)".
					if (int.TryParse(subStr.Trim(' ', '(', ')'), out int grpNum) && grpNum >= copyNumber)
					{
						copyNumber = grpNum + 1;
					}
				}
			}

            // When copyNumber is still -1, no copy exists yet and the plain "- Copy" name is returned
            // without a number.
            if (copyNumber > 1)
            {
                return $"{beginString} ({copyNumber})";
            }
            
            return beginString;
		}

		/// <summary>
		/// Creates a zone name based on the factory creation tag and
		/// the existing zone names in the design.
		/// </summary>
		/// <param name="zones">Name of all present zones.</param>
		/// <param name="zoneType">Zone to be created.</param>
		/// <returns>The generated zone name.</returns>
		static string CreateZoneName(IEnumerable<BaseZone> zones, ZoneType zoneType)
		{
			// Groups share the "Group" prefix that GroupZones also uses, so both paths draw from
			// the same number sequence.
			if (zoneType == ZoneType.Group)
				return CreateZoneName(zones, "Group");

			// Create the new zone name.
			var zoneTypeString = ZoneResourcesHelper.GetZoneTypeString(zoneType.ToString().Replace("Zone", ""));
			string beginString = zoneTypeString;
			return CreateZoneName(zones, beginString);
		}

		#endregion

		/// <summary>
		/// Called when visual tree has been modified.
		/// </summary>
		/// <param name="newZone">Zone that has been added.</param>
		/// <param name="parent">Parent that the zone was added to.</param>
		void OnZoneAdded(BaseZone newZone, ContainerZone parent)
		{
			newZone.Services = GetServices();
            // New content and playlist zones in design mode take their logging default from the
            // client logging configuration. This happens only when a logging agent configuration
            // is present.
            if (newZone is ContentZone || newZone is PlaylistZone)
            {
                var environmentService = newZone.Services.GetService(typeof(IEnvironmentService)) as IEnvironmentService;
                if (environmentService.InDesignMode)
                {
                    var configMonitor = environmentService.DataServer.LoggingConfigurationMonitor;
                    if (configMonitor != null && configMonitor.CurrentClientLoggingAgentConfiguration != null)
                    {
                        if (newZone is ContentZone)
                        {
                            (newZone as ContentZone).IsLogging = configMonitor.DefaultContentLoggingProperty;
                        }
                        else if (newZone is PlaylistZone)
                        {
                            (newZone as PlaylistZone).IsLogging = configMonitor.DefaultContentLoggingProperty;
                        }
                    }
                }
            }

            var newWebZone = newZone as WebZoneModern;
            // A web zone produced by conversion skips undo recording, the factory reset and the
            // setup dialog. It only refreshes the tree and becomes the selection.
            if (newWebZone != null && newWebZone.IsFromConversion)
            {
                _selectedZones.Clear();
                OnVisualTreeModified(true);
                OnDesignerModified();

                _selectedZones.Add(newZone);

                return;
            }

            // Record the undo.
            IServiceProvider localService = this;
            var resolver = CurrentDesign as IZoneNameResolver;
		    Debug.Assert(resolver != null, "must not happen");
            string path = resolver.GetPath(parent);
            AddRemoveZoneUndoAction action = new AddRemoveZoneUndoAction(AddRemoveUndoState.Add, newZone, path, localService);
            AddUndo(action);

            // Reset new zone creation.
            DesignState = DesignSurfaceState.Selection;
            CurrentFactory = null;

            // Show the initial zone settings dialog.  This dialog is used
            // to insert initial application specific properties that will set
            // the contents of the zone.
            Dispatcher.BeginInvoke(new Action<BaseZone>(ZoneCreated), DispatcherPriority.Normal, newZone);

            // Re-Set the new selected zone after the update.
            _selectedZones.Clear();

            if (ZoneAdded != null)
				ZoneAdded(this, new ZoneEventArgs(newZone));

			// Notify that the zone tree has been modified.
			OnVisualTreeModified(true);
			OnDesignerModified();

            _selectedZones.Add(newZone);
		}

		/// <summary>
		/// Called when a zone has been modified in the tree.
		/// </summary>
		/// <param name="removedZone">Zone removed.</param>
		/// <param name="parent">Parent that the zone was removed from.</param>
		void OnZoneRemoved(BaseZone removedZone, ContainerZone parent)
		{
			IServiceProvider localService = this;
            var resolver = CurrentDesign as IZoneNameResolver;
            Debug.Assert(resolver != null, "must not happen");
            string path = resolver.GetPath(parent);
            AddRemoveZoneUndoAction action = new AddRemoveZoneUndoAction(AddRemoveUndoState.Remove, removedZone, path, localService);
            // The undo action is created before Close is called on the removed zone, so whatever
            // the action captures from the zone is read first.
            removedZone.Close();
            AddUndo(action);

			// Remove from the selection.
			if (_selectedZones.Contains(removedZone))
				_selectedZones.Remove(removedZone);

			// Notify that the zone tree has been modified.
			OnVisualTreeModified(true);
			OnDesignerModified();

		}

		/// <summary>
		/// Called when zones are grouped.
		/// </summary>
		void OnGroupAdded(ContainerZone parent, ContainerZone newGroup, BaseZone[] childZones)
		{
            // Record the undo.
            AddUndo(new GroupUngroupUndoAction(GroupUngroupUndoType.Group, parent, newGroup, childZones, CurrentDesign));

			_selectedZones.Clear();

			// Reset new zone creation.
			DesignState = DesignSurfaceState.Selection;
			CurrentFactory = null;

			OnVisualTreeModified(true);
			OnDesignerModified();

            _selectedZones.Add(newGroup);
        }

		/// <summary>
		/// Called when zones are ungrouped.
		/// </summary>
		void OnGroupRemoved(ContainerZone parent, ContainerZone oldGroup, BaseZone[] childZones)
		{
			AddUndo(new GroupUngroupUndoAction(GroupUngroupUndoType.Ungroup, parent, oldGroup, childZones, CurrentDesign));
			if (_selectedZones.Contains(oldGroup))
				_selectedZones.Remove(oldGroup);
            ((BaseZone)oldGroup).Close();

            OnVisualTreeModified(true);
			OnDesignerModified();
		}

		/// <summary>
		/// Called when a 3D zone is created.
		/// </summary>
		void On3DZoneAdded(ContainerZone parent, BaseZone scene, string scenePath, string childZonePath)
		{
			AddUndo(new CreateDestroy3DZoneUndoAction(
				Manipulate3DZoneUndoType.CreateScene, parent, scene, scenePath, childZonePath, CurrentDesign));

			// Clear selection.
			Debug.Assert(_selectedZones.Count == 0, "No selected zones");
			_selectedZones.Clear();

			// Reset new zone creation.

			DesignState = DesignSurfaceState.Selection;
			CurrentFactory = null;

			OnVisualTreeModified(true);
			OnDesignerModified();

            _selectedZones.Add(scene);
        }

		/// <summary>
		/// Called when a 3D zone is removed.
		/// </summary>
		void On3DZoneRemoved(ContainerZone parent, BaseZone scene, string scenePath, string childZonePath)
		{
			AddUndo(new CreateDestroy3DZoneUndoAction(
				Manipulate3DZoneUndoType.Decompose, parent, scene, scenePath, childZonePath, CurrentDesign));
			
			// Remove from selection.
			if (_selectedZones.Contains(scene))
				_selectedZones.Remove(scene);
            scene.Close();

			OnVisualTreeModified(true);
			OnDesignerModified();
		}

		

		/// <summary>
		/// Dispatches to the setup dialog for the new zone's type. The first match wins, so the
		/// order matters for any type that derives from another listed type. Zone types with no
		/// case get no dialog.
		/// </summary>
		void ZoneCreated(BaseZone newZone)
		{
			var imageZone = newZone as ImageZone;
            var mediaZone = newZone as MediaZone;
            var webZone = newZone as WebZone;
            var webZoneModern = newZone as WebZoneModern;
            var textZone = newZone as TextZone;
		    var tableZone = newZone as TableZone;
		    var playlistZone = newZone as PlaylistZone;
            var mapZone = newZone as MapZone;
            var dirZone = newZone as DirectoryZone;
            var chartZone = newZone as ChartZone;
            var gaugeZone = newZone as GaugeZone;
            var chartLegendZone = newZone as ChartLegendZone;
		    var videoCapture64Zone = newZone as VideoCapture64Zone;
            var layoutZone = newZone as LayoutZone;
            var qrZone = newZone as QRCodeZone;
            var pdfZone = newZone as PdfZone;
            var shapeZone = newZone as ShapeZone;
            var clockZone = newZone as ClockZone;

            if (imageZone != null)
			{
				NewImageZoneCreated(imageZone);	
			}
			else if (mediaZone != null)
			{
				NewMediaZoneCreated(mediaZone);	
			}
            else if (webZone != null)
            {
                NewWebZoneCreated(webZone);
            }
            else if (webZoneModern != null)
            {
                NewWebZoneModernCreated(webZoneModern);
            }
            else if (textZone != null)
			{
				NewTextZoneCreated(textZone);	
			}
            else if (tableZone != null)
            {
                NewTableZoneCreated(tableZone);
            }
            else if (playlistZone != null)
            {
                NewPlaylistZoneCreated(playlistZone);
            }
            else if (mapZone != null)
            {
                NewMapZoneCreated(mapZone);
            }
            else if (dirZone != null)
            {
                NewRouteListZoneCreated(dirZone);
            }
            else if (chartZone != null)
            {
                NewChartZoneCreated(chartZone);
            }
            else if (gaugeZone != null)
            {
                NewGaugeZoneCreated(gaugeZone);
            }
            else if (videoCapture64Zone != null)
            {
                NewVideoCapture64ZoneCreated(videoCapture64Zone);
            }
            else if (chartLegendZone != null)
            {
                NewChartLegendZoneCreated(chartLegendZone);
            }
            else if (layoutZone != null)
            {
                NewLayoutZoneCreated(layoutZone);
            }
            else if (qrZone != null)
            {
                NewQRZoneCreated(qrZone);
            }
            else if (pdfZone != null)
            {
                NewPdfZoneCreated(pdfZone);
            }
            else if (shapeZone != null)
            {
                NewShapeZoneCreated(shapeZone);
            }
            else if (clockZone != null)
            {
                NewClockZoneCreated(clockZone);
            }
		}

        private void NewClockZoneCreated(ClockZone clockZone)
        {
            var zones = new[] { clockZone };

            // Only the multi-zone, calendar and dual clock types open a setup dialog. Other clock
            // types are created with their defaults.
            if (clockZone.ClockType == ClockType.MultiTimeZones)
            {
                Dialogs.ShowPropertyDialog(zones, PropertyGroup.MultipleClocks);
            }
            else if(clockZone.ClockType == ClockType.Calendar)
            {
                Dialogs.ShowPropertyDialog(zones, PropertyGroup.CalendarClock);
            }
            else if (clockZone.ClockType == ClockType.DualClockZones)
            {
                Dialogs.ShowPropertyDialog(zones, PropertyGroup.DualClock);
            }
        }

        private void NewQRZoneCreated(QRCodeZone qrCodeZone)
        {
            // Check for the present extension on the source, if there, use that else
            // pull up a normal text dialog.
            var binding = PropertyExtensionManager.GetBinding(qrCodeZone, QRCodeZone.SourceProperty);
            // An existing data binding on Source takes priority. When the binding dialog is
            // cancelled, the extension is cleared so the zone does not keep an unconfirmed
            // binding.
            if (binding != null)
            {
                // Show the source dialog.
                if (Dialogs.SelectDataBinding(null, QRCodeZone.SourceProperty, out binding, true))
                {
                    SetBinding(qrCodeZone, QRCodeZone.SourceProperty, binding);
                }
                else
                {
                    PropertyExtensionManager.ClearExtension(qrCodeZone, QRCodeZone.SourceProperty);
                }
            }
            else
            {
                // With no source yet, the zone starts as a static code with an empty source before
                // the QR dialog opens. A zone that already has text is switched to the text type
                // and edited through the text dialog.
                if (qrCodeZone.Source == null)
                {
                    // Default not selected zone.
                    qrCodeZone.SelectedQRCodeType = QRCodeZone.QRCodeType.Static;
                    qrCodeZone.Source = string.Empty;

                    Dialogs.ShowQRCodeDialog(new[] { qrCodeZone });
                }
                else
                {
                    // Default to selected zone.
                    qrCodeZone.SelectedQRCodeType = QRCodeZone.QRCodeType.Text;

                    string newText = qrCodeZone.Source;
                    if (Dialogs.SelectTextDialog(qrCodeZone.Source, out newText))
                    {
                        qrCodeZone.Source = newText;
                    }
                }
            }
        }

        void NewLayoutZoneCreated(LayoutZone layoutZone)
        {
            var current = layoutZone.DataSource;
            // The existing data source is captured before the layout picker can replace it. The
            // property dialog opens only when the zone already had a source on creation.
            var hasCurrent = current != null;
            IMediaSelector selectedLayoutZone;
            if (Dialogs.SelectLayout(layoutZone.DataSource, true, out selectedLayoutZone))
            {
                SetProperty(layoutZone, LayoutZone.DataSourceProperty, selectedLayoutZone);
            }

            // Optional
            if (hasCurrent)
            {
                var zones = new List<LayoutZone>();
                zones.Add(layoutZone);
                Dialogs.ShowPropertyDialog(zones, PropertyGroup.Layout);
            }
        }

        private void NewMapZoneCreated(MapZone routingZone)
        {
            IMediaSelector map;

            if (Dialogs.SelectWayfindingMap(null, out map))
            {
                SetProperty(routingZone, MapZone.MapSourceProperty, map);
            }
        }

        private void NewRouteListZoneCreated(DirectoryZone routeListZone)
        {
            IMediaSelector route;

            if (Dialogs.SelectWayfindingMap(null, out route))
            {
                SetProperty(routeListZone, DirectoryZone.SourceProperty, route);
            }
        }

        private void NewChartZoneCreated(ChartZone chartZone)
        {
            IDataReference dataRange;
            
            chartZone.SetupNewChartZone(ZoneCreationDelayedParameter);

            // Only backbone data sheet ranges with more than one column are offered for a chart.
            Predicate<IDataReference> filterDataSheets = p => p != null && p.Pointer.Type == PointerType.Backbone &&
                p.GetDataItem() is BackboneDataSheetRange && (p.GetDataItem() as BackboneDataSheetRange).Columns > 1;

            if (Dialogs.SelectData(chartZone.DataRange, filterDataSheets, out dataRange, true))
            {
                SetProperty(chartZone, ChartZone.DataRangeProperty, dataRange);
            }
        }

        private void NewGaugeZoneCreated(GaugeZone gaugeZone)
        {
            var oldValue = PropertyExtensionManager.GetPropertyType(gaugeZone, GaugeZone.ValueProperty);

            var compatibility = new List<DependencyObject> { gaugeZone };
            // The gauge value is moved to a number property type, and the type it ends up with is
            // pushed to the first multiple-property wrapper. The old value is read but not used by
            // the rest of this method.
            TryChangePropertyType(compatibility, GaugeZone.ValueProperty, PropertyType.Number);
            var newValue = PropertyExtensionManager.GetPropertyType(gaugeZone, GaugeZone.ValueProperty);

            var mpw = PropertyWrappers.FirstOrDefault(s => s is MultiplePropertyWrapper);
            if (mpw != null)
            {
                mpw.PropertyType = newValue;
            }
        }

	#endregion
	#endregion
	}
}
