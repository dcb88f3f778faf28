/*
 * Reads, adds and deletes icon signatures (extension, byte length and CRC) in a SQL Server CE
 * database. Each public method builds a text command from SystemIconSignatureSql and runs it on a
 * connection from SqlWrapper.GetConnection for the injected connection string. Each method's
 * errors are logged with the method and its input, then rethrown. The two injected dependencies
 * are the only state the methods share.
 */
using System;
using System.Data;
using System.Reflection;
using Daltemex.QuickLink.ConnectionStrings;
using Daltemex.QuickLink.DataAccess.ConnectionProvider;
using Daltemex.QuickLink.DataObjects;
using Daltemex.QuickLink.Logging.Interfaces;
using Daltemex.QuickLink.Thumbnail.SqlServerCE.LocalResources;
using System.Data.SqlServerCe;

namespace Daltemex.QuickLink.Thumbnail.SqlServerCE
{
    public class SystemIconSignatureRepository : ISystemIconSignatureRepository
    {
        #region Constructor & Private Variables

        private ILogService _logService;
        private IQuickLinkConnectionString _connectionString;

        public SystemIconSignatureRepository(ILogService logService,
            IQuickLinkConnectionString connectionString)
        {
            // The connection string is checked first, so if both arguments are null the exception
            // names connectionString.
            if (connectionString == null)
            {
                throw new ArgumentNullException("connectionString");
            }
            if (logService == null)
            {
                throw new ArgumentNullException("logService");
            }
            _logService = logService;
            _connectionString = connectionString;
        }

        #endregion

        #region ISystemIconSignatureRepository Methods
        public SystemIconSignature GetIconSignature(string iconExtension)
        {
            // An empty extension is rejected too, and is reported as an ArgumentNullException.
            if (string.IsNullOrEmpty(iconExtension))
            {
                throw new ArgumentNullException("iconExtension");
            }

            try
            {
                SystemIconSignature ret = null;
                using (var cmd = new SqlCeCommand(SystemIconSignatureSql.GetIconSignature, SqlWrapper.GetConnection(_connectionString)))
                {
                    cmd.Parameters.AddWithValue("@Extension", iconExtension);
                    cmd.CommandType = CommandType.Text;
                    SqlCeDataReader dr = cmd.ExecuteReader();
                    // Each row overwrites the same object, so if several rows match, the last one
                    // read wins. With no rows, ret stays null and the caller gets null.
                    while (dr.Read())
                    {
                        if (ret == null)
                        {
                            ret = new SystemIconSignature();
                        }
                        ret.Extension = Convert.ToString(dr["Extension"]);
                        ret.ByteLength = Convert.ToInt32(dr["ByteLength"]);
                        // The CRC is read back as a string, whatever the column type.
                        ret.Crc = Convert.ToString(dr["CRC"]);
                    }
                }
                return ret;
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), iconExtension);
                // The bare throw rethrows the original exception, keeping its stack trace for
                // callers after logging.
                throw;
            }
        }

        public bool CreateIconSignature(SystemIconSignature iconSignature)
        {
            if (iconSignature == null)
            {
                throw new ArgumentNullException("iconSignature");
            }

            try
            {
                using (var cmd = new SqlCeCommand(SystemIconSignatureSql.CreateIconSignature, SqlWrapper.GetConnection(_connectionString)))
                {
                    // The properties are passed as they are, without checks, so a null Extension
                    // or Crc is left for the database to handle.
                    cmd.Parameters.AddWithValue("@Extension", iconSignature.Extension);
                    cmd.Parameters.AddWithValue("@ByteLength", iconSignature.ByteLength);
                    cmd.Parameters.AddWithValue("@CRC", iconSignature.Crc);
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                // True is returned only after ExecuteNonQuery succeeds; any failure throws
                // instead, so this method never returns false.
                return true;
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod(), iconSignature);
                throw;
            }
        }

        public bool RemoveAllIconSignature()
        {
            try
            {
                // The command takes no parameters and deletes whatever rows the
                // RemoveAllIconSignature SQL selects.
                using (var cmd = new SqlCeCommand(SystemIconSignatureSql.RemoveAllIconSignature, SqlWrapper.GetConnection(_connectionString)))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.ExecuteNonQuery();
                }
                return true;
            }
            catch (Exception exception)
            {
                _logService.LogError(exception, MethodBase.GetCurrentMethod());
                throw;
            }
        }

        #endregion
    }
}
