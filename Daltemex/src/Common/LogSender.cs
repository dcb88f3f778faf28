/*
 * Holds the six text fields that identify the sender of a log entry, each starting as an empty
 * string rather than null, and can copy them onto another instance.
 */
using System;

namespace Daltemex.Common
{
    public class LogSender
    {
        #region --  Public Properties  --
        public string Forest { get; set; }
        public string Domain { get; set; }
        public string ComputerAlias { get; set; }
        public string FriendlyName { get; set; }
        public string ApplicationType { get; set; }
        public string LoggedUser { get; set; }
        #endregion --

        #region -- Constructor/Destructor  --
        public LogSender()
        {
            ApplicationType = string.Empty;
            ComputerAlias = string.Empty;
            Domain = string.Empty;
            Forest = string.Empty;
            FriendlyName = string.Empty;
            LoggedUser = string.Empty;
        }
        #endregion --

        #region --  Public Methods  --

        /// <summary>
        /// Overwrites every field of the target with this instance's values, filling the target in
        /// place so callers keep their own reference.
        /// </summary>
        public void CopyTo(LogSender logSender)

        {
            // A null target throws at once, before any field is written.
            if (logSender == null)
            {
                throw new ArgumentNullException("logSender");
            }

            logSender.Forest = Forest;
            logSender.Domain = Domain;
            logSender.ComputerAlias = ComputerAlias;
            logSender.ApplicationType = ApplicationType;
            logSender.FriendlyName = FriendlyName;
            logSender.LoggedUser = LoggedUser;
        }
        #endregion --
    }
}
