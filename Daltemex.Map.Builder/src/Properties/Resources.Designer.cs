namespace Daltemex.MapBuilder.Properties {

    // Este código fou generat per una eina.
    // Versió de runtime:4.0.30319.42000
    //
    // Els canvis en aquest fitxer poden provocar un comportament incorrecte i es perdran si
    // es torna a generar el codi.
    // </auto-generated>
    //------------------------------------------------------------------------------

    /// <summary>
    ///   Classe de recurs fortament tipificat per a cercar cadenes localitzades, etc.
    /// </summary>
    // StronglyTypedResourceBuilder generat automàticament mitjançant la classe
    // com ara ResGen o Visual Studio.
    // Per afegir o eliminar un membre, editeu l'arxiu .ResX i, a continuació, torneu a executar ResGen
    // amb l'opció /str o torneu a compilar el projecte de VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retorna la instància de ResourceManager memòria cau utilitzada per aquesta classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.MapBuilder.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Substitueix la propietat CurrentUICulture del thread actual per a totes
        ///   les cerques de recursos mitjançant aquesta classe de recurs fortament tipificada.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Add Path.
        /// </summary>
        internal static string AddPath {
            get {
                return ResourceManager.GetString("AddPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 1. Point A are within the map area of the point B
        ///        2. The entrance point is within the map area.
        ///        Conditions 1 and 2 are mandatory.
        ///        3. The position point of the Entrance point and the label point pos are within the bounds of the image.
        ///        Condition3 is mandatory only when label on or bounds on flags are on..
        /// </summary>
        internal static string AndMapAreaLabel {
            get {
                return ResourceManager.GetString("AndMapAreaLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 1. Point A are within the map area of the point B
        ///        2. The entrance point is within the map area.
        ///        and
        ///        3. Point A are within the map area of the point B.
        ///        4. The position point of the Entrance point and the label point pos are within the bounds of the image.
        ///        Conditions 1,2,3 are mandatory.
        ///        Condition 4 is mandatory only when label on or bounds on flags are on..
        /// </summary>
        internal static string AndPointLabel {
            get {
                return ResourceManager.GetString("AndPointLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Height.
        /// </summary>
        internal static string AreaHeight {
            get {
                return ResourceManager.GetString("AreaHeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a ImageSource.
        /// </summary>
        internal static string AreaImageSource {
            get {
                return ResourceManager.GetString("AreaImageSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Level.
        /// </summary>
        internal static string AreaLevelLabel {
            get {
                return ResourceManager.GetString("AreaLevelLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Name.
        /// </summary>
        internal static string AreaNameLabel {
            get {
                return ResourceManager.GetString("AreaNameLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Width.
        /// </summary>
        internal static string AreaWidth {
            get {
                return ResourceManager.GetString("AreaWidth", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Cancel.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Change Path.
        /// </summary>
        internal static string ChangePath {
            get {
                return ResourceManager.GetString("ChangePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Closed.
        /// </summary>
        internal static string Closed {
            get {
                return ResourceManager.GetString("Closed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Please select 3 map points to connect..
        /// </summary>
        internal static string Connect3Points {
            get {
                return ResourceManager.GetString("Connect3Points", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Copy Data.
        /// </summary>
        internal static string CopyData {
            get {
                return ResourceManager.GetString("CopyData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Couldn&apos;t find the files folder. Please check if the Map Definition was saved in the &apos;%INSTALL_DIRECTORY%\MapFiles\%STATION_NAME%\&apos; folder..
        /// </summary>
        internal static string CouldNotFindFilesFolder {
            get {
                return ResourceManager.GetString("CouldNotFindFilesFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Map area is null.
        /// </summary>
        internal static string CouldNotOpenImageMapAreaIsNull {
            get {
                return ResourceManager.GetString("CouldNotOpenImageMapAreaIsNull", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unable to open source image at {0}.
        /// </summary>
        internal static string CouldNotOpenSourceImage {
            get {
                return ResourceManager.GetString("CouldNotOpenSourceImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Create Path.
        /// </summary>
        internal static string CreatePath {
            get {
                return ResourceManager.GetString("CreatePath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Delete.
        /// </summary>
        internal static string CrossAreaDeleteButton {
            get {
                return ResourceManager.GetString("CrossAreaDeleteButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Cross Area Link will be replaced.
        /// </summary>
        internal static string CrossAreaLinkReplaceCaption {
            get {
                return ResourceManager.GetString("CrossAreaLinkReplaceCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a The Cross Area Link between these two points will be replaced..
        /// </summary>
        internal static string CrossAreaLinkReplaceConfirmation {
            get {
                return ResourceManager.GetString("CrossAreaLinkReplaceConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Modify.
        /// </summary>
        internal static string CrossAreaModifyButton {
            get {
                return ResourceManager.GetString("CrossAreaModifyButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Properties.
        /// </summary>
        internal static string CrossAreaPropertiesButton {
            get {
                return ResourceManager.GetString("CrossAreaPropertiesButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Cross Map Area Link properties.
        /// </summary>
        internal static string CrossMapAreaLinkWindowTitle {
            get {
                return ResourceManager.GetString("CrossMapAreaLinkWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Data.
        /// </summary>
        internal static string DataWindowCaption {
            get {
                return ResourceManager.GetString("DataWindowCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a If you delete an area, the associated points in the other areas will be deleted as well. Do you want to continue?.
        /// </summary>
        internal static string DeleteAreaConfirmation {
            get {
                return ResourceManager.GetString("DeleteAreaConfirmation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Delete area.
        /// </summary>
        internal static string DeleteAreaMsgCaption {
            get {
                return ResourceManager.GetString("DeleteAreaMsgCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Delete Cross Area Link.
        /// </summary>
        internal static string DeleteCrossAreaConnectionCaption {
            get {
                return ResourceManager.GetString("DeleteCrossAreaConnectionCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Do you want to delete the Link?.
        /// </summary>
        internal static string DeleteCrossAreaConnectionConfirm {
            get {
                return ResourceManager.GetString("DeleteCrossAreaConnectionConfirm", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Direction.
        /// </summary>
        internal static string Direction {
            get {
                return ResourceManager.GetString("Direction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Direction:.
        /// </summary>
        internal static string Direction1 {
            get {
                return ResourceManager.GetString("Direction1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Mouse right button to drag the map..
        /// </summary>
        internal static string DragDescription {
            get {
                return ResourceManager.GetString("DragDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Grab.
        /// </summary>
        internal static string DragOptionName {
            get {
                return ResourceManager.GetString("DragOptionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Mouse right button to drag the map..
        /// </summary>
        internal static string DragSuperToolTip {
            get {
                return ResourceManager.GetString("DragSuperToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a End.
        /// </summary>
        internal static string EndPoint {
            get {
                return ResourceManager.GetString("EndPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a False.
        /// </summary>
        internal static string False {
            get {
                return ResourceManager.GetString("False", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 1.Point A are within the map area of the point B
        ///        2.The entrance point is within the map area..
        /// </summary>
        internal static string FirstmapPointLabel {
            get {
                return ResourceManager.GetString("FirstmapPointLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a System.Byte[].
        /// </summary>
        internal static byte[] GreenPoint {
            get {
                object obj = ResourceManager.GetObject("GreenPoint", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Image file.
        /// </summary>
        internal static string ImageFile {
            get {
                return ResourceManager.GetString("ImageFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Interest Points.
        /// </summary>
        internal static string Interest {
            get {
                return ResourceManager.GetString("Interest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Invalid file. Please select a valid map definition file..
        /// </summary>
        internal static string InvalidFileMessage {
            get {
                return ResourceManager.GetString("InvalidFileMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Invalid Map.
        /// </summary>
        internal static string InvalidMap {
            get {
                return ResourceManager.GetString("InvalidMap", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Invalid name. The name can&apos;t be empty and must begin with station name..
        /// </summary>
        internal static string InvalidMapName {
            get {
                return ResourceManager.GetString("InvalidMapName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Name defined should begin with {0}.
        /// </summary>
        internal static string InvalidMapNameInfo {
            get {
                return ResourceManager.GetString("InvalidMapNameInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a &apos;The point Id (PID) is duplicated!&apos;.
        /// </summary>
        internal static string InvalidPIDDuplicate {
            get {
                return ResourceManager.GetString("InvalidPIDDuplicate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a &apos;The point Id (PID) shouldn&apos;t be empty!&apos;.
        /// </summary>
        internal static string InvalidPointID {
            get {
                return ResourceManager.GetString("InvalidPointID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a This is not a data item..
        /// </summary>
        internal static string IsNotADataItem {
            get {
                return ResourceManager.GetString("IsNotADataItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a System.Byte[].
        /// </summary>
        internal static byte[] LineSelect {
            get {
                object obj = ResourceManager.GetObject("LineSelect", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a System.Byte[].
        /// </summary>
        internal static byte[] LinkPAndLines {
            get {
                object obj = ResourceManager.GetObject("LinkPAndLines", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a System.Byte[].
        /// </summary>
        internal static byte[] LinkPoints {
            get {
                object obj = ResourceManager.GetObject("LinkPoints", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Lock.
        /// </summary>
        internal static string Lock {
            get {
                return ResourceManager.GetString("Lock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a A.
        /// </summary>
        internal static string MapAreaA {
            get {
                return ResourceManager.GetString("MapAreaA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a B.
        /// </summary>
        internal static string MapAreaB {
            get {
                return ResourceManager.GetString("MapAreaB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Name.
        /// </summary>
        internal static string MapAreaLabel {
            get {
                return ResourceManager.GetString("MapAreaLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Map areas.
        /// </summary>
        internal static string MapAreaList {
            get {
                return ResourceManager.GetString("MapAreaList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Station map builder.
        /// </summary>
        internal static string MapBuilderModuleDescription {
            get {
                return ResourceManager.GetString("MapBuilderModuleDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Map Builder.
        /// </summary>
        internal static string MapBuilderName {
            get {
                return ResourceManager.GetString("MapBuilderName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a There are unsaved changes, are you sure you want to exit?.
        /// </summary>
        internal static string MapBuilderShutdown {
            get {
                return ResourceManager.GetString("MapBuilderShutdown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Quit.
        /// </summary>
        internal static string MapBuilderShutdownTitle {
            get {
                return ResourceManager.GetString("MapBuilderShutdownTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Map definition.
        /// </summary>
        internal static string MapDefinition {
            get {
                return ResourceManager.GetString("MapDefinition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Couldn&apos;t load map definition file..
        /// </summary>
        internal static string MapLoadFailedMessage {
            get {
                return ResourceManager.GetString("MapLoadFailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Map definition must begin with the station name: {0}_.
        /// </summary>
        internal static string MapNamePrefix {
            get {
                return ResourceManager.GetString("MapNamePrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Couldn&apos;t save map definition file..
        /// </summary>
        internal static string MapSaveFailedMessage {
            get {
                return ResourceManager.GetString("MapSaveFailedMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Modify Path.
        /// </summary>
        internal static string ModifyPath {
            get {
                return ResourceManager.GetString("ModifyPath", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a New Cross Map Area Link.
        /// </summary>
        internal static string NewLinkCrossMapAreaWindowTitle {
            get {
                return ResourceManager.GetString("NewLinkCrossMapAreaWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Click the left button of the mouse inside the map area to create a new point with the default size..
        /// </summary>
        internal static string NewPointDescription {
            get {
                return ResourceManager.GetString("NewPointDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Point.
        /// </summary>
        internal static string NewPointOptionName {
            get {
                return ResourceManager.GetString("NewPointOptionName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Click the left button of the mouse inside the map area to create a new point with the default size..
        /// </summary>
        internal static string NewPointSuperToolTip {
            get {
                return ResourceManager.GetString("NewPointSuperToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a One way from {0} to &lt;undefined&gt;.
        /// </summary>
        internal static string OneWayFrom {
            get {
                return ResourceManager.GetString("OneWayFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a One way from &lt;undefined&gt; to {0}.
        /// </summary>
        internal static string OneWayTo {
            get {
                return ResourceManager.GetString("OneWayTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Open.
        /// </summary>
        internal static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Open.
        /// </summary>
        internal static string Open1 {
            get {
                return ResourceManager.GetString("Open1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Path.
        /// </summary>
        internal static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Connecting area.
        /// </summary>
        internal static string PointA {
            get {
                return ResourceManager.GetString("PointA", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Connecting image.
        /// </summary>
        internal static string PointB {
            get {
                return ResourceManager.GetString("PointB", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Label.
        /// </summary>
        internal static string PointLabel {
            get {
                return ResourceManager.GetString("PointLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Position:.
        /// </summary>
        internal static string PointPosition {
            get {
                return ResourceManager.GetString("PointPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a System.Byte[].
        /// </summary>
        internal static byte[] PointSelector {
            get {
                object obj = ResourceManager.GetObject("PointSelector", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Preparing to connect.
        /// </summary>
        internal static string PreparingToConnect {
            get {
                return ResourceManager.GetString("PreparingToConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Mixt selection.
        /// </summary>
        internal static string PropertiesWindowTitleMixtSelection {
            get {
                return ResourceManager.GetString("PropertiesWindowTitleMixtSelection", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Path segment properties.
        /// </summary>
        internal static string PropertiesWindowTitlePathSegment {
            get {
                return ResourceManager.GetString("PropertiesWindowTitlePathSegment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Point properties.
        /// </summary>
        internal static string PropertiesWindowTitlePoint {
            get {
                return ResourceManager.GetString("PropertiesWindowTitlePoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 22.
        /// </summary>
        internal static string RbBt_AlignBottom {
            get {
                return ResourceManager.GetString("RbBt_AlignBottom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 18.
        /// </summary>
        internal static string RbBt_AlignCenter {
            get {
                return ResourceManager.GetString("RbBt_AlignCenter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 16.
        /// </summary>
        internal static string RbBt_AlignLeft {
            get {
                return ResourceManager.GetString("RbBt_AlignLeft", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 19.
        /// </summary>
        internal static string RbBt_AlignMiddle {
            get {
                return ResourceManager.GetString("RbBt_AlignMiddle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 17.
        /// </summary>
        internal static string RbBt_AlignRight {
            get {
                return ResourceManager.GetString("RbBt_AlignRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 21.
        /// </summary>
        internal static string RbBt_AligntoEnds {
            get {
                return ResourceManager.GetString("RbBt_AligntoEnds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 20.
        /// </summary>
        internal static string RbBt_AlignTop {
            get {
                return ResourceManager.GetString("RbBt_AlignTop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 28.
        /// </summary>
        internal static string RbBt_BringForward {
            get {
                return ResourceManager.GetString("RbBt_BringForward", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 29.
        /// </summary>
        internal static string RbBt_BringToFront {
            get {
                return ResourceManager.GetString("RbBt_BringToFront", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 34.
        /// </summary>
        internal static string RbBt_CrossMapAreaLinks {
            get {
                return ResourceManager.GetString("RbBt_CrossMapAreaLinks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 49.
        /// </summary>
        internal static string RbBt_DeleteMapArea {
            get {
                return ResourceManager.GetString("RbBt_DeleteMapArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 14.
        /// </summary>
        internal static string RbBt_Group {
            get {
                return ResourceManager.GetString("RbBt_Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 8.
        /// </summary>
        internal static string RbBt_InsertInterestPoints {
            get {
                return ResourceManager.GetString("RbBt_InsertInterestPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 7.
        /// </summary>
        internal static string RbBt_InsertMapArea {
            get {
                return ResourceManager.GetString("RbBt_InsertMapArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 9.
        /// </summary>
        internal static string RbBt_InsertPointsAndConnect {
            get {
                return ResourceManager.GetString("RbBt_InsertPointsAndConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 44.
        /// </summary>
        internal static string RbBt_PreviewStart {
            get {
                return ResourceManager.GetString("RbBt_PreviewStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 61.
        /// </summary>
        internal static string RbBt_PreviewStop {
            get {
                return ResourceManager.GetString("RbBt_PreviewStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 3.
        /// </summary>
        internal static string RbBt_Select {
            get {
                return ResourceManager.GetString("RbBt_Select", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 4.
        /// </summary>
        internal static string RbBt_SelectArea {
            get {
                return ResourceManager.GetString("RbBt_SelectArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 6.
        /// </summary>
        internal static string RbBt_SelectMapAreaProperties {
            get {
                return ResourceManager.GetString("RbBt_SelectMapAreaProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 15.
        /// </summary>
        internal static string RbBt_Ungroup {
            get {
                return ResourceManager.GetString("RbBt_Ungroup", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 62.
        /// </summary>
        internal static string RbBt_UpdateTypeInterestPoint {
            get {
                return ResourceManager.GetString("RbBt_UpdateTypeInterestPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 63.
        /// </summary>
        internal static string RbBt_UpdateTypePathPoint {
            get {
                return ResourceManager.GetString("RbBt_UpdateTypePathPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 47.
        /// </summary>
        internal static string RbBt_ViewDataWindow {
            get {
                return ResourceManager.GetString("RbBt_ViewDataWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 48.
        /// </summary>
        internal static string RbBt_ViewInterestPoints {
            get {
                return ResourceManager.GetString("RbBt_ViewInterestPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Areas.
        /// </summary>
        internal static string RbGr_Areas {
            get {
                return ResourceManager.GetString("RbGr_Areas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Arrange.
        /// </summary>
        internal static string RbGr_Arrange {
            get {
                return ResourceManager.GetString("RbGr_Arrange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Insert.
        /// </summary>
        internal static string RbGr_Insert {
            get {
                return ResourceManager.GetString("RbGr_Insert", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Test.
        /// </summary>
        internal static string RbGr_Preview {
            get {
                return ResourceManager.GetString("RbGr_Preview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Actions.
        /// </summary>
        internal static string RbGr_View {
            get {
                return ResourceManager.GetString("RbGr_View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Retrieving content.
        /// </summary>
        internal static string RetrievingContent {
            get {
                return ResourceManager.GetString("RetrievingContent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Save Map Definition.
        /// </summary>
        internal static string SaveMapDefinition {
            get {
                return ResourceManager.GetString("SaveMapDefinition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Save Map Definition.
        /// </summary>
        internal static string SaveMapDlgTitle {
            get {
                return ResourceManager.GetString("SaveMapDlgTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a The map has been updated, do you want to save it?.
        /// </summary>
        internal static string SaveMapQuestion {
            get {
                return ResourceManager.GetString("SaveMapQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a 2. The entrance point is within the map area..
        /// </summary>
        internal static string SecondmapPointLabel {
            get {
                return ResourceManager.GetString("SecondmapPointLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Please, select a map definition file to import.
        /// </summary>
        internal static string SelectAMapDefinitionFile {
            get {
                return ResourceManager.GetString("SelectAMapDefinitionFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Select.
        /// </summary>
        internal static string SelectButtonCaption {
            get {
                return ResourceManager.GetString("SelectButtonCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Select a file to import into the map area.
        /// </summary>
        internal static string SelectImageDialogTitle {
            get {
                return ResourceManager.GetString("SelectImageDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Start.
        /// </summary>
        internal static string StartPoint {
            get {
                return ResourceManager.GetString("StartPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Insert interest points mode.
        /// </summary>
        internal static string StateInsertInterestPointMode {
            get {
                return ResourceManager.GetString("StateInsertInterestPointMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Points and paths creation mode.
        /// </summary>
        internal static string StatePointsAndPaths {
            get {
                return ResourceManager.GetString("StatePointsAndPaths", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Selection mode.
        /// </summary>
        internal static string StateSelectionMode {
            get {
                return ResourceManager.GetString("StateSelectionMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Test mode.
        /// </summary>
        internal static string StateTestMode {
            get {
                return ResourceManager.GetString("StateTestMode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Status.
        /// </summary>
        internal static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Coordinates:.
        /// </summary>
        internal static string StatusBarCoordLabel {
            get {
                return ResourceManager.GetString("StatusBarCoordLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Direct distance:.
        /// </summary>
        internal static string StatusBarDistanceLabel {
            get {
                return ResourceManager.GetString("StatusBarDistanceLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a This point can&apos;t be reached from &lt;undefined&gt;.
        /// </summary>
        internal static string ThisPointCantBeReached {
            get {
                return ResourceManager.GetString("ThisPointCantBeReached", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a This point can&apos;t be reached from {0}.
        /// </summary>
        internal static string ThisPointCantBeReachedFrom {
            get {
                return ResourceManager.GetString("ThisPointCantBeReachedFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Align Horizontal.
        /// </summary>
        internal static string TipAlignHorizontal {
            get {
                return ResourceManager.GetString("TipAlignHorizontal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Align the points horizontally using the median of the Y position values of the points..
        /// </summary>
        internal static string TipAlignHorizontalDesc {
            get {
                return ResourceManager.GetString("TipAlignHorizontalDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Align to Ends.
        /// </summary>
        internal static string TipAlignToEnds {
            get {
                return ResourceManager.GetString("TipAlignToEnds", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Align the selected points in a straight line.
        ///The first and last selected points will remain in place and every other selected point will be relocated in the line the two aforementioned points will have created..
        /// </summary>
        internal static string TipAlignToEndsDesc {
            get {
                return ResourceManager.GetString("TipAlignToEndsDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Align Vertical.
        /// </summary>
        internal static string TipAlignVertical {
            get {
                return ResourceManager.GetString("TipAlignVertical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Align the points vertically using the median of the X position values of the points..
        /// </summary>
        internal static string TipAlignVerticalDesc {
            get {
                return ResourceManager.GetString("TipAlignVerticalDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Copy.
        /// </summary>
        internal static string TipCopy {
            get {
                return ResourceManager.GetString("TipCopy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Copies the content of the map area..
        /// </summary>
        internal static string TipCopyDescription {
            get {
                return ResourceManager.GetString("TipCopyDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Cross Map Area Link.
        /// </summary>
        internal static string TipCrossMapAreaLinks {
            get {
                return ResourceManager.GetString("TipCrossMapAreaLinks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Create cross map area link between two points.
        ///Select or create two points in the same or different areas to create the link..
        /// </summary>
        internal static string TipCrossMapAreaLinksDescription {
            get {
                return ResourceManager.GetString("TipCrossMapAreaLinksDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Cut.
        /// </summary>
        internal static string TipCut {
            get {
                return ResourceManager.GetString("TipCut", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Cuts the content of the map area..
        /// </summary>
        internal static string TipCutDescription {
            get {
                return ResourceManager.GetString("TipCutDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Delete.
        /// </summary>
        internal static string TipDelete {
            get {
                return ResourceManager.GetString("TipDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Deletes the selected map area..
        /// </summary>
        internal static string TipDeleteDescription {
            get {
                return ResourceManager.GetString("TipDeleteDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Delete Area.
        /// </summary>
        internal static string TipDeleteMapArea {
            get {
                return ResourceManager.GetString("TipDeleteMapArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Delete the selected map area..
        /// </summary>
        internal static string TipDeleteMapAreaDesc {
            get {
                return ResourceManager.GetString("TipDeleteMapAreaDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Interest Points Mode.
        /// </summary>
        internal static string TipInsertInterestPoints {
            get {
                return ResourceManager.GetString("TipInsertInterestPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Click on the map area to create interest points..
        /// </summary>
        internal static string TipInsertInterestPointsDesc {
            get {
                return ResourceManager.GetString("TipInsertInterestPointsDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Insert Area.
        /// </summary>
        internal static string TipInsertMapArea {
            get {
                return ResourceManager.GetString("TipInsertMapArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Create a new map area.
        ///Two parameters are needed to define the connection:
        ///First one is the rectangle of the map area in the map image ratio (x1,y1 and x2,y2 coordinates) so:
        ///x1&lt; x2;
        ///y1 &lt;y2.
        ///The second one is the size of the connecting area.
        ///x3 = x2 - x1 in pixels. It has to be a width greater than 0.
        ///y3 = y2 - y1 in pixels.It has to be a height greater than 0.
        ///x3 and y3 should be in ratio to the the real map area size.
        ///x3 =( x2-x1 ) / real_width
        ///y3= ( y2-y1 ) / real_height.
        ///The connecting area is fixed and it can&apos;t be modified..
        /// </summary>
        internal static string TipInsertMapAreaDescription {
            get {
                return ResourceManager.GetString("TipInsertMapAreaDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Points and paths creation.
        /// </summary>
        internal static string TipInsertPointsAndConnect {
            get {
                return ResourceManager.GetString("TipInsertPointsAndConnect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a While in this mode, left clicking over the map area will create new points, whereas new points will be connected to the previous selected point..
        /// </summary>
        internal static string TipInsertPointsAndConnectDescription {
            get {
                return ResourceManager.GetString("TipInsertPointsAndConnectDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Lock.
        /// </summary>
        internal static string TipLock {
            get {
                return ResourceManager.GetString("TipLock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Lock the drawing of the selected map areas in the map., since they won&apos;t longer receive mouse events..
        /// </summary>
        internal static string TipLockDesc {
            get {
                return ResourceManager.GetString("TipLockDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Paste.
        /// </summary>
        internal static string TipPaste {
            get {
                return ResourceManager.GetString("TipPaste", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Paste the content of the map area..
        /// </summary>
        internal static string TipPasteDescription {
            get {
                return ResourceManager.GetString("TipPasteDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Test Preview Mode.
        /// </summary>
        internal static string TipPreviewStart {
            get {
                return ResourceManager.GetString("TipPreviewStart", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Start map preview mode..
        /// </summary>
        internal static string TipPreviewStartDesc {
            get {
                return ResourceManager.GetString("TipPreviewStartDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Test Preview End.
        /// </summary>
        internal static string TipPreviewStop {
            get {
                return ResourceManager.GetString("TipPreviewStop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Stop map preview mode..
        /// </summary>
        internal static string TipPreviewStopDesc {
            get {
                return ResourceManager.GetString("TipPreviewStopDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Properties.
        /// </summary>
        internal static string TipProperties {
            get {
                return ResourceManager.GetString("TipProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Show the properties of the selected points..
        /// </summary>
        internal static string TipPropertiesDescription {
            get {
                return ResourceManager.GetString("TipPropertiesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Selection Mode.
        /// </summary>
        internal static string TipSelectArea {
            get {
                return ResourceManager.GetString("TipSelectArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Click on map areas to select them..
        /// </summary>
        internal static string TipSelectAreaDescription {
            get {
                return ResourceManager.GetString("TipSelectAreaDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Open Map Area Properties.
        /// </summary>
        internal static string TipSelectMapAreaProperties {
            get {
                return ResourceManager.GetString("TipSelectMapAreaProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Open map areanproperties present on the station..
        /// </summary>
        internal static string TipSelectMapAreaPropertiesDescription {
            get {
                return ResourceManager.GetString("TipSelectMapAreaPropertiesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Points Selection Mode.
        /// </summary>
        internal static string TipSelectPoints {
            get {
                return ResourceManager.GetString("TipSelectPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Click on map areas or with the left button and a rectanglebox to select elements..
        /// </summary>
        internal static string TipSelectPointsDescription {
            get {
                return ResourceManager.GetString("TipSelectPointsDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unlock.
        /// </summary>
        internal static string TipUnlock {
            get {
                return ResourceManager.GetString("TipUnlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unlock the drawing of the selected map areas in the map..
        /// </summary>
        internal static string TipUnlockDesc {
            get {
                return ResourceManager.GetString("TipUnlockDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Update Type Interest point.
        /// </summary>
        internal static string TipUpdateTypeInterestPoint {
            get {
                return ResourceManager.GetString("TipUpdateTypeInterestPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Update the type of the point selected to a interest point..
        /// </summary>
        internal static string TipUpdateTypeInterestPointDesc {
            get {
                return ResourceManager.GetString("TipUpdateTypeInterestPointDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Update Type Path point.
        /// </summary>
        internal static string TipUpdateTypePathPoint {
            get {
                return ResourceManager.GetString("TipUpdateTypePathPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Update the type of the point selected to a path..
        /// </summary>
        internal static string TipUpdateTypePathPointDesc {
            get {
                return ResourceManager.GetString("TipUpdateTypePathPointDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a View Data Window.
        /// </summary>
        internal static string TipViewDataWindow {
            get {
                return ResourceManager.GetString("TipViewDataWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Show the window with information about the map, such as number of paths and points..
        /// </summary>
        internal static string TipViewDataWindowDesc {
            get {
                return ResourceManager.GetString("TipViewDataWindowDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a View Interest Point.
        /// </summary>
        internal static string TipViewInterestPoints {
            get {
                return ResourceManager.GetString("TipViewInterestPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a View the interest points on the map areas..
        /// </summary>
        internal static string TipViewInterestPointsDesc {
            get {
                return ResourceManager.GetString("TipViewInterestPointsDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a True.
        /// </summary>
        internal static string True {
            get {
                return ResourceManager.GetString("True", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Two way.
        /// </summary>
        internal static string TwoWay {
            get {
                return ResourceManager.GetString("TwoWay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unable to access the files folder in {0}..
        /// </summary>
        internal static string UnabletoAccessFilesFolder {
            get {
                return ResourceManager.GetString("UnabletoAccessFilesFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a This point can&apos;t be reached from {0}.
        /// </summary>
        internal static string UnableToLocate {
            get {
                return ResourceManager.GetString("UnableToLocate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unable to locate the file in {0}..
        /// </summary>
        internal static string UnableToLocateFile {
            get {
                return ResourceManager.GetString("UnableToLocateFile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unable to open.
        /// </summary>
        internal static string UnableToOpen {
            get {
                return ResourceManager.GetString("UnableToOpen", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unable to save.
        /// </summary>
        internal static string UnableToSave {
            get {
                return ResourceManager.GetString("UnableToSave", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unable to save: Access denied!.
        /// </summary>
        internal static string UnableToSaveAccessDenied {
            get {
                return ResourceManager.GetString("UnableToSaveAccessDenied", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unable to save: Item is deleted!.
        /// </summary>
        internal static string UnableToSaveItemIsDeleted {
            get {
                return ResourceManager.GetString("UnableToSaveItemIsDeleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unable to save: Not connected to the DAL!.
        /// </summary>
        internal static string UnableToSaveNotConnected {
            get {
                return ResourceManager.GetString("UnableToSaveNotConnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a Unlock.
        /// </summary>
        internal static string Unlock {
            get {
                return ResourceManager.GetString("Unlock", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Cerca una cadena localitzada similar a System.Byte[].
        /// </summary>
        internal static byte[] YellowPoint {
            get {
                object obj = ResourceManager.GetObject("YellowPoint", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
