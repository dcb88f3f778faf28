using Daltemex.Common.Diagnostics;

namespace Daltemex.Backbone.Common
{
    /// <summary>The user of this process's backbone, as the login sets it, and the event log it writes to.</summary>
    public partial class TelvidorBackboneCommon
    {
        /// <summary>The user the backbone works for; set by the login.</summary>
        public static string LocalUserName { get; set; }

        /// <summary>The user name the login dialog took.</summary>
        public static string LoginDialogLocalUserName { get; set; }

        /// <summary>Whether the login uses the Windows account rather than a user name and password.</summary>
        public static bool UseWindowsLogon { get; set; }

        /// <summary>The product's event log (Windows event log; failures to write are ignored).</summary>
        public static IEventLogWriter MoxieEventLog { get; set; } = new EventLogWriter();
    }
}
