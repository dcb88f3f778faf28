namespace Daltemex.Permission.Manager.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.Permission.Manager.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string AddGroups {
            get {
                return ResourceManager.GetString("AddGroups", resourceCulture);
            }
        }
        
        internal static string AnObjectCannotBeFound {
            get {
                return ResourceManager.GetString("AnObjectCannotBeFound", resourceCulture);
            }
        }
        
        internal static string ApplyToExistingDescendants {
            get {
                return ResourceManager.GetString("ApplyToExistingDescendants", resourceCulture);
            }
        }
        
        internal static string AssignPermissions {
            get {
                return ResourceManager.GetString("AssignPermissions", resourceCulture);
            }
        }
        
        internal static string BlankSearchWarning {
            get {
                return ResourceManager.GetString("BlankSearchWarning", resourceCulture);
            }
        }
        
        internal static string ButtonLocations {
            get {
                return ResourceManager.GetString("ButtonLocations", resourceCulture);
            }
        }
        
        internal static string ConfirmationForRemovingAllPermissions {
            get {
                return ResourceManager.GetString("ConfirmationForRemovingAllPermissions", resourceCulture);
            }
        }
        
        internal static string CopyCmdInputText {
            get {
                return ResourceManager.GetString("CopyCmdInputText", resourceCulture);
            }
        }
        
        internal static string DataItemsbyGroup {
            get {
                return ResourceManager.GetString("DataItemsbyGroup", resourceCulture);
            }
        }
        
        internal static string DataServer {
            get {
                return ResourceManager.GetString("DataServer", resourceCulture);
            }
        }
        
        internal static string IdentitySearchOptionsEnum_Contains {
            get {
                return ResourceManager.GetString("IdentitySearchOptionsEnum_Contains", resourceCulture);
            }
        }
        
        internal static string IdentitySearchOptionsEnum_IsExactly {
            get {
                return ResourceManager.GetString("IdentitySearchOptionsEnum_IsExactly", resourceCulture);
            }
        }
        
        internal static string IdentitySearchOptionsEnum_StartsWith {
            get {
                return ResourceManager.GetString("IdentitySearchOptionsEnum_StartsWith", resourceCulture);
            }
        }
        
        internal static string IdentitySearchTargetTypesEnum_Groups {
            get {
                return ResourceManager.GetString("IdentitySearchTargetTypesEnum_Groups", resourceCulture);
            }
        }
        
        internal static string IdentitySearchTargetTypesEnum_Users {
            get {
                return ResourceManager.GetString("IdentitySearchTargetTypesEnum_Users", resourceCulture);
            }
        }
        
        internal static string IdentitySearchTargetTypesEnum_UsersOrGroups {
            get {
                return ResourceManager.GetString("IdentitySearchTargetTypesEnum_UsersOrGroups", resourceCulture);
            }
        }
        
        internal static string ManageMetadata {
            get {
                return ResourceManager.GetString("ManageMetadata", resourceCulture);
            }
        }
        
        internal static string MessageNotAuthorized {
            get {
                return ResourceManager.GetString("MessageNotAuthorized", resourceCulture);
            }
        }
        
        internal static string MessageNotAvailable {
            get {
                return ResourceManager.GetString("MessageNotAvailable", resourceCulture);
            }
        }
        
        internal static string MessageNotAvailableNoSelection {
            get {
                return ResourceManager.GetString("MessageNotAvailableNoSelection", resourceCulture);
            }
        }
        
        internal static string MessageRequestPermissionErrorResponse {
            get {
                return ResourceManager.GetString("MessageRequestPermissionErrorResponse", resourceCulture);
            }
        }
        
        internal static string MessageSetPermissionErrorResponse {
            get {
                return ResourceManager.GetString("MessageSetPermissionErrorResponse", resourceCulture);
            }
        }
        
        internal static string ModuleDescription {
            get {
                return ResourceManager.GetString("ModuleDescription", resourceCulture);
            }
        }
        
        internal static string ModuleName {
            get {
                return ResourceManager.GetString("ModuleName", resourceCulture);
            }
        }
        
        internal static string ModulesbyGroup {
            get {
                return ResourceManager.GetString("ModulesbyGroup", resourceCulture);
            }
        }
        
        internal static string PermissionsEditDialogTitle {
            get {
                return ResourceManager.GetString("PermissionsEditDialogTitle", resourceCulture);
            }
        }
        
        internal static string PermissionTabEnum_DataItems {
            get {
                return ResourceManager.GetString("PermissionTabEnum_DataItems", resourceCulture);
            }
        }
        
        internal static string PermissionTabEnum_Modules {
            get {
                return ResourceManager.GetString("PermissionTabEnum_Modules", resourceCulture);
            }
        }
        
        internal static string PermissionTabEnum_NewAppsDefault {
            get {
                return ResourceManager.GetString("PermissionTabEnum_NewAppsDefault", resourceCulture);
            }
        }
        
        internal static string PermissionTabEnum_Players {
            get {
                return ResourceManager.GetString("PermissionTabEnum_Players", resourceCulture);
            }
        }
        
        internal static string PermissionTabEnum_ScriptServices {
            get {
                return ResourceManager.GetString("PermissionTabEnum_ScriptServices", resourceCulture);
            }
        }
        
        internal static string PermissionTabEnum_SyncServices {
            get {
                return ResourceManager.GetString("PermissionTabEnum_SyncServices", resourceCulture);
            }
        }
        
        internal static string PermissionType_Access {
            get {
                return ResourceManager.GetString("PermissionType_Access", resourceCulture);
            }
        }
        
        internal static string PermissionType_AppAccess {
            get {
                return ResourceManager.GetString("PermissionType_AppAccess", resourceCulture);
            }
        }
        
        internal static string PermissionType_ApplyToAllDescendants {
            get {
                return ResourceManager.GetString("PermissionType_ApplyToAllDescendants", resourceCulture);
            }
        }
        
        internal static string PermissionType_ChangeMetadata {
            get {
                return ResourceManager.GetString("PermissionType_ChangeMetadata", resourceCulture);
            }
        }
        
        internal static string PermissionType_ChangeName {
            get {
                return ResourceManager.GetString("PermissionType_ChangeName", resourceCulture);
            }
        }
        
        internal static string PermissionType_ChangePermissions {
            get {
                return ResourceManager.GetString("PermissionType_ChangePermissions", resourceCulture);
            }
        }
        
        internal static string PermissionType_ChangeValue {
            get {
                return ResourceManager.GetString("PermissionType_ChangeValue", resourceCulture);
            }
        }
        
        internal static string PermissionType_Delete {
            get {
                return ResourceManager.GetString("PermissionType_Delete", resourceCulture);
            }
        }
        
        internal static string PermissionType_GroupName {
            get {
                return ResourceManager.GetString("PermissionType_GroupName", resourceCulture);
            }
        }
        
        internal static string PermissionType_PlayerAccess {
            get {
                return ResourceManager.GetString("PermissionType_PlayerAccess", resourceCulture);
            }
        }
        
        internal static string PermissionType_Read {
            get {
                return ResourceManager.GetString("PermissionType_Read", resourceCulture);
            }
        }
        
        internal static string PermissionType_ReadPermission {
            get {
                return ResourceManager.GetString("PermissionType_ReadPermission", resourceCulture);
            }
        }
        
        internal static string PermissionType_RemoveAllPermissions {
            get {
                return ResourceManager.GetString("PermissionType_RemoveAllPermissions", resourceCulture);
            }
        }
        
        internal static string PermissionType_ViewPermissions {
            get {
                return ResourceManager.GetString("PermissionType_ViewPermissions", resourceCulture);
            }
        }
        
        internal static string PermissionType_Write {
            get {
                return ResourceManager.GetString("PermissionType_Write", resourceCulture);
            }
        }
        
        internal static string PermissionValueEnum_Allowed {
            get {
                return ResourceManager.GetString("PermissionValueEnum_Allowed", resourceCulture);
            }
        }
        
        internal static string PermissionValueEnum_Disallowed {
            get {
                return ResourceManager.GetString("PermissionValueEnum_Disallowed", resourceCulture);
            }
        }
        
        internal static string PermissionValueEnum_MultipleValuesSelected {
            get {
                return ResourceManager.GetString("PermissionValueEnum_MultipleValuesSelected", resourceCulture);
            }
        }
        
        internal static string PlayersbyGroup {
            get {
                return ResourceManager.GetString("PlayersbyGroup", resourceCulture);
            }
        }
        
        internal static string PreparingToConnect {
            get {
                return ResourceManager.GetString("PreparingToConnect", resourceCulture);
            }
        }
        
        internal static string PropertiesCmdInputTxt {
            get {
                return ResourceManager.GetString("PropertiesCmdInputTxt", resourceCulture);
            }
        }
        
        internal static string PropertyWindowHeader {
            get {
                return ResourceManager.GetString("PropertyWindowHeader", resourceCulture);
            }
        }
        
        internal static string RemoveFromSelection {
            get {
                return ResourceManager.GetString("RemoveFromSelection", resourceCulture);
            }
        }
        
        internal static string SearchCompleted {
            get {
                return ResourceManager.GetString("SearchCompleted", resourceCulture);
            }
        }
        
        internal static string TextAllow {
            get {
                return ResourceManager.GetString("TextAllow", resourceCulture);
            }
        }
        
        internal static string TextLocation {
            get {
                return ResourceManager.GetString("TextLocation", resourceCulture);
            }
        }
        
        internal static string TextObjectName {
            get {
                return ResourceManager.GetString("TextObjectName", resourceCulture);
            }
        }
        
        internal static string TextPermissionsFor {
            get {
                return ResourceManager.GetString("TextPermissionsFor", resourceCulture);
            }
        }
        
        internal static string TextSecurity {
            get {
                return ResourceManager.GetString("TextSecurity", resourceCulture);
            }
        }
        
        internal static string TextWrite {
            get {
                return ResourceManager.GetString("TextWrite", resourceCulture);
            }
        }
    }
}
