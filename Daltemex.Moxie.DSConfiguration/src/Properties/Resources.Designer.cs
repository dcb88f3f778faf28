namespace Daltemex.Moxie.DSConfiguration.Properties {
    /// <summary>
    ///   The wizard's own texts (Resources.resx beside this file).
    /// </summary>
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
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Daltemex.Moxie.DSConfiguration.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string EmptyCredentials {
            get {
                return ResourceManager.GetString("EmptyCredentials", resourceCulture);
            }
        }

        internal static string EmptyCredentialsTitle {
            get {
                return ResourceManager.GetString("EmptyCredentialsTitle", resourceCulture);
            }
        }

        internal static string GenericErrorMessage {
            get {
                return ResourceManager.GetString("GenericErrorMessage", resourceCulture);
            }
        }

        internal static string ImpersonatingUser {
            get {
                return ResourceManager.GetString("ImpersonatingUser", resourceCulture);
            }
        }

        internal static string InvalidParameters {
            get {
                return ResourceManager.GetString("InvalidParameters", resourceCulture);
            }
        }

        internal static string Lbl_WindowTitleDataServerConfig {
            get {
                return ResourceManager.GetString("Lbl_WindowTitleDataServerConfig", resourceCulture);
            }
        }

        internal static string Lbl_WindowTitleRestartingDataServer {
            get {
                return ResourceManager.GetString("Lbl_WindowTitleRestartingDataServer", resourceCulture);
            }
        }

        internal static string MessageBoxTestConnectTitleConfig {
            get {
                return ResourceManager.GetString("MessageBoxTestConnectTitleConfig", resourceCulture);
            }
        }

        internal static string MessageBoxTextCouldNotFindHelpFile {
            get {
                return ResourceManager.GetString("MessageBoxTextCouldNotFindHelpFile", resourceCulture);
            }
        }

        internal static string MessageBoxTextHelpFile {
            get {
                return ResourceManager.GetString("MessageBoxTextHelpFile", resourceCulture);
            }
        }

        internal static string MessageBoxTitleConfig {
            get {
                return ResourceManager.GetString("MessageBoxTitleConfig", resourceCulture);
            }
        }

        internal static string MessageBoxTitleConnectionTest {
            get {
                return ResourceManager.GetString("MessageBoxTitleConnectionTest", resourceCulture);
            }
        }

        internal static string TestButton {
            get {
                return ResourceManager.GetString("TestButton", resourceCulture);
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
    }
}
