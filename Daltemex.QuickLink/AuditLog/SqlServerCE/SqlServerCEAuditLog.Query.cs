using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using Daltemex.QuickLink.AuditLog.Interfaces;

namespace Daltemex.QuickLink.AuditLog.SqlServerCE
{
    /// <summary>
    /// The search and the purge of the audit log database.
    /// </summary>
    public partial class SqlServerCEAuditLog : IAuditLogQuerier, IAuditLogCleaner
    {
        /// <summary>
        /// "WHERE 1 = 1" lets every filter append " AND ..." without checking whether a condition
        /// came before it.
        /// </summary>
        private const string SelectEntries = "SELECT [Id], [Created], [UserName], [ActionPerformed], [Section], [ObjectName], [PropertyName], [OldValue], [NewValue], [Comment] FROM [AuditLog] WHERE 1 = 1";
        /// <summary>
        /// The same holds for the delete. With no bounds it has no condition and empties the table.
        /// </summary>
        private const string DeleteEntries = "DELETE FROM [AuditLog] WHERE 1 = 1";
        /// <summary>
        /// Only these columns can be sorted on. The caller's text never reaches ORDER BY, only a
        /// name taken from this list. OldValue, NewValue and Comment cannot be sorted on.
        /// </summary>
        private static readonly string[] Columns = { "Id", "Created", "UserName", "ActionPerformed", "Section", "ObjectName", "PropertyName" };

        /// <summary>
        /// Filters are combined with AND, and a null or empty one is left out. Every matching row
        /// is read and then paged in memory, so total counts all matches.
        /// </summary>
        public IEnumerable<IAuditLogEntry> Search(DateTime? fromUtc, DateTime? toUtc, string userName, string actionPerformed, string section,
            string objectName, string propertyName, string oldValue, string newValue, string comment, out long total,
            int startIndex, int pageSize, string orderBy)
        {
            var sql = new StringBuilder(SelectEntries);
            var parameters = new List<object>();
            AddRange(sql, parameters, fromUtc, toUtc);
            AddEnum<AuditLogActionPerformed>(sql, parameters, "ActionPerformed", actionPerformed);
            AddEnum<AuditLogSection>(sql, parameters, "Section", section);
            AddText(sql, parameters, "UserName", userName);
            AddText(sql, parameters, "ObjectName", objectName);
            AddText(sql, parameters, "PropertyName", propertyName);
            AddText(sql, parameters, "OldValue", oldValue);
            AddText(sql, parameters, "NewValue", newValue);
            AddText(sql, parameters, "Comment", comment);
            sql.Append(" ORDER BY ").Append(OrderBy(orderBy));

            var entries = Run(() => Read(sql.ToString(), reader => (IAuditLogEntry)new AuditLogEntry
                {
                    Id = Convert.ToInt64(reader["Id"], CultureInfo.InvariantCulture),
                    Created = DateTime.SpecifyKind(Convert.ToDateTime(reader["Created"], CultureInfo.InvariantCulture), DateTimeKind.Utc),
                    UserName = Text(reader, "UserName"),
                    ActionPerformed = ((AuditLogActionPerformed)Convert.ToInt32(reader["ActionPerformed"], CultureInfo.InvariantCulture)).ToString(),
                    Section = ((AuditLogSection)Convert.ToInt32(reader["Section"], CultureInfo.InvariantCulture)).ToString(),
                    ObjectName = Text(reader, "ObjectName"),
                    PropertyName = Text(reader, "PropertyName"),
                    OldValue = Text(reader, "OldValue"),
                    NewValue = Text(reader, "NewValue"),
                    Comment = Text(reader, "Comment")
                }, parameters.ToArray()),
                MethodBase.GetCurrentMethod(), fromUtc, toUtc, userName, actionPerformed, section, objectName, propertyName, oldValue, newValue, comment);
            total = entries.Count;
            // A negative start counts as 0. Example: startIndex 20 and pageSize 10 give the 21st
            // to 30th match, and pageSize 0 gives none.
            return entries.Skip(Math.Max(startIndex, 0)).Take(pageSize).ToArray();
        }

        public void ClearAll(IRequestContext context)
        {
            ClearRange(context, null, null);
        }

        public void ClearRange(IRequestContext context, DateTime? fromUtc, DateTime? toUtc)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            var sql = new StringBuilder(DeleteEntries);
            var parameters = new List<object>();
            AddRange(sql, parameters, fromUtc, toUtc);
            // The purge is recorded after the delete, so the delete can never remove its own
            // entry.
            Run(() => Execute(sql.ToString(), parameters.ToArray()), MethodBase.GetCurrentMethod(), context, fromUtc, toUtc);
            // The bounds go into the old and new value columns in the "u" format. A missing bound
            // stays null.
            Write(context.UserName, AuditLogActionPerformed.Delete, AuditLogSection.AuditLog, "Audit log", null,
                fromUtc.HasValue ? fromUtc.Value.ToString("u", CultureInfo.InvariantCulture) : null,
                toUtc.HasValue ? toUtc.Value.ToString("u", CultureInfo.InvariantCulture) : null);
        }

        /// <summary>
        /// Both bounds are inclusive. SpecifyKind relabels the value as UTC and keeps its clock
        /// time, so a local time is not shifted.
        /// </summary>
        private static void AddRange(StringBuilder sql, List<object> parameters, DateTime? fromUtc, DateTime? toUtc)
        {
            if (fromUtc.HasValue)
            {
                sql.Append(" AND [Created] >= @FROM");
                // Parameters are kept as name, value pairs in one flat list.
                parameters.AddRange(new object[] { "@FROM", DateTime.SpecifyKind(fromUtc.Value, DateTimeKind.Utc) });
            }

            if (toUtc.HasValue)
            {
                sql.Append(" AND [Created] <= @TO");
                parameters.AddRange(new object[] { "@TO", DateTime.SpecifyKind(toUtc.Value, DateTimeKind.Utc) });
            }
        }

        /// <summary>An unknown name matches no entry.</summary>
        private static void AddEnum<T>(StringBuilder sql, List<object> parameters, string column, string name) where T : struct
        {
            if (!string.IsNullOrEmpty(name))
            {
                T value;
                sql.AppendFormat(CultureInfo.InvariantCulture, " AND [{0}] = @{0}", column);
                // Parsing ignores case and also accepts digits. An unknown name keeps the
                // condition with -1 instead of dropping it, so a bad name does not widen the
                // search.
                parameters.AddRange(new object[] { "@" + column, Enum.TryParse(name, true, out value) ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : -1 });
            }
        }

        private static void AddText(StringBuilder sql, List<object> parameters, string column, string text)
        {
            if (!string.IsNullOrEmpty(text))
            {
                sql.AppendFormat(CultureInfo.InvariantCulture, " AND [{0}] LIKE @{0}", column);
                // The text may match anywhere in the column, so "bob" becomes "%bob%". A % or _
                // inside the text still acts as a LIKE wildcard.
                parameters.AddRange(new object[] { "@" + column, "%" + text + "%" });
            }
        }

        /// <summary>A column of the log and ASC or DESC; anything else sorts newest first.</summary>
        private static string OrderBy(string orderBy)
        {
            // Example: "created desc" gives "[Created] DESC" and "UserName" gives "[UserName]
            // ASC". "Comment", empty and null give "[Id] DESC". Words after the second are
            // ignored.
            var parts = (orderBy ?? string.Empty).Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var column = parts.Length > 0 ? Columns.FirstOrDefault(c => c.Equals(parts[0], StringComparison.OrdinalIgnoreCase)) : null;
            if (column == null)
            {
                return "[Id] DESC";
            }

            // Any second word other than DESC sorts ascending.
            return "[" + column + "]" + (parts.Length > 1 && parts[1].Equals("DESC", StringComparison.OrdinalIgnoreCase) ? " DESC" : " ASC");
        }

        private sealed class AuditLogEntry : IAuditLogEntry
        {
            public long Id { get; set; }

            public DateTime Created { get; set; }

            public string UserName { get; set; }

            public string ActionPerformed { get; set; }

            public string Section { get; set; }

            public string ObjectName { get; set; }

            public string PropertyName { get; set; }

            public string OldValue { get; set; }

            public string NewValue { get; set; }

            public string Comment { get; set; }
        }
    }
}
