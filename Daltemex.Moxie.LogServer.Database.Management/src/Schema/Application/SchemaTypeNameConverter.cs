/*
 * Translates in both directions between the display names of the four log database schemas and
 * DatabaseSchemaType values. Both directions use one case-insensitive map that is built when the
 * class is first used.
 */
using System;
using System.Collections.Generic;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Configuration.SqlClient;
using Daltemex.Moxie.LogServer.Database.Management.Diagnostics;
using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;
using Daltemex.Moxie.LogServer.Database.Management.Versioning.SqlClient;

namespace Daltemex.Moxie.LogServer.Database.Management.Schema.Application
{
    /// <summary>
    /// Maps display names to schema types; both directions compare names case-insensitively.
    /// </summary>
    public static class SchemaTypeNameConverter
    {
        public const string StatusSchemaName = @"Daltemex Log Status";
        public const string Stage1SchemaName = @"Daltemex Log Stage 1";
        public const string Stage2SchemaName = @"Daltemex Log Stage 2";
        public const string LogSchemaName = @"Daltemex Log Normalized Schema";
        /// <summary>
        /// Built once during type initialization. Each type appears under exactly one name, so in
        /// GetSchemaName the first match is the only match.
        /// </summary>
        private static Dictionary<string, DatabaseSchemaType> _InternalMap = BuildMap();

        private static Dictionary<string, DatabaseSchemaType> BuildMap()
        {
            return new Dictionary<string, DatabaseSchemaType>(StringComparer.OrdinalIgnoreCase)
            {
                {StatusSchemaName,DatabaseSchemaType.DaltemexLogStatus},
                {Stage1SchemaName,DatabaseSchemaType.DaltemexLogStage1},
                {Stage2SchemaName,DatabaseSchemaType.DaltemexLogStage2},
                {LogSchemaName,DatabaseSchemaType.DaltemexLog},
            };
        }

        /// <summary>
        /// Returns null for a schema type with no display name, including None.
        /// </summary>
        public static string GetSchemaName(DatabaseSchemaType schemaType)
        {
            // A linear scan of the four entries, since the map is keyed by name and not by type.
            foreach (var kvp in _InternalMap)
            {
                if (kvp.Value == schemaType)
                {
                    return kvp.Key;
                }
            }
            return null;
        }

        /// <summary>
        /// A null or unknown name returns None rather than throwing; callers must check for it.
        /// </summary>
        public static DatabaseSchemaType GetSchemaType(string schemaName)
        {
            foreach (var kvp in _InternalMap)
            {
                // String.Compare orders null before any string, so a null name matches no key.
                // Example: "daltemex log stage 1" matches Stage1SchemaName and returns
                // DaltemexLogStage1.
                if (String.Compare(schemaName, kvp.Key, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return kvp.Value;
                }
            }

            return DatabaseSchemaType.None;

        }

    }

}
