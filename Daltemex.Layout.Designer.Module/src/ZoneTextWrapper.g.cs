#pragma warning disable 1591

namespace Daltemex.Presentation.Design {
    
    public enum AddRemoveUndoState {
        
        Add = 0,
        
        Remove = 1,
    }
    
    public enum AlignState {
        
        AlignToCanvas = 0,
        
        AlignZones = 1,
        
        AlignTimelines = 2,
    }
    
    public enum CanvasOrientation {
        
        Portrait = 0,
        
        Landscape = 1,
    }
    
    [System.FlagsAttribute()]
    public enum CellBorders {
        
        None = 0,
        
        Top = 1,
        
        Bottom = 2,
        
        Left = 4,
        
        Right = 8,
        
        VerticalCenter = 16,
        
        HorizontalCenter = 32,
        
        Outer = 15,
        
        Inner = 48,
        
        All = 63,
    }
    
    public enum ColumnRowType {
        
        Column = 0,
        
        Row = 1,
    }
    
    public enum DesignSurfaceState {
        
        Selection = 0,
        
        AddZone = 1,
        
        Editing = 2,
        
        GuideLine = 3,
        
        RulerTopGuideLine = 4,
        
        RulerLeftGuideLine = 5,
    }
    
    public enum GroupUngroupUndoType {
        
        Group = 0,
        
        Ungroup = 1,
    }
    
    public interface ICommandList {
        
        System.Windows.Input.ICommand CutCommand {
            get;
        }
        
        System.Windows.Input.ICommand CopyCommand {
            get;
        }
        
        System.Windows.Input.ICommand PasteCommand {
            get;
        }
        
        System.Windows.Input.ICommand DeleteCommand {
            get;
        }
        
        System.Windows.Input.ICommand SendBackwardsCommand {
            get;
        }
        
        System.Windows.Input.ICommand BringForwardCommand {
            get;
        }
        
        System.Windows.Input.ICommand GroupCommand {
            get;
        }
        
        System.Windows.Input.ICommand UngroupCommand {
            get;
        }
        
        System.Windows.Input.ICommand PropertiesCommand {
            get;
        }
        
        System.Windows.Input.ICommand SelectAllCommand {
            get;
        }
        
        System.Windows.Input.ICommand OpenSource {
            get;
        }
        
        void Invalidate();
    }
    
    public interface IDesignSurfaceZoneManager : Daltemex.Presentation.Design.ILayoutDesigner, Daltemex.Presentation.Design.IZonePropertyManager, Daltemex.Presentation.Controls.IPropertyManager, Daltemex.Presentation.Design.IZoneManager, Daltemex.Presentation.Design.IDesignerManager, Daltemex.Presentation.Design.IZoneEditorManager {
        
        event System.EventHandler VisualTreeModified;
    }
    
    public interface IDesignerManager {
        
        bool ShowGrid {
            get; set;
        }
        
        bool ShowRulers {
            get; set;
        }
        
        bool ShowGuideLines {
            get; set;
        }
        
        double Zoom {
            get; set;
        }
        
        Daltemex.Presentation.Design.Controls.ZoneEditor CurrentEditor {
            get;
        }
        
        AlignState AlignState {
            get; set;
        }
        
        DesignSurfaceState DesignState {
            get; set;
        }
        
        ElementFactory CurrentFactory {
            get; set;
        }
        
        ZoneSnapManager SnapManager {
            get;
        }
        
        event System.EventHandler CurrentDesignChanged;
        
        event System.EventHandler CurrentEditorChanged;
        
        event System.EventHandler UndoRedoCompleted;
    }
    
    public interface ILayoutDesigner {
        
        System.Collections.Generic.IList<Daltemex.Presentation.Zones.BaseZone> SelectedZones {
            get;
        }
        
        Daltemex.Presentation.Zones.ContainerZone RootContainer {
            get;
        }
        
        event System.EventHandler DesignStateChanged;
        
        Daltemex.Presentation.Design.ILayoutDialogManager Dialogs {
            get;
        }
        
        Daltemex.Presentation.Design.Designer CurrentDesign {
            get;
        }
        
        void BeginUpdate();
        
        void EndUpdate();
        
        void EndUpdate(bool compress);
        
        void BeginResize();
        
        void EndResize();
    }
    
    public interface ILayoutDialogManager : Daltemex.Presentation.Controls.IDialogManager, Daltemex.Presentation.Controls.IActionDialogManager, Daltemex.Presentation.Controls.IEffectDialogManager {
        
        void ShowPropertyDialog(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones, Daltemex.Presentation.Controls.PropertyGroup propertyGroup = default(Daltemex.Presentation.Controls.PropertyGroup));
        
        void ShowActionsDialog(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones, PresentationEvent currentEvent);
        
        bool SelectWebAutomationTasks(string title, Daltemex.Presentation.Zones.Resources.Web.Automation.WebAutomationTaskCollection currentTasks, out Daltemex.Presentation.Zones.Resources.Web.Automation.WebAutomationTaskCollection newTasks);
        
        bool SelectJsDataPipeAccessVariablesTable(string title, DataPipeAccessVariableTable currentTable, out DataPipeAccessVariableTable newTable);
        
        bool SelectColor(System.Windows.Media.Color currentColor, out System.Windows.Media.Color newColor);
        
        bool SelectBrush(System.Windows.Media.Brush currentBrush, out System.Windows.Media.Brush newBrush);
        
        bool SelectBrushCollection(System.Collections.Generic.IList<System.Windows.Media.SolidColorBrush> currentBrushCollection, out System.Collections.Generic.IList<System.Windows.Media.SolidColorBrush> newBrushCollection);
        
        bool SelectImage(Daltemex.Presentation.Data.IMediaSelector currentSelector, out Daltemex.Presentation.Data.IMediaSelector newSelector);
        
        bool SelectPdf(Daltemex.Presentation.Data.IMediaSelector currentSelector, out Daltemex.Presentation.Data.IMediaSelector newSelector);
        
        bool SelectMedia(Daltemex.Presentation.Data.IMediaSelector currentSelector, out Daltemex.Presentation.Data.IMediaSelector newSelector);
        
        bool SelectCellSelector(Daltemex.Presentation.Data.CellSelector currentSelector, out Daltemex.Presentation.Data.CellSelector newSelector);
        
        bool SelectTableStaticSelector(Daltemex.Presentation.Data.StaticMediaSelector currentSelector, out Daltemex.Presentation.Data.StaticMediaSelector newSelector);
        
        bool SelectRangeSelector(Daltemex.Presentation.Data.RangeSelector currentSelector, out Daltemex.Presentation.Data.RangeSelector newSelector);
        
        bool SelectImageGallerySelector(Daltemex.Presentation.Data.GalleryMediaSelector currentSelector, out Daltemex.Presentation.Data.GalleryMediaSelector newSelector);
        
        bool SelectMediaGallerySelector(Daltemex.Presentation.Data.GalleryMediaSelector currentSelector, out Daltemex.Presentation.Data.GalleryMediaSelector newSelector);
        
        bool SelectTableSize(System.Windows.Size size, out System.Windows.Size tableSize);
        
        void ShowWebDialog(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.WebZone> zones);

        void ShowWebDialog(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.WebZoneModern> zones);

        void ShowStreamDialog(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.MediaZone> zones);
        
        bool SelectPlaylist(Daltemex.Presentation.Data.IMediaSelector playlist, out Daltemex.Presentation.Data.IMediaSelector newPlaylist);
        
        void ShowLayoutPropertiesDialog();
        
        void ShowSceneElementDialog(Daltemex.Presentation.Media3D.SceneElement element);
        
        bool SelectCustomSize(System.Windows.Size currentSize, out System.Windows.Size newSize);

        System.Windows.MessageBoxResult ShowMessageBox(string messageBoxText, string messageBoxTitle, System.Windows.MessageBoxButton button, System.Windows.MessageBoxResult defaultResult, out bool rememberDecision);
        
        bool SelectWayfindingMap(Daltemex.Presentation.Data.IMediaSelector currentSelector, out Daltemex.Presentation.Data.IMediaSelector newSelector);

        bool SelectChartType(object currentSelection, out object newSelection, object context, bool useContext);
        
        bool SelectGaugeType(object currentSelection, out object newSelection, object context, bool useContext);

        bool SelectLayout(Daltemex.Presentation.Data.IMediaSelector layout, bool newLayoutZone, out Daltemex.Presentation.Data.IMediaSelector newLayout);

        string EditDataConverter(bool isReadOnly);
        string NewDataConverter();

        void ShowQRCodeDialog(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.QRCodeZone> zones);

        bool SelectTextDialog(string currentText, out string newText);

    }
    
    internal interface IRibbonZoneManager : Daltemex.Presentation.Design.IZonePropertyManager, Daltemex.Presentation.Controls.IPropertyManager, Daltemex.Presentation.Design.IDesignerManager, Daltemex.Presentation.Design.IZoneEditorManager, Daltemex.Presentation.Design.ILayoutDesigner, Daltemex.Presentation.Design.IZoneManager, System.IServiceProvider {
        
        System.Nullable<int> TableRows {
            get; set;
        }
        
        System.Nullable<int> TableColumns {
            get; set;
        }
        
        object ZoneCreationDelayedParameter {
            get; set;
        }
        
        void AddPropertyChangedUndoAction(Daltemex.Presentation.Zones.BaseZone targetZone, System.Windows.DependencyProperty property, object oldValue, object newValue);
        
        void AddTableZoneTableCellPropertyChangedUndoAction(Daltemex.Presentation.Zones.TableZone tableZone, TableZoneTableCellPropertySerialization beforeSerialization, TableZoneTableCellPropertySerialization afterSerialization);
        
        Daltemex.Presentation.Design.ZoneTextWrapper ZoneTextWrapper {
            get;
        }
    }
    
    internal interface ITableEditorManager {
        
        bool IsTableEditing {
            get;
        }
        
        bool CanModifyCellCount {
            get;
        }
        
        void DeleteRows();
        
        void DeleteColumns();
        
        void InsertColumnRight();
        
        void InsertColumnLeft();
        
        void InsertRowAbove();
        
        void InsertRowBelow();
        
        void DistributeColumns();
        
        void DistributeRows();
    }
    
    public interface ITimelineManager : Daltemex.Presentation.Design.ILayoutDesigner, Daltemex.Presentation.Design.IZonePropertyManager, Daltemex.Presentation.Controls.IPropertyManager, Daltemex.Presentation.Design.IZoneArrangeManager {
        
        new Daltemex.Presentation.Zones.ContainerZone RootContainer {
            get;
        }
        
        event System.EventHandler VisualTreeModified;
        
        new event System.EventHandler CurrentDesignChanged;

        ClockController ClockController {
            get;
        }
        
        ObservableCollectionEx<System.Windows.Media.Animation.Timeline> SelectedTimelines { get; }

        void SetTimelineBeginTime(System.Windows.Media.Animation.Timeline timeline, System.TimeSpan beginTime);
        
        void SetTimelineDuration(System.Windows.Media.Animation.Timeline timeline, System.Windows.Duration duration);
        
        void AddChildTimeline(System.Windows.Media.Animation.ParallelTimeline parent, System.Windows.Media.Animation.Timeline child);
        
        void RemoveChildTimeline(System.Windows.Media.Animation.ParallelTimeline parent, System.Windows.Media.Animation.Timeline child);
        
        bool CanSetTimelineDuration(System.Windows.Media.Animation.Timeline timeline);
        
        bool CanSetTimelineBeginTime(System.Windows.Media.Animation.Timeline timeline);
        
        void SetLocked(Daltemex.Presentation.Zones.BaseZone baseZone, bool isLocked);

        void SetVisible(Daltemex.Presentation.Zones.BaseZone baseZone, bool isVisible);

    }
    
    internal interface IZoneActionManager {

        void AddAction(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones, PresentationEvent presEvent, Action newAction);

        void AddAction(Daltemex.Presentation.Zones.BaseZone zone, PresentationEvent zoneEvent, Action action);

        void RemoveAction(Daltemex.Presentation.Zones.BaseZone zone, PresentationEvent zoneEvent, Action action);

        void InsertAction(Daltemex.Presentation.Zones.BaseZone zone, PresentationEvent zoneEvent, Action action, int index);

        void ReplaceAction(Daltemex.Presentation.Zones.BaseZone zone, PresentationEvent presEvent, Action originalAction, Action newAction);
    }
    
    public interface IZoneArrangeManager {
        
        void SetZoneZIndex(Daltemex.Presentation.Zones.BaseZone zone, int index);
        
        void BringToFront(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones);
        
        void SendToBack(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones);
        
        void BringForward(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones);
        
        void SendBackward(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones);
        
        bool CanBringForward(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones);
        
        bool CanSendBackward(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones);
    }
    
    public interface IZoneEditorManager {
        
        bool IsEditing {
            get;
        }
        
        void BeginEditingZone(Daltemex.Presentation.Zones.BaseZone zone);
        
        bool CanEditZone(Daltemex.Presentation.Zones.BaseZone zone);
        
        void EndEditingZone();
    }
    
    public interface IZoneManager {
        
        event System.EventHandler<Daltemex.Presentation.Design.ZoneEventArgs> ZoneAdded;
        
        Daltemex.Presentation.Zones.BaseZone AddZone(Daltemex.Presentation.Zones.ContainerZone parent, ElementFactory zoneFactory);
        
        void RemoveZone(Daltemex.Presentation.Zones.BaseZone zone);
        
        Daltemex.Presentation.Zones.ContainerZone GroupZones(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones);
        
        void UngroupZones(Daltemex.Presentation.Zones.ContainerZone group);
        
        void UngroupZones3D(Daltemex.Presentation.Zones.SceneZone scene);
        
        Daltemex.Presentation.Zones.SceneZone Create3DZone(Daltemex.Presentation.Zones.BaseZone zone);
        
        bool CanModifyZone(Daltemex.Presentation.Zones.BaseZone zone);
        
        bool CanGroupZones(System.Collections.Generic.IEnumerable<Daltemex.Presentation.Zones.BaseZone> zones);
        
        bool CanUngroupZone(Daltemex.Presentation.Zones.ContainerZone containerZone);
    }
}

#pragma warning restore 1591
