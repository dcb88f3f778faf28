/*
 * Converts flat content logs into an ADO.NET DataTable with a fixed column layout, one row per
 * log, in array order. TryGetDataTable builds the empty table with GetEmptyDataTable, then fills
 * it through AddFlatContentLogToDataTable, whose GetValue overloads turn blank strings, empty byte
 * arrays and unset nullable values into DBNull. Any exception while building is caught and
 * returned as false, with the exception message as the only error. Elapsed ticks and the number of
 * logs are added to performance counters only after a successful build.
 */
using System;
using System.Data;
using Daltemex.Moxie.LogServer.PerformanceCounters;
using System.Diagnostics;
using System.Globalization;

namespace Daltemex.Moxie.LogServer.Flattening.Data
{
    public class FlatContentLogDataTableFactory : IFlatContentLogDataTableFactory
    {
        /// <summary>
        /// A null array throws instead of returning false; an empty array succeeds with a table
        /// that has all columns and no rows.
        /// </summary>
        public Boolean TryGetDataTable(IFlatContentLog[] flatContentLogs, out DataTable dataTable, out String[] errors)
        {
            if (flatContentLogs == null)
                throw new ArgumentNullException("flatContentLogs");

            try
            {
                var stopWatch = new Stopwatch();
                stopWatch.Start();



                // The timer covers both creating the schema and adding every row.
                DataTable newDataTable = GetEmptyDataTable();

                for (int i = 0; i < flatContentLogs.Length; i++)
                {
                    IFlatContentLog flatContentLog = flatContentLogs[i];

                    AddFlatContentLogToDataTable(flatContentLog, newDataTable);
                }

                stopWatch.Stop();
                // Counters are reached only on success, so failed conversions add neither ticks
                // nor log counts.
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.FlatContentLogDataTableFactory_TotalTicksToCreateDataTable, stopWatch.Elapsed.Ticks);
                LogServerPerformanceCounter.IncreasePerformanceCounter(PerfCounterName.FlatContentLogDataTableFactory_TotalNumberOfContentLogsConvertedToData, flatContentLogs.Length);

                dataTable = newDataTable;
                errors = null;

                return true;
            }
            catch (Exception ex)
            {
                // Only the message of the exception is kept, so a failing row is not identified by
                // index; the table built so far is not returned.
                errors = new String[] { ex.Message };
                dataTable = null;
                return false;
            }
        }

        private DataTable GetEmptyDataTable()
        {
            DataTable dataTable = new DataTable();

            // The invariant locale makes the table's string comparisons and sorting independent of
            // the thread's current culture.
            dataTable.Locale = CultureInfo.InvariantCulture;

            try
            {
                // Names and types here must match the keys written in
                // AddFlatContentLogToDataTable; a key with no matching column throws there.
                // TimeSpan values are stored as Int64 ticks, hence the DurationTicks column type.
                dataTable.Columns.Add(GetDataColumn("Guid", typeof(Guid), false));
                dataTable.Columns.Add(GetDataColumn("LogTypeName", typeof(String), false));
                dataTable.Columns.Add(GetDataColumn("IncidentDateTimeUTC", typeof(DateTime), false));
                dataTable.Columns.Add(GetDataColumn("StartTimeUTC", typeof(DateTime), true));
                dataTable.Columns.Add(GetDataColumn("EndTimeUTC", typeof(DateTime), true));
                dataTable.Columns.Add(GetDataColumn("DurationTicks", typeof(Int64), true));
                dataTable.Columns.Add(GetDataColumn("Forest", typeof(String), true));
                dataTable.Columns.Add(GetDataColumn("Domain", typeof(String), true));
                dataTable.Columns.Add(GetDataColumn("ComputerName", typeof(String), false));
                dataTable.Columns.Add(GetDataColumn("ApplicationName", typeof(String), false));
                dataTable.Columns.Add(GetDataColumn("ApplicationInstanceName", typeof(String), false));
                dataTable.Columns.Add(GetDataColumn("LoggedUserName", typeof(String), false));
                dataTable.Columns.Add(GetDataColumn("SourceHash", typeof(Byte[]), false));
                dataTable.Columns.Add(GetDataColumn("DynamicValueXML", typeof(String), false));
                dataTable.Columns.Add(GetDataColumn("DynamicValueHash", typeof(Byte[]), false));
                dataTable.Columns.Add(GetDataColumn("ApplicationMetaDataXML", typeof(String), false));
                dataTable.Columns.Add(GetDataColumn("ApplicationMetaDataHash", typeof(Byte[]), false));
                dataTable.Columns.Add(GetDataColumn("ItemMetaDataXML", typeof(String), false));
                dataTable.Columns.Add(GetDataColumn("ItemMetaDataHash", typeof(Byte[]), false));

                return dataTable;
            }
            catch
            {
                // Disposes the partly built table before rethrowing, so a failed schema build
                // returns nothing to the caller.
                if (dataTable != null)
                    dataTable.Dispose();

                throw;
            }
        }

        private DataColumn GetDataColumn(String name, Type type, Boolean isNullable)
        {
            DataColumn dataColumn = new DataColumn(name, type);

            // Only true is ever written here; with false the column keeps whatever AllowDBNull
            // default DataColumn has.
            if (isNullable)
                dataColumn.AllowDBNull = isNullable;

            return dataColumn;
        }

        private void AddFlatContentLogToDataTable(IFlatContentLog log, DataTable dataTable)
        {
            // NewRow gives a detached row with this table's columns; it joins the table only when
            // Rows.Add runs at the end.
            DataRow row = dataTable.NewRow();

            // Guid and IncidentDateTime are written directly, without the DBNull mapping the other
            // fields get.
            row["Guid"] = log.Guid;
            row["LogTypeName"] = GetValue(log.LogType);
            row["IncidentDateTimeUTC"] = log.IncidentDateTime;
            row["StartTimeUTC"] = GetValue(log.StartDateTime);
            row["EndTimeUTC"] = GetValue(log.EndDateTime);
            // TimeSpan is reduced to ticks; for example 1.5 seconds is stored as 15000000.
            row["DurationTicks"] = GetValue(log.Duration);
            row["Forest"] = GetValue(log.Forest);
            row["Domain"] = GetValue(log.Domain);
            row["ComputerName"] = GetValue(log.ComputerName);
            row["ApplicationName"] = GetValue(log.ApplicationName);
            row["ApplicationInstanceName"] = GetValue(log.ApplicationInstanceName);
            row["LoggedUserName"] = GetValue(log.LoggedUserName);
            row["SourceHash"] = GetValue(log.SourceHash);
            row["DynamicValueXML"] = GetValue(log.DynamicValueXml);
            row["DynamicValueHash"] = GetValue(log.DynamicValueHash);
            row["ApplicationMetaDataXML"] = GetValue(log.ApplicationMetaDataXml);
            row["ApplicationMetaDataHash"] = GetValue(log.ApplicationMetaDataHash);
            row["ItemMetaDataXML"] = GetValue(log.ItemMetaDataXml);
            row["ItemMetaDataHash"] = GetValue(log.ItemMetaDataHash);

            dataTable.Rows.Add(row);
        }

        private Object GetValue(Byte[] value)
        {
            // Both null and a zero-length array map to DBNull, so an empty hash is stored the same
            // way as a missing one.
            if (value == null || value.Length == 0)
                return DBNull.Value;

            return value;
        }

        private Object GetValue(String value)
        {
            // Whitespace-only text such as "   " is also stored as DBNull, not as the spaces.
            if (String.IsNullOrWhiteSpace(value))
                return DBNull.Value;

            return value;
        }

        private Object GetValue(DateTime? value)
        {
            if (value == null || !value.HasValue)
                return DBNull.Value;

            return value.Value;
        }

        private Object GetValue(TimeSpan? value)
        {
            if (value == null || !value.HasValue)
                return DBNull.Value;

            // Returns an Int64 tick count so the value fits the DurationTicks column.
            return value.Value.Ticks;
        }
    }
}
