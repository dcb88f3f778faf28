namespace Daltemex.EnterpriseSetupLibrary.Properties {
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    internal class Resources {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.EnterpriseSetupLibrary.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Analyzing {
            get {
                return ResourceManager.GetString("Analyzing", resourceCulture);
            }
        }
        
        internal static string CheckingFilesToBeMoved {
            get {
                return ResourceManager.GetString("CheckingFilesToBeMoved", resourceCulture);
            }
        }
        
        internal static string ConnectingToDatabase {
            get {
                return ResourceManager.GetString("ConnectingToDatabase", resourceCulture);
            }
        }
        
        internal static string DataServerServiceStopping {
            get {
                return ResourceManager.GetString("DataServerServiceStopping", resourceCulture);
            }
        }
        
        internal static string DataServerToken1 {
            get {
                return ResourceManager.GetString("DataServerToken1", resourceCulture);
            }
        }
        
        internal static string DataServerToken2 {
            get {
                return ResourceManager.GetString("DataServerToken2", resourceCulture);
            }
        }
        
        internal static string ErrorAccessOldCacheFolder {
            get {
                return ResourceManager.GetString("ErrorAccessOldCacheFolder", resourceCulture);
            }
        }
        
        internal static string ErrorAccessSqlCeDb {
            get {
                return ResourceManager.GetString("ErrorAccessSqlCeDb", resourceCulture);
            }
        }
        
        internal static string ErrorOnDeleteFile {
            get {
                return ResourceManager.GetString("ErrorOnDeleteFile", resourceCulture);
            }
        }

        internal static string ErrorOnMovingFile {
            get {
                return ResourceManager.GetString("ErrorOnMovingFile", resourceCulture);
            }
        }
        
        internal static string ErrorWhileStoppingCouldNotStop {
            get {
                return ResourceManager.GetString("ErrorWhileStoppingCouldNotStop", resourceCulture);
            }
        }
        
        internal static string GetFilesFromOldLocation {
            get {
                return ResourceManager.GetString("GetFilesFromOldLocation", resourceCulture);
            }
        }
        
        internal static string RetrievingRecords {
            get {
                return ResourceManager.GetString("RetrievingRecords", resourceCulture);
            }
        }
        
        internal static string Txt_ServiceStatus_FinishStarting {
            get {
                return ResourceManager.GetString("Txt_ServiceStatus_FinishStarting", resourceCulture);
            }
        }
        
        internal static string Txt_ServiceStatus_FinishStartingWE {
            get {
                return ResourceManager.GetString("Txt_ServiceStatus_FinishStartingWE", resourceCulture);
            }
        }
        
        internal static string Txt_ServiceStatus_Starting {
            get {
                return ResourceManager.GetString("Txt_ServiceStatus_Starting", resourceCulture);
            }
        }
        
        internal static string Txt_ServiceStatus_Stopping {
            get {
                return ResourceManager.GetString("Txt_ServiceStatus_Stopping", resourceCulture);
            }
        }
        
        internal static string UpdateRecordsAndMoveFiels {
            get {
                return ResourceManager.GetString("UpdateRecordsAndMoveFiels", resourceCulture);
            }
        }
        
        internal static string Updating {
            get {
                return ResourceManager.GetString("Updating", resourceCulture);
            }
        }
    }
}
