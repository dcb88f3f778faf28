/*
 * Inserts one audit row per Write call, stamped with DateTime.UtcNow at the moment of the call.
 * The shorter overload forwards with a null comment. The insert is handed to the base class's Run
 * together with the current method and every argument.
 */
using System;
using System.Reflection;
using Daltemex.QuickLink.AuditLog.Interfaces;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess;
using Daltemex.QuickLink.Logging.Interfaces;

namespace Daltemex.QuickLink.AuditLog.SqlServerCE
{
    /// <summary>
    /// Writes audit entries into the audit log database, stamped with the time in UTC.
    /// </summary>
    public partial class SqlServerCEAuditLog : SqlCeRepositoryBase, IAuditLogWriter
    {
        /// <summary>
        /// The @ names in this statement must match the names passed to Execute below; the action
        /// and section columns get the enums' integer values.
        /// </summary>
        private const string InsertEntry = "INSERT INTO [AuditLog] ([Created], [UserName], [ActionPerformed], [Section], [ObjectName], [PropertyName], [OldValue], [NewValue], [Comment]) VALUES (@CREATED, @USERNAME, @ACTION, @SECTION, @OBJECTNAME, @PROPERTYNAME, @OLDVALUE, @NEWVALUE, @COMMENT)";

        public SqlServerCEAuditLog(ILogService logService, IQuickLinkConnectionString connectionString)
            : base(logService, connectionString)
        {
        }

        /// <summary>
        /// Optional values default to null, and the comment is always null on this path.
        /// </summary>
        public void Write(string userName, AuditLogActionPerformed actionPerformed, AuditLogSection section,
            string objectName, string propertyName = null, string oldValue = null, string newValue = null)
        {
            Write(userName, actionPerformed, section, objectName, propertyName, oldValue, newValue, null);
        }

        public void Write(string userName, AuditLogActionPerformed actionPerformed, AuditLogSection section,
            string objectName, string propertyName, string oldValue, string newValue, string comment)
        {
            // Execute takes alternating parameter names and values. The enums are cast to int, so
            // renumbering AuditLogActionPerformed or AuditLogSection changes how rows already
            // stored are read.
            Run(() => Execute(InsertEntry, "@CREATED", DateTime.UtcNow, "@USERNAME", userName, "@ACTION", (int)actionPerformed,
                    "@SECTION", (int)section, "@OBJECTNAME", objectName, "@PROPERTYNAME", propertyName, "@OLDVALUE", oldValue,
                    "@NEWVALUE", newValue, "@COMMENT", comment),
                MethodBase.GetCurrentMethod(), userName, actionPerformed, section, objectName, propertyName, oldValue, newValue, comment);
        }
    }
}
