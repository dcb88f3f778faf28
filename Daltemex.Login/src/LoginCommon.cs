using Daltemex.Backbone.Common;
using System.Linq;
using System.Windows;

namespace Daltemex.Login
{
    /// <summary>
    /// Central common objects for Login window.
    /// </summary>
    public static class LoginCommon
    {

        /// <summary>
        /// Identifies whether connection setting has changed. 
        /// If set, we know what setting are new from last time.
        /// </summary>
        public static bool Changed { get; set; }

        /// <summary>
        /// Holder variable to pass password to other part of application, when successful login has occured.
        /// Should clear this property after password
        /// is handed over to Backbone application or if none is used.
        /// </summary>
        public static string Password { get; set; }

        /// <summary>
        /// Sets the login dialog user name and the local user name.
        /// </summary>
        public static void SetBackboneHelperUsername(string username)
        {
            // Both names get the same value, so the dialog's user name and the local user name
            // stay equal after a login.
            TelvidorBackboneCommon.LoginDialogLocalUserName = username;
            // Changed is reset to false by the MainLogin constructor and set to true only when an
            // entered value differs from the saved one.
            TelvidorBackboneCommon.LocalUserName = username;
        }
    }
}
