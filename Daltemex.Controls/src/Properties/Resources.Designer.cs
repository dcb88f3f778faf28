namespace Daltemex.Controls.Properties {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // The part's own resources (Properties/Resources.resx), written with the names its files use; the texts come
    // from the comments and the names. Localized's enum converters read "<Enum>_<Value>" entries from it too.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.Controls.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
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
        ///   Looks up a localized string similar to An error was encountered while accessing the clipboard. The error was:.
        /// </summary>
        internal static string AnErrorWasEncounteredWhileAccessingTheClipboardTheErrorWas {
            get {
                return ResourceManager.GetString("AnErrorWasEncounteredWhileAccessingTheClipboardTheErrorWas", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        internal static string CustomGroupName {
            get {
                return ResourceManager.GetString("CustomGroupName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do you want to delete this group?.
        /// </summary>
        internal static string DeleteGroup {
            get {
                return ResourceManager.GetString("DeleteGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete the metadata group and its fields?.
        /// </summary>
        internal static string DeleteGroupConfirmation {
            get {
                return ResourceManager.GetString("DeleteGroupConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The group and all of its fields will be deleted..
        /// </summary>
        internal static string DeleteGroupSummary {
            get {
                return ResourceManager.GetString("DeleteGroupSummary", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Delete Metadata Group.
        /// </summary>
        internal static string DeleteMetadataGroup {
            get {
                return ResourceManager.GetString("DeleteMetadataGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A field with this name already exists..
        /// </summary>
        internal static string FieldDuplicate {
            get {
                return ResourceManager.GetString("FieldDuplicate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do you want to remove this field?.
        /// </summary>
        internal static string FieldRemove {
            get {
                return ResourceManager.GetString("FieldRemove", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File.
        /// </summary>
        internal static string File {
            get {
                return ResourceManager.GetString("File", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to (All).
        /// </summary>
        internal static string FilterAll {
            get {
                return ResourceManager.GetString("FilterAll", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All values are selected.
        /// </summary>
        internal static string FilterAllDescription {
            get {
                return ResourceManager.GetString("FilterAllDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to (None).
        /// </summary>
        internal static string FilterNone {
            get {
                return ResourceManager.GetString("FilterNone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No value is selected.
        /// </summary>
        internal static string FilterNoneDescription {
            get {
                return ResourceManager.GetString("FilterNoneDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to (Various).
        /// </summary>
        internal static string FilterVarious {
            get {
                return ResourceManager.GetString("FilterVarious", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Folder.
        /// </summary>
        internal static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to folder.
        /// </summary>
        internal static string FolderLowercase {
            get {
                return ResourceManager.GetString("FolderLowercase", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to \/:*?"&lt;&gt;|.
        /// </summary>
        internal static string InvalidChars {
            get {
                return ResourceManager.GetString("InvalidChars", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid folder name: a folder with this name already exists..
        /// </summary>
        internal static string InvalidFolderNameDuplicateFolderName {
            get {
                return ResourceManager.GetString("InvalidFolderNameDuplicateFolderName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The name cannot contain any of the following characters: \ / : * ? " &lt; &gt; |.
        /// </summary>
        internal static string InvalidWarning {
            get {
                return ResourceManager.GetString("InvalidWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The field name cannot contain any of the following characters: \ / : * ? " &lt; &gt; |.
        /// </summary>
        internal static string InvalidWarningField {
            get {
                return ResourceManager.GetString("InvalidWarningField", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Metadata Properties.
        /// </summary>
        internal static string MetadataPropertyWindowTitle {
            get {
                return ResourceManager.GetString("MetadataPropertyWindowTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select Metadata Fields.
        /// </summary>
        internal static string MetadataSelectWindowTitle {
            get {
                return ResourceManager.GetString("MetadataSelectWindowTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bytes.
        /// </summary>
        internal static string MoxieCommon_Bytes {
            get {
                return ResourceManager.GetString("MoxieCommon_Bytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        internal static string MoxieCommon_Copy {
            get {
                return ResourceManager.GetString("MoxieCommon_Copy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cut.
        /// </summary>
        internal static string MoxieCommon_Cut {
            get {
                return ResourceManager.GetString("MoxieCommon_Cut", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Existing.
        /// </summary>
        internal static string MoxieCommon_Existing {
            get {
                return ResourceManager.GetString("MoxieCommon_Existing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to GB.
        /// </summary>
        internal static string MoxieCommon_GigaBytes {
            get {
                return ResourceManager.GetString("MoxieCommon_GigaBytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to MB.
        /// </summary>
        internal static string MoxieCommon_MegaBytes {
            get {
                return ResourceManager.GetString("MoxieCommon_MegaBytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Metadata.
        /// </summary>
        internal static string MoxieCommon_Metadata {
            get {
                return ResourceManager.GetString("MoxieCommon_Metadata", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New.
        /// </summary>
        internal static string MoxieCommon_New {
            get {
                return ResourceManager.GetString("MoxieCommon_New", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        internal static string MoxieCommon_Paste {
            get {
                return ResourceManager.GetString("MoxieCommon_Paste", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to to.
        /// </summary>
        internal static string MoxieCommon_To {
            get {
                return ResourceManager.GetString("MoxieCommon_To", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name:.
        /// </summary>
        internal static string NameWithColon {
            get {
                return ResourceManager.GetString("NameWithColon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New Metadata Field.
        /// </summary>
        internal static string NewMetadataField {
            get {
                return ResourceManager.GetString("NewMetadataField", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New Metadata Group.
        /// </summary>
        internal static string NewMetadataGroup {
            get {
                return ResourceManager.GetString("NewMetadataGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Overwrite Field.
        /// </summary>
        internal static string OverwriteField {
            get {
                return ResourceManager.GetString("OverwriteField", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to  already exists. Do you want to overwrite it?.
        /// </summary>
        internal static string OverwriteFieldMessage {
            get {
                return ResourceManager.GetString("OverwriteFieldMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove Field.
        /// </summary>
        internal static string RemoveField {
            get {
                return ResourceManager.GetString("RemoveField", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename Metadata Group.
        /// </summary>
        internal static string RenameMetadataGroup {
            get {
                return ResourceManager.GetString("RenameMetadataGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to A group with this name already exists..
        /// </summary>
        internal static string RenameWarning {
            get {
                return ResourceManager.GetString("RenameWarning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Do you want to save the changes to {0}?.
        /// </summary>
        internal static string SaveChangesTo0 {
            get {
                return ResourceManager.GetString("SaveChangesTo0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sheet {0}: {1}.
        /// </summary>
        internal static string SheetIndexToolTipFormat {
            get {
                return ResourceManager.GetString("SheetIndexToolTipFormat", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Specify a different name..
        /// </summary>
        internal static string SpecifyADifferentName {
            get {
                return ResourceManager.GetString("SpecifyADifferentName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Bit Depth.
        /// </summary>
        internal static string SysMetadataBitDepth {
            get {
                return ResourceManager.GetString("SysMetadataBitDepth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color Space.
        /// </summary>
        internal static string SysMetadataColorSpace {
            get {
                return ResourceManager.GetString("SysMetadataColorSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date Modified.
        /// </summary>
        internal static string SysMetadataDataLastModified {
            get {
                return ResourceManager.GetString("SysMetadataDataLastModified", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date Created.
        /// </summary>
        internal static string SysMetadataDateCreated {
            get {
                return ResourceManager.GetString("SysMetadataDateCreated", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dimensions.
        /// </summary>
        internal static string SysMetadataDimensions {
            get {
                return ResourceManager.GetString("SysMetadataDimensions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extension.
        /// </summary>
        internal static string SysMetadataExtension {
            get {
                return ResourceManager.GetString("SysMetadataExtension", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File Size.
        /// </summary>
        internal static string SysMetadataFileSize {
            get {
                return ResourceManager.GetString("SysMetadataFileSize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to bytes.
        /// </summary>
        internal static string SysMetadataFileSizeUOMBytes {
            get {
                return ResourceManager.GetString("SysMetadataFileSizeUOMBytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to GB.
        /// </summary>
        internal static string SysMetadataFileSizeUOMGBytes {
            get {
                return ResourceManager.GetString("SysMetadataFileSizeUOMGBytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to KB.
        /// </summary>
        internal static string SysMetadataFileSizeUOMKBytes {
            get {
                return ResourceManager.GetString("SysMetadataFileSizeUOMKBytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to MB.
        /// </summary>
        internal static string SysMetadataFileSizeUOMMBytes {
            get {
                return ResourceManager.GetString("SysMetadataFileSizeUOMMBytes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File Title.
        /// </summary>
        internal static string SysMetadataFileTitle {
            get {
                return ResourceManager.GetString("SysMetadataFileTitle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File Type.
        /// </summary>
        internal static string SysMetadataFileType {
            get {
                return ResourceManager.GetString("SysMetadataFileType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Frame Rate.
        /// </summary>
        internal static string SysMetadataFrameRate {
            get {
                return ResourceManager.GetString("SysMetadataFrameRate", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to fps.
        /// </summary>
        internal static string SysMetadataFrameRateUOMFPS {
            get {
                return ResourceManager.GetString("SysMetadataFrameRateUOMFPS", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last Modified By.
        /// </summary>
        internal static string SysMetadataLastModifiedBy {
            get {
                return ResourceManager.GetString("SysMetadataLastModifiedBy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layout Dimensions.
        /// </summary>
        internal static string SysMetadataLayoutDimensions {
            get {
                return ResourceManager.GetString("SysMetadataLayoutDimensions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to dpi.
        /// </summary>
        internal static string SysMetadataResUOMDPI {
            get {
                return ResourceManager.GetString("SysMetadataResUOMDPI", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to pixels.
        /// </summary>
        internal static string SysMetadataResUOMPixels {
            get {
                return ResourceManager.GetString("SysMetadataResUOMPixels", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Resolution.
        /// </summary>
        internal static string SysMetadataResolution {
            get {
                return ResourceManager.GetString("SysMetadataResolution", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Timeline Length.
        /// </summary>
        internal static string SysMetadataTimelineLength {
            get {
                return ResourceManager.GetString("SysMetadataTimelineLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Video Length.
        /// </summary>
        internal static string SysMetadataVideoLength {
            get {
                return ResourceManager.GetString("SysMetadataVideoLength", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System.
        /// </summary>
        internal static string System {
            get {
                return ResourceManager.GetString("System", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to There is already a {0} with the same name as the {1} name you specified..
        /// </summary>
        internal static string ThereIsAlreadyA0WithTheSameNameAsThe1NameYouSpecified {
            get {
                return ResourceManager.GetString("ThereIsAlreadyA0WithTheSameNameAsThe1NameYouSpecified", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to There is already a {0} with the same name in this location..
        /// </summary>
        internal static string ThereIsAlreadyA0WithTheSameNameInThisLocation {
            get {
                return ResourceManager.GetString("ThereIsAlreadyA0WithTheSameNameInThisLocation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to False.
        /// </summary>
        internal static string TrueFalseEnum_False {
            get {
                return ResourceManager.GetString("TrueFalseEnum_False", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to True.
        /// </summary>
        internal static string TrueFalseEnum_True {
            get {
                return ResourceManager.GetString("TrueFalseEnum_True", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This field holds values on items..
        /// </summary>
        internal static string UniqueFields {
            get {
                return ResourceManager.GetString("UniqueFields", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This group holds fields with values on items..
        /// </summary>
        internal static string UniqueFieldsGroup {
            get {
                return ResourceManager.GetString("UniqueFieldsGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No.
        /// </summary>
        internal static string YesNoEnum_No {
            get {
                return ResourceManager.GetString("YesNoEnum_No", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Yes.
        /// </summary>
        internal static string YesNoEnum_Yes {
            get {
                return ResourceManager.GetString("YesNoEnum_Yes", resourceCulture);
            }
        }
    }
}
