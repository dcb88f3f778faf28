/*
 * Handles property editing in the designer: it sets plain values, bindings and animations on zones
 * and other dependency objects, records undo actions where it can, and raises designer-modified
 * notifications. Each editing path checks CanModifyZone for zone targets. SetProperty skips locked
 * zones without a message, while SetBinding and SetAnimation show a message box and stop. The
 * nested ZoneCollection lets a zone list be used as a list of DependencyObject. The nested
 * CommandList builds the clipboard, ordering, grouping, select-all, properties and open-source
 * commands, whose can-execute checks read the designer's current selection, and Invalidate makes
 * bound UI query those checks again.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using DevComponents.WpfDock;
using Infralution.Localization.Wpf;
using Daltemex.Common;
using Daltemex.Common.Logging;
using Daltemex.Controls;
using Daltemex.Controls.Commands;
using Daltemex.Moxie;
using Daltemex.Presentation;
using Daltemex.Presentation.Controls;
using Daltemex.Presentation.Data;
using Daltemex.Presentation.Markup;
using Daltemex.Presentation.Transitions;
using Daltemex.Presentation.Zones;
using Daltemex.Presentation.Zones.Resources;
using Daltemex.Undo;

namespace Daltemex.Presentation.Design
{
    internal sealed partial class LayoutDesigner : IDesignerManager, ITimelineManager, ITableEditorManager, ILayoutDesigner, IZoneActionManager, IActionManager, IZoneArrangeManager, IZoneEditorManager, IZoneManager, IZonePropertyManager, IPropertyManager, IRibbonZoneManager, IDesignSurfaceZoneManager, IEffectManager, IServiceProvider
    {
        #region IPropertyManager Implementation

        /// <summary>
        /// Only targets that are BaseZone are checked for the lock. For any target that passes, the
        /// answer depends only on whether the extension manager reports the property as Standard,
        /// so bound or animated properties cannot be set here.
        /// </summary>
        public bool CanSetProperty(DependencyObject target, DependencyProperty property)
        {
            var zone = target as BaseZone;

            if (zone != null && !CanModifyZone(zone))
                return false;

            return PropertyExtensionManager.GetPropertyType(target, property) == PropertyType.Standard;
        }

        /// <summary>
        /// Skips targets whose property is not Standard, and locked zones, without telling the
        /// user. EndUpdate runs in the finally block, so the update bracket closes even if a setter
        /// throws. OnDesignerModified is raised only when at least one target was written, so an
        /// empty sequence raises nothing.
        /// </summary>
        public void SetProperty(IEnumerable<DependencyObject> targets, DependencyProperty property, object value)
        {
            if (targets == null)
            {
                throw new ArgumentNullException(nameof(targets));
            }
            var modified = false;
            try
            {
                BeginUpdate();

                foreach (var target in targets)
                {
                    if (PropertyExtensionManager.GetPropertyType(target, property) != PropertyType.Standard)
                        continue;

                    var zone = target as BaseZone;
                    if (zone != null && !CanModifyZone(zone))
                        continue;

                    // Setting the source of a TableZone that had no source uses a dedicated undo
                    // action. It is built before SetValue, while the zone still holds its old null
                    // source.
                    if (zone is TableZone && property == TableZone.SourceProperty && target.GetValue(property) == null)
                    {
                        var undo = new TableZoneStaticToNonStaticUndoAction((TableZone)zone, value, CurrentDesign, this);
                        target.SetValue(property, value);
                        AddUndo(undo);
                    }
                    else
                    {
                        var oldValue = target.GetValue(property);
                        IUndoAction action = null;
                        // This matches any dependency property whose name is "Name", whatever its
                        // owner type. Here the undo action is requested after the new value is
                        // set, whereas the general branch below requests it before the change.
                        if (property.Name == "Name")
                        {
                            target.SetValue(property, value);
                            action = GetPropertyChangedUndoAction(target, property, oldValue, value);
                        }
                        else if (target.GetType() == typeof(GaugeZone) && property == GaugeZone.PaletteProperty)
                        {
                            action = null;
                            target.SetValue(property, value);
                        }
                        else
                        {
                            action = GetPropertyChangedUndoAction(target, property, oldValue, value);
                            target.SetValue(property, value);
                        }
                        if (action != null) AddUndo(action);
                    }
                    // Set even when the new value equals the old one. Any target that reaches this
                    // point counts as a modification.
                    modified = true;
                }
            }
            finally
            {
                EndUpdate();
            }

            if (modified)
                OnDesignerModified();
        }

        /// <summary>
        /// An in-progress zone edit is ended first, even before the null check, so a null target
        /// still ends the current edit before the exception is thrown.
        /// </summary>
        public void SetBinding(DependencyObject target, DependencyProperty property, PropertyBinding binding)
        {
            try
            {
                EndEditingZone();

                if (target == null)
                {
                    throw new ArgumentNullException(nameof(target));
                }

                var oldType = PropertyExtensionManager.GetPropertyType(target, property);

                var zone = target as BaseZone;
                if (zone != null && !CanModifyZone(zone))
                {
                    ShowUnableToModify();
                    return;
                }

                // The old value recorded for undo depends on the case. A TextZone source may
                // become a copy of its document, its string, or its existing binding. Another
                // Bindable property records its existing binding. Any other property keeps the raw
                // current value.
                var oldValue = target.GetValue(property);

                if (target is TextZone && property == TextZone.SourceProperty)
                {
                    // When the static selection is a FlowDocument, a clone is stored so later
                    // edits to the live document do not change what undo restores. A string is
                    // stored as is. Any other static value keeps the original StaticData object as
                    // the old value.
                    if (oldValue is StaticData)
                    {
                        var textZone = (TextZone)target;
                        if (textZone.Source.Selection.Value is FlowDocument)
                        {
                            oldValue = new StaticData(DocumentCloner.Clone((FlowDocument)textZone.Source.Selection.Value));
                        }
                        else if (textZone.Source.Selection.Value is string)
                        {
                            oldValue = textZone.Source.Selection.Value;
                        }
                    }
                    else if (oldValue is BindingValueMediaSelector)
                    {
                        var binding1 = PropertyExtensionManager.GetBinding(target, property);
                        oldValue = binding1;
                    }
                }
                else if (PropertyExtensionManager.GetPropertyType(target, property) == PropertyType.Bindable)
                {
                    oldValue = PropertyExtensionManager.GetBinding(target, property);
                }

                // The undo entry is added before the binding is applied. A null undo action adds
                // nothing.
                var undo = GetPropertyBindingUndoAction(target, property, oldValue, binding);
                if (undo != null) AddUndo(undo);

                PropertyExtensionManager.SetBinding(target, property, binding);
                // The type-changed notification fires only when the property was not already
                // Bindable. Rebinding an already bound property skips it.
                if (oldType != PropertyType.Bindable) OnPropertyTypeChanged(target);
                OnDesignerModified();
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void ShowUnableToModify()
        {
            System.Windows.Forms.MessageBox.Show(Properties.Resources.UnableToModifyZone, Properties.Resources.ZoneLocked, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Exclamation);
        }

        /// <summary>
        /// Follows the same order as SetBinding: end editing, check for null, check the lock, then
        /// apply. OnSetPropertyAnimation receives the old value, but its body is empty, so no undo
        /// entry results.
        /// </summary>
        public void SetAnimation(DependencyObject target, DependencyProperty property, AnimationTimeline animation)
        {
            EndEditingZone();

            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            var oldType = PropertyExtensionManager.GetPropertyType(target, property);

            var zone = target as BaseZone;
            if (zone != null && !CanModifyZone(zone))
            {
                ShowUnableToModify();
                return;
            }

            var oldValue = target.GetValue(property);

            PropertyExtensionManager.SetAnimation(target, property, animation);
            OnSetPropertyAnimation(target, property, animation, oldValue);
            // Uses the same Bindable test as SetBinding. Setting an animation on a property that
            // was not Bindable therefore raises the type-changed notification.
            if (oldType != PropertyType.Bindable) OnPropertyTypeChanged(target);
            OnDesignerModified();
        }

        private void OnSetPropertyAnimation(DependencyObject target, DependencyProperty property, AnimationTimeline animation, object oldValue)
        {

        }

        /// <summary>
        /// Throws on a null target and otherwise returns the extension manager's classification
        /// unchanged.
        /// </summary>
        public PropertyType GetPropertyType(DependencyObject target, DependencyProperty property)
        {
            if (target == null)
            {
                throw new ArgumentNullException(nameof(target));
            }

            return PropertyExtensionManager.GetPropertyType(target, property);
        }

        public List<PropertyWrapper> PropertyWrappers { get; private set; }

        /// <summary>
        /// The explicit interface member returns the same list instance as the public property,
        /// typed as IList.
        /// </summary>
        IList<PropertyWrapper> IZonePropertyManager.PropertyWrappers => PropertyWrappers;

        #endregion
        #region Static Methods

        /// <summary>
        /// True only when the reference and its data source are non-null and the pointer type is
        /// Device or Playlist.
        /// </summary>
        private static bool IsDeviceOrPlaylistReference(IDataReference reference) => reference != null && reference.DataSource != null && (reference.Pointer.Type == Daltemex.Data.PointerType.Device || reference.Pointer.Type == Daltemex.Data.PointerType.Playlist);

        #endregion
        #region ZoneCollection Class

        /// <summary>
        /// Observable zone collection that also answers as a list of DependencyObject. Each
        /// interface member forwards to the matching BaseZone operation. Non-zone items are handled
        /// differently by each member: the indexer setter, Add and Insert ignore them; Contains
        /// returns false; IndexOf returns -1; and Remove throws.
        /// </summary>
        private sealed class ZoneCollection : ObservableCollectionEx<BaseZone>, IItemList<DependencyObject>
        {
            #region IItemList<DependencyObject> Members
            int ICollection<DependencyObject>.Count => Count;

            bool ICollection<DependencyObject>.IsReadOnly => ((ICollection<BaseZone>)this).IsReadOnly;

            DependencyObject IList<DependencyObject>.this[int index]
            {
                get => this[index];
                set
                {
                    var zone = value as BaseZone;
                    if (zone != null)
                    {
                        this[index] = zone;
                    }
                }
            }

            void ICollection<DependencyObject>.Add(DependencyObject item)
            {
                var zone = item as BaseZone;
                if (zone != null)
                {
                    Add(zone);
                }
            }

            void ICollection<DependencyObject>.Clear()
            {
                Clear();
            }

            bool ICollection<DependencyObject>.Contains(DependencyObject item)
            {
                var zone = item as BaseZone;
                if (zone == null)
                {
                    return false;
                }

                return Contains(zone);
            }

            /// <summary>
            /// Copies zones in order starting at arrayIndex and throws once the array is full. With
            /// 3 zones, an array of length 4 and arrayIndex 2, slots 2 and 3 are written before the
            /// third zone throws, leaving a partial copy.
            /// </summary>
            void ICollection<DependencyObject>.CopyTo(DependencyObject[] array, int arrayIndex)
            {
                foreach (var zone in Items)
                {
                    if (arrayIndex >= array.Length)
                        throw new ArgumentException("Invalid size.", nameof(array));
                    array[arrayIndex] = zone;
                    arrayIndex++;
                }
            }

            /// <summary>
            /// Unlike the other members, a non-zone item here raises an ArgumentException instead
            /// of being ignored.
            /// </summary>
            bool ICollection<DependencyObject>.Remove(DependencyObject item)
            {
                var zone = item as BaseZone;
                if (zone == null)
                    throw new ArgumentException("Invalid item. Type must be a zone.");
                return Remove(zone);
            }

            IEnumerator<DependencyObject> IEnumerable<DependencyObject>.GetEnumerator() => GetEnumerator();

            int IList<DependencyObject>.IndexOf(DependencyObject item)
            {
                var zone = item as BaseZone;
                if (zone == null)
                    return -1;
                return IndexOf(zone);
            }

            void IList<DependencyObject>.Insert(int index, DependencyObject item)
            {
                var zone = item as BaseZone;
                if (zone != null)
                {
                    Insert(index, zone);
                }
            }

            void IList<DependencyObject>.RemoveAt(int index)
            {
                RemoveAt(index);
            }

            #endregion
        }
        #endregion
        #region CommandList Class

        /// <summary>
        /// Holds one designer reference and creates each command once, in the constructor. The
        /// properties expose the same command instances as ICommand for binding.
        /// </summary>
        private sealed class CommandList : ICommandList
        {
            public ICommand BringForwardCommand => _BringForwardCommand;

            public ICommand CopyCommand => _CopyCommand;

            public ICommand CutCommand => _CutCommand;

            public ICommand DeleteCommand => _DeleteCommand;

            public ICommand GroupCommand => _GroupCommand;

            public ICommand OpenSource => _openSource;

            public ICommand PasteCommand => _PasteCommand;

            public ICommand PropertiesCommand => _PropertiesCommand;

            public ICommand SelectAllCommand => _SelectAllCommand;

            public ICommand SendBackwardsCommand => _SendBackwardsCommand;

            public ICommand UngroupCommand => _UngroupCommand;

            public CommandList(LayoutDesigner layoutDesigner)
            {
                _LayoutDesigner = layoutDesigner;
                InitializeCommands();
            }

            /// <summary>
            /// Raises CanExecuteChanged on all eleven commands. Call it when the selection, lock
            /// state, clipboard or design state changes, so the UI enabled states are refreshed.
            /// </summary>
            public void Invalidate()
            {
                _CutCommand.RaiseCanExecuteChanged();
                _CopyCommand.RaiseCanExecuteChanged();
                _PasteCommand.RaiseCanExecuteChanged();
                _DeleteCommand.RaiseCanExecuteChanged();
                _SendBackwardsCommand.RaiseCanExecuteChanged();
                _BringForwardCommand.RaiseCanExecuteChanged();
                _GroupCommand.RaiseCanExecuteChanged();
                _UngroupCommand.RaiseCanExecuteChanged();
                _PropertiesCommand.RaiseCanExecuteChanged();
                _SelectAllCommand.RaiseCanExecuteChanged();
                _openSource.RaiseCanExecuteChanged();
            }

            private bool AreZonesSelected() => _LayoutDesigner.SelectedZones.Count > 0;

            /// <summary>
            /// Cut uses this check. It is true only when at least one zone is selected and the
            /// designer allows every selected zone to be modified, so one locked zone disables the
            /// command.
            /// </summary>
            private bool CanModifySelectedZone() => _LayoutDesigner.SelectedZones.Count >= 1 && _LayoutDesigner.SelectedZones.All(z => _LayoutDesigner.CanModifyZone(z));

            /// <summary>
            /// Delete uses this check. Its condition matches CanModifySelectedZone, since Count
            /// &gt;= 1 and Count &gt; 0 are equivalent.
            /// </summary>
            private bool CanModifySelectedZones() => _LayoutDesigner.SelectedZones.Count > 0 && _LayoutDesigner.SelectedZones.All(z => _LayoutDesigner.CanModifyZone(z));

            private bool CanOpenSource()
            {
                // The conditional applies to the whole && chain, so a missing designer, a missing
                // server or a null SQL flag all give false.
                var isDbConnected = _LayoutDesigner != null && _LayoutDesigner.LocalBackboneServer != null && _LayoutDesigner.LocalBackboneServer.IsDataServerSqlConnected != null ? _LayoutDesigner.LocalBackboneServer.IsDataServerSqlConnected.Value : false;

                // Enabled only with an open-source handler, exactly one selected zone, a connected
                // data server and a true SQL connection flag. Beyond that, the zone must resolve
                // to a non-empty path.
                if (_LayoutDesigner == null || _LayoutDesigner.OpenSourceHandler == null || _LayoutDesigner.SelectedZones.Count != 1 || _LayoutDesigner.LocalBackboneServer == null || !_LayoutDesigner.LocalBackboneServer.IsDataServerConnected || !isDbConnected)
                {
                    return false;
                }

                var zone = _LayoutDesigner.SelectedZones.FirstOrDefault();
                ZoneType type;
                IMediaSelector selector = GetSourceFromZone(zone, out type);
                var path = GetFileLocationPathFromMediaSelector(selector);

                return !string.IsNullOrEmpty(path);
            }

            private bool CanSelectAll(LayoutDesigner designer)
            {
                // False outside the Selection state, when there is no design or root children, or
                // when the selected count equals the root's child count. For example, 5 children
                // with 5 selected gives false, and 4 selected gives true.
                if (_LayoutDesigner == null || _LayoutDesigner.DesignState != DesignSurfaceState.Selection || _LayoutDesigner.CurrentDesign == null || _LayoutDesigner.CurrentDesign.RootContainer == null || _LayoutDesigner.CurrentDesign.RootContainer.Children == null || _LayoutDesigner.CurrentDesign.RootContainer.Children.Count == _LayoutDesigner.SelectedZones.Count)
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// Requires a non-empty set in which every zone is a ContainerZone that the designer
            /// allows to be ungrouped. A single plain zone in the selection disables the command.
            /// </summary>
            private bool CanUngroupZones(IEnumerable<BaseZone> zones) => zones.Any() && zones.All(z =>
                                                                                                  {
                                                                                                      var container = z as ContainerZone;
                                                                                                      return container != null && _LayoutDesigner.CanUngroupZone(container);
                                                                                                  });

            /// <summary>
            /// Runs the same single-selection and handler checks again. It also drops out when the
            /// zone type maps to an Unknown file type, which CanOpenSource does not test.
            /// </summary>
            private void ExecuteOpenSource()
            {
                if (_LayoutDesigner == null || _LayoutDesigner.OpenSourceHandler == null || _LayoutDesigner.SelectedZones.Count != 1)
                {
                    return;
                }

                var zone = _LayoutDesigner.SelectedZones.FirstOrDefault();
                ZoneType type;
                IMediaSelector selector = GetSourceFromZone(zone, out type);
                var handler = _LayoutDesigner.OpenSourceHandler;
                var fileType = DataItemToModuleMap.GetFileType(type);
                var path = GetFileLocationPathFromMediaSelector(selector);
                if (fileType == DataItemToModuleMap.OpenSourceFileTypes.Unknown || string.IsNullOrEmpty(path))
                {
                    return;
                }

                handler(fileType, path);
            }

            /// <summary>
            /// Resolves the path in priority order. First comes the data reference pointer's full
            /// path. Next, only when there is no data reference, comes the selection pointer's full
            /// path, or else the selection value if it is a string. A data reference with a null
            /// pointer, or a non-string value, yields null.
            /// </summary>
            private string GetFileLocationPathFromMediaSelector(IMediaSelector mediaSelector)
            {
                string path = null;

                if (mediaSelector == null)
                {
                    return path;
                }

                if (mediaSelector.DataReference != null && mediaSelector.DataReference.Pointer != null)
                {
                    return mediaSelector.DataReference.Pointer.FullPath;
                }
                else if (mediaSelector.DataReference == null && mediaSelector.Selection != null)
                {
                    var selection = mediaSelector.Selection;

                    if (selection.Pointer != null)
                    {
                        return selection.Pointer.FullPath;
                    }
                    else
                    {
                        return selection.Value as string;
                    }
                }

                return path;
            }

            /// <summary>
            /// Sets zoneType from the zone before choosing a source, so an unsupported zone type
            /// still reports its type while returning null. A null zone gives ZoneType.None.
            /// </summary>
            private IMediaSelector GetSourceFromZone(BaseZone zone, out ZoneType zoneType)
            {
                zoneType = ZoneType.None;

                if (zone == null)
                {
                    return null;
                }

                zoneType = zone.ZoneType;

                // Only playlist, layout, map and directory zones supply a source. For a playlist
                // zone, the playlist is returned only if it implements IMediaSelector; otherwise
                // the result is null.
                if (zoneType == ZoneType.PlaylistZone)
                {
                    var playlistZone = zone as PlaylistZone;
                    if (playlistZone != null)
                    {
                        return playlistZone.Playlist as IMediaSelector;
                    }
                }
                else if (zoneType == ZoneType.LayoutZone)
                {
                    var containerZone = zone as LayoutZone;
                    if (containerZone != null)
                    {
                        return containerZone.DataSource;
                    }
                }
                else if (zoneType == ZoneType.MapZone)
                {
                    var mapZone = zone as MapZone;
                    if (mapZone != null)
                    {
                        return mapZone.MapSource;
                    }
                }
                else if (zoneType == ZoneType.DirectoryZone)
                {
                    var dirZone = zone as DirectoryZone;
                    if (dirZone != null)
                    {
                        return dirZone.Source;
                    }
                }

                return null;
            }
            private void InitializeCommands()
            {
                // Cut needs every selected zone to be modifiable, while Copy below needs only a
                // selection. Paste defers entirely to the designer's CanPasteZone.
                _CutCommand = new DelegateCommand<object>(_ =>
                {
                    _LayoutDesigner.CutZone();
                },
                    _ => CanModifySelectedZone());
                _CopyCommand = new DelegateCommand<object>(_ => _LayoutDesigner.CopyZone(), _ => IsZoneSelected());
                _PasteCommand = new DelegateCommand<object>(_ => _LayoutDesigner.PasteZone(), _ => _LayoutDesigner.CanPasteZone);

                _DeleteCommand = new DelegateCommand<object>(_ => _LayoutDesigner.RemoveSelectedZones(), _ => CanModifySelectedZones());

                _SendBackwardsCommand = new DelegateCommand<object>(_ => _LayoutDesigner.SendBackward(_LayoutDesigner.SelectedZones), _ => _LayoutDesigner.CanSendBackward(_LayoutDesigner.SelectedZones));

                _BringForwardCommand = new DelegateCommand<object>(_ => _LayoutDesigner.BringForward(_LayoutDesigner.SelectedZones), _ => _LayoutDesigner.CanBringForward(_LayoutDesigner.SelectedZones));

                // ToArray passes a snapshot of the selection, so grouping works on the zones
                // selected when the command ran.
                _GroupCommand = new DelegateCommand<object>(_ => _LayoutDesigner.GroupZones(_LayoutDesigner.SelectedZones.ToArray()), _ => _LayoutDesigner.CanGroupZones(_LayoutDesigner.SelectedZones));

                // Ungrouping iterates over an array copy of the selection taken before any
                // container is ungrouped.
                _UngroupCommand = new DelegateCommand<object>(_ => UngroupZones(_LayoutDesigner.SelectedZones.ToArray()), _ => CanUngroupZones(_LayoutDesigner.SelectedZones));

                _SelectAllCommand = new DelegateCommand<object>(_ => SelectAll(_LayoutDesigner), _ => CanSelectAll(_LayoutDesigner));

                // Any in-progress zone edit is ended before the property dialog opens for the
                // selected zones.
                _PropertiesCommand = new DelegateCommand<object>(_ =>
                {
                    _LayoutDesigner.EndEditingZone();
                    _LayoutDesigner.Dialogs.ShowPropertyDialog(_LayoutDesigner.SelectedZones);
                },
                    _ => AreZonesSelected());

                _openSource = new DelegateCommand<object>(_ => ExecuteOpenSource(), _ => CanOpenSource());
            }


            private bool IsZoneSelected() => _LayoutDesigner.SelectedZones.Count >= 1;

            private void SelectAll(LayoutDesigner designer)
            {
                if (designer != null)
                {
                    designer.SelectAllZones();
                }
            }

            /// <summary>
            /// Ungroups each selected container with its own designer call and skips zones that are
            /// not containers.
            /// </summary>
            private void UngroupZones(IEnumerable<BaseZone> zones)
            {
                foreach (var zone in zones)
                {
                    ContainerZone cont = zone as ContainerZone;
                    if (cont != null)
                    {
                        _LayoutDesigner.UngroupZones(cont);
                    }
                }
            }
            #region Data
            private DelegateCommand<object> _BringForwardCommand;

            private DelegateCommand<object> _CopyCommand;

            private DelegateCommand<object> _CutCommand;

            private DelegateCommand<object> _DeleteCommand;

            private DelegateCommand<object> _GroupCommand;

            /// <summary>
            /// The designer whose selection, state and zone operations every command here reads and
            /// calls.
            /// </summary>
            private LayoutDesigner _LayoutDesigner;

            private DelegateCommand<object> _openSource;

            private DelegateCommand<object> _PasteCommand;

            private DelegateCommand<object> _PropertiesCommand;

            private DelegateCommand<object> _SelectAllCommand;

            private DelegateCommand<object> _SendBackwardsCommand;

            private DelegateCommand<object> _UngroupCommand;
            #endregion
        }
        #endregion

        /// <summary>
        /// Static, so one string-keyed thumbnail dictionary is shared by every designer instance.
        /// </summary>
        private static Dictionary<string, BitmapSource> _thumbnailSnapShots = new Dictionary<string, BitmapSource>();
    }
}
