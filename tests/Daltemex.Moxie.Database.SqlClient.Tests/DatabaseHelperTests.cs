/*
 * Checks the SQL client helpers and the value-range constants without a running server, using a
 * connection string that points at a loopback port where nothing answers. The tests cover command
 * creation, the open-state check, and the state Execute and ExecuteScalar leave when opening
 * fails. They also cover argument checks on a null connection and RenameTable's need for an
 * already open connection. Finally they confirm that the range constants match SqlDateTime and
 * SqlDecimal.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using Daltemex.Moxie.ContentLogging.Storage.Sql.Helpers.SqlClient;
using Daltemex.Moxie.Database.SqlClient;
using Xunit;

/// <summary>SQL Server does not run here: these tests cover what the helpers do before a server answers.</summary>
public class DatabaseHelperTests
{
    // Nothing listens on port 1 of this machine, so opening fails at once.
    private const string NoServer = "Data Source=127.0.0.1,1;Initial Catalog=LogServer;Connect Timeout=2;Pooling=false;User ID=t;Password=t";

    [Fact]
    public void GetCommandBindsSqlToTheConnection()
    {
        using (var connection = new SqlConnection(NoServer))
        {
            var command = DatabaseHelper.GetCommand("SELECT 1", connection);
            Assert.Equal("SELECT 1", command.CommandText);
            Assert.Same(connection, command.Connection);
            // The command carries no transaction and uses plain text.
            Assert.Null(command.Transaction);
            Assert.Equal(CommandType.Text, command.CommandType);
        }
    }

    [Fact]
    public void ClosedOrBrokenConnectionCountsAsNotOpen()
    {
        using (var connection = new SqlConnection(NoServer))
        {
            // A connection that was never opened reports false rather than throwing.
            Assert.False(DatabaseHelper.IsConnectionOpen(connection));
        }
    }

    [Fact]
    public void ExecuteOpensAClosedConnectionAndLeavesItClosed()
    {
        using (var connection = new SqlConnection(NoServer))
        {
            // The failed open surfaces as SqlException, and the connection is Closed afterwards
            // for both Execute and ExecuteScalar.
            Assert.Throws<SqlException>(() => DatabaseHelper.Execute("DELETE FROM Log", connection));
            Assert.Equal(ConnectionState.Closed, connection.State);
            Assert.Throws<SqlException>(() => DatabaseHelper.ExecuteScalar<int>("SELECT COUNT(*) FROM Log", connection));
            Assert.Equal(ConnectionState.Closed, connection.State);
        }
    }

    [Fact]
    public void HelpersRefuseAMissingConnection()
    {
        Assert.Throws<ArgumentNullException>(() => DatabaseHelper.Execute("SELECT 1", null));
        Assert.Throws<ArgumentNullException>(() => DatabaseHelper.TableExists("Log", null));
        Assert.Throws<ArgumentNullException>(() => DatabaseHelper.IsConnectionOpen(null));
    }

    [Fact]
    public void RenameNeedsAnOpenConnection()
    {
        // sp_rename runs without opening the connection itself.
        using (var connection = new SqlConnection(NoServer))
        {
            // ADO.NET throws InvalidOperationException for a command on a closed connection,
            // unlike the SqlException of a failed open, so the exception type shows that no
            // connection attempt was made.
            Assert.Throws<InvalidOperationException>(() => DatabaseHelper.RenameTable("Log", "Log_Old", connection));
        }
    }

    [Fact]
    public void ValueRangesMatchSqlServerDateTimeAndDecimal()
    {
        Assert.Equal(SqlDateTime.MinValue.Value, SqlClientValueRanges.DateTimeMinValue);
        Assert.Equal(SqlDateTime.MaxValue.Value, SqlClientValueRanges.DateTimeMaxValue);
        // A date one day below the minimum is rejected by SqlDateTime, so the minimum is the exact
        // lower bound.
        Assert.Throws<SqlTypeException>(() => new SqlDateTime(SqlClientValueRanges.DateTimeMinValue.AddDays(-1)));

        var max = new SqlDecimal(SqlClientValueRanges.DecimalMaxValue);
        // Precision 28 with scale 9 leaves 19 digits before the decimal point.
        Assert.Equal(28, max.Precision);
        Assert.Equal(9, max.Scale);
        // The decimal range is symmetric around zero.
        Assert.Equal(-SqlClientValueRanges.DecimalMaxValue, SqlClientValueRanges.DecimalMinValue);
    }
}
