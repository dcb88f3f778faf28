/*
 * Opens an installer package read-only and runs a one-parameter query for the Value column of the
 * Property table. It then fetches the first row and copies its string out, returning empty as soon
 * as any step fails. The finally block closes every handle that was obtained, whichever step
 * stopped the chain.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Daltemex.Studio.Upgrade
{
    /// <summary>Reads a property of a Windows Installer package's Property table (through msi.dll).</summary>
    internal static class MSIPropertyReader
    {
        private const int MSIDBOPEN_READONLY = 0;
        private const int ERROR_SUCCESS = 0;

        /// <summary>The property's value; empty when the package or the property cannot be read.</summary>
        public static string GetMsiProperty(string msiPath, string property)
        {
            IntPtr database = IntPtr.Zero;
            IntPtr view = IntPtr.Zero;
            IntPtr record = IntPtr.Zero;
            IntPtr parameters = IntPtr.Zero;
            try
            {
                // The || chain runs each step only while the steps before it returned
                // ERROR_SUCCESS. Because parameters is assigned inside the condition, finally can
                // still close it. The property name is bound to the ? marker as record field 1
                // instead of being put into the query text, and a property missing from the table
                // makes MsiViewFetch fail, which gives empty.
                if (MsiOpenDatabase(msiPath, new IntPtr(MSIDBOPEN_READONLY), out database) != ERROR_SUCCESS
                    || MsiDatabaseOpenView(database, "SELECT `Value` FROM `Property` WHERE `Property` = ?", out view) != ERROR_SUCCESS
                    || (parameters = MsiCreateRecord(1)) == IntPtr.Zero
                    || MsiRecordSetString(parameters, 1, property) != ERROR_SUCCESS
                    || MsiViewExecute(view, parameters) != ERROR_SUCCESS
                    || MsiViewFetch(view, out record) != ERROR_SUCCESS)
                {
                    return string.Empty;
                }
                // length goes in as the buffer's capacity in characters. A longer value makes
                // MsiRecordGetString return something other than ERROR_SUCCESS, so the method
                // gives empty rather than a cut value.
                int length = 256;
                var value = new StringBuilder(length);
                return MsiRecordGetString(record, 1, value, ref length) == ERROR_SUCCESS ? value.ToString() : string.Empty;
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                // No Windows Installer on this system.
                return string.Empty;
            }
            finally
            {
                // Closes the handles in reverse order of opening, record first and database last,
                // and skips any handle that was never obtained.
                foreach (var handle in new[] { record, parameters, view, database })
                {
                    if (handle != IntPtr.Zero)
                    {
                        MsiCloseHandle(handle);
                    }
                }
            }
        }

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiOpenDatabase(string databasePath, IntPtr persist, out IntPtr database);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiDatabaseOpenView(IntPtr database, string query, out IntPtr view);

        [DllImport("msi.dll")]
        private static extern IntPtr MsiCreateRecord(int fields);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiRecordSetString(IntPtr record, int field, string value);

        [DllImport("msi.dll")]
        private static extern int MsiViewExecute(IntPtr view, IntPtr record);

        [DllImport("msi.dll")]
        private static extern int MsiViewFetch(IntPtr view, out IntPtr record);

        [DllImport("msi.dll", CharSet = CharSet.Unicode)]
        private static extern int MsiRecordGetString(IntPtr record, int field, StringBuilder value, ref int length);

        [DllImport("msi.dll")]
        private static extern int MsiCloseHandle(IntPtr handle);
    }
}
