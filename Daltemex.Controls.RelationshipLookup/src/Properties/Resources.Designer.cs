namespace Daltemex.Controls.RelationshipLookup.Properties {
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;
    using System.Runtime.CompilerServices;
    
    
    [GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [DebuggerNonUserCodeAttribute()]
    [CompilerGeneratedAttribute()]
    [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification="Resource classes written in the same manner.")]
    internal class Resources {
        
        private static System.Resources.ResourceManager resourceMan;
        
        private static System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Daltemex.Controls.RelationshipLookup.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        internal static string ClipboardFailed {
            get {
                return ResourceManager.GetString("ClipboardFailed", resourceCulture);
            }
        }
        
        internal static string Forward {
            get {
                return ResourceManager.GetString("Forward", resourceCulture);
            }
        }
        
        internal static string MenuCopyLocation {
            get {
                return ResourceManager.GetString("MenuCopyLocation", resourceCulture);
            }
        }
        
        internal static string MenuOpen {
            get {
                return ResourceManager.GetString("MenuOpen", resourceCulture);
            }
        }
        
        internal static string MenuRelationshipInNewWindow {
            get {
                return ResourceManager.GetString("MenuRelationshipInNewWindow", resourceCulture);
            }
        }
        
        internal static string MenuRelationships {
            get {
                return ResourceManager.GetString("MenuRelationships", resourceCulture);
            }
        }
        
        internal static string Relationships {
            get {
                return ResourceManager.GetString("Relationships", resourceCulture);
            }
        }
        
        internal static string ReferenceColumnsEnum_Location {
            get {
                return ResourceManager.GetString("ReferenceColumnsEnum_Location", resourceCulture);
            }
        }
        
        internal static string ReferenceColumnsEnum_Name {
            get {
                return ResourceManager.GetString("ReferenceColumnsEnum_Name", resourceCulture);
            }
        }
        
        internal static string ReferenceColumnsEnum_ThumbnailImagePath {
            get {
                return ResourceManager.GetString("ReferenceColumnsEnum_ThumbnailImagePath", resourceCulture);
            }
        }
        
        internal static string ReferencedByInitialMessage {
            get {
                return ResourceManager.GetString("ReferencedByInitialMessage", resourceCulture);
            }
        }
        
        internal static string ReferencedByNoReferencesMessage {
            get {
                return ResourceManager.GetString("ReferencedByNoReferencesMessage", resourceCulture);
            }
        }
        
        internal static string ReferenceUsedBy {
            get {
                return ResourceManager.GetString("ReferenceUsedBy", resourceCulture);
            }
        }
        
        internal static string ReferenceUsing {
            get {
                return ResourceManager.GetString("ReferenceUsing", resourceCulture);
            }
        }
        
        internal static string ReferencesTitle {
            get {
                return ResourceManager.GetString("ReferencesTitle", resourceCulture);
            }
        }
        
        internal static string ReferencingFailedMessage {
            get {
                return ResourceManager.GetString("ReferencingFailedMessage", resourceCulture);
            }
        }
        
        internal static string SelectedPath {
            get {
                return ResourceManager.GetString("SelectedPath", resourceCulture);
            }
        }
        
        internal static string ToolTip_Back {
            get {
                return ResourceManager.GetString("ToolTip_Back", resourceCulture);
            }
        }
        
        internal static string ToolTip_Forward {
            get {
                return ResourceManager.GetString("ToolTip_Forward", resourceCulture);
            }
        }
        
        internal static string TypeAccessDenied {
            get {
                return ResourceManager.GetString("TypeAccessDenied", resourceCulture);
            }
        }
        
        internal static string TypeDataConverter {
            get {
                return ResourceManager.GetString("TypeDataConverter", resourceCulture);
            }
        }
        
        internal static string TypeGallery {
            get {
                return ResourceManager.GetString("TypeGallery", resourceCulture);
            }
        }
        
        internal static string TypeLayout {
            get {
                return ResourceManager.GetString("TypeLayout", resourceCulture);
            }
        }
        
        internal static string TypeMap {
            get {
                return ResourceManager.GetString("TypeMap", resourceCulture);
            }
        }
        
        internal static string TypeMedia {
            get {
                return ResourceManager.GetString("TypeMedia", resourceCulture);
            }
        }
        
        internal static string TypeMissing {
            get {
                return ResourceManager.GetString("TypeMissing", resourceCulture);
            }
        }
        
        internal static string TypePlaylist {
            get {
                return ResourceManager.GetString("TypePlaylist", resourceCulture);
            }
        }
        
        internal static string TypeSchedule {
            get {
                return ResourceManager.GetString("TypeSchedule", resourceCulture);
            }
        }
        
        internal static string TypeScript {
            get {
                return ResourceManager.GetString("TypeScript", resourceCulture);
            }
        }
        
        internal static string TypeSheet {
            get {
                return ResourceManager.GetString("TypeSheet", resourceCulture);
            }
        }
        
        internal static string TypeTask {
            get {
                return ResourceManager.GetString("TypeTask", resourceCulture);
            }
        }
    }
}
