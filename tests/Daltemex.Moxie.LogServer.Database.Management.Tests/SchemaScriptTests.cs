/*
 * Checks the SQL scripts the schema appliers would send, with no server involved: the
 * clean-install script for each schema and version, the upgrade script for each version pair, and
 * the database-name check. The script builders are private, so Call invokes them by reflection.
 * The version enums are resolved by name through Version.
 * AssertCreatesEveryObjectTheValidatorChecks compares each create script with the validator's
 * object list for the same version, so a script and the list it is validated against cannot drift
 * apart unnoticed.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Daltemex.Moxie.LogServer.Database.Management.Naming;
using Daltemex.Moxie.LogServer.Database.Management.Schema;
using Daltemex.Moxie.LogServer.Database.Management.Schema.Application;
using Daltemex.Moxie.LogServer.Database.Management.Schema.Validation;
using Xunit;

// SQL Server does not run here: the tests stop at the scripts the schema appliers would send.
// The appliers choose their scripts in private members; these are reached by reflection.
public class SchemaScriptTests
{
    /// <summary>
    /// The library assembly, where the version enums and the validation list classes are looked up
    /// by their full names under Ns.
    /// </summary>
    private static readonly Assembly Lib = typeof(SchemaApplier).Assembly;
    /// <summary>
    /// Namespace prefix. Version appends an enum name to it, e.g. Ns + "StatusSchemaVersion", and
    /// Objects appends "Validation." plus a list class name.
    /// </summary>
    private const string Ns = "Daltemex.Moxie.LogServer.Database.Management.Schema.";

    /// <summary>
    /// Passing true to GetType makes an unknown enum type throw instead of returning null, and
    /// Enum.Parse throws on an unknown member, so a renamed version fails the test at once.
    /// </summary>
    private static object Version(string enumType, string member) => Enum.Parse(Lib.GetType(Ns + enumType, true), member);

    /// <summary>
    /// Searches both static and instance non-public methods by name. The instance is null for the
    /// static GetCleanScript and an applier object for GetUpgradeScriptScript.
    /// </summary>
    private static string Call(Type type, object instance, string method, params object[] args)
    {
        try
        {
            return (string)type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance).Invoke(instance, args);
        }
        catch (TargetInvocationException ex)
        {
            // Rethrows the applier's own exception so Assert.Throws<ArgumentException> sees it,
            // not the TargetInvocationException that reflection wraps it in.
            throw ex.InnerException;
        }
    }

    /// <summary>
    /// Calls the static GetObjectList of a validation list class with an object type and a version,
    /// and returns the object names the validator expects for that pair.
    /// </summary>
    private static string[] Objects(string listClass, SqlObjectType type, object version) =>
        (string[])Lib.GetType(Ns + "Validation." + listClass, true).GetMethod("GetObjectList").Invoke(null, new[] { type, version });

    private static void AssertCreatesEveryObjectTheValidatorChecks(string script, string listClass, object version, DatabaseSchemaType schemaType)
    {
        foreach (SqlObjectType type in Enum.GetValues(typeof(SqlObjectType)))
        {
            // Table, View and StoredProcedure get their own keywords; any other object type falls
            // through to FUNCTION.
            var keyword = type == SqlObjectType.Table ? "TABLE" : type == SqlObjectType.View ? "VIEW" : type == SqlObjectType.StoredProcedure ? "PROCEDURE" : "FUNCTION";
            foreach (var name in Objects(listClass, type, version))
                Assert.Contains("CREATE " + keyword + " [dbo].[" + name + "]", script);
        }
        // The schema name comes from the same converter the code uses, so a script written for the
        // wrong schema type fails here.
        Assert.Contains("SET @schemaName = N'" + SchemaTypeNameConverter.GetSchemaName(schemaType) + "';", script);
        // Split as the appliers split: a procedure, view or function must open its batch.
        foreach (var batch in Regex.Split(script + "\r\n", "^GO\\s", RegexOptions.Multiline).Where(b => !string.IsNullOrWhiteSpace(b)))
        {
            // The appended newline lets a final GO line match ^GO\s. Comment lines are then
            // removed, so a header comment above CREATE PROCEDURE is not counted as code in front
            // of it.
            var code = string.Join("\n", batch.Split('\n').Where(l => !l.TrimStart().StartsWith("--")));
            // Only the first CREATE of the three kinds is found in each batch; batches with only
            // tables or plain statements pass untouched.
            var create = Regex.Match(code, @"CREATE (PROCEDURE|VIEW|FUNCTION)");
            // After Trim, nothing may come before the match. For example, "SET NOCOUNT ON\nCREATE
            // PROCEDURE ..." fails and reports the whole batch.
            if (create.Success) Assert.True(code.Trim().StartsWith(create.Value), batch);
        }
    }

    /// <summary>
    /// The status, log and stage 2 scripts are checked at 708, while stage 1 is checked at 610.
    /// Each must create everything its validator lists for that version.
    /// </summary>
    [Fact]
    public void FreshDatabasesGetThe708CreateScriptsHoldingEveryCheckedObject()
    {
        var status = Call(typeof(StatusSchemaApplier), null, "GetCleanScript", Version("StatusSchemaVersion", "DaltemexLog708StatusRtm"));
        AssertCreatesEveryObjectTheValidatorChecks(status, "StatusSchemaObjects", Version("StatusSchemaVersion", "DaltemexLog708StatusRtm"), DatabaseSchemaType.DaltemexLogStatus);

        var log = Call(typeof(LogSchemaApplier), null, "GetCleanScript", Version("LogSchemaVersion", "DaltemexLog708Rtm"));
        AssertCreatesEveryObjectTheValidatorChecks(log, "LogSchemaObjects", Version("LogSchemaVersion", "DaltemexLog708Rtm"), DatabaseSchemaType.DaltemexLog);
        // The log script names the stage 2 database through a {Stage2DatabaseName} placeholder
        // rather than a fixed name; stage 2 does the same for stage 1.
        Assert.Contains("[{Stage2DatabaseName}].[dbo].[FlatLog]", log);

        var stage2 = Call(typeof(Stage2SchemaApplier), null, "GetCleanScript", Version("StageSchemaVersion", "DaltemexLog708Stage2Rtm"));
        AssertCreatesEveryObjectTheValidatorChecks(stage2, "Stage2SchemaObjects", Version("StageSchemaVersion", "DaltemexLog708Stage2Rtm"), DatabaseSchemaType.DaltemexLogStage2);
        Assert.Contains("[{Stage1DatabaseName}].[dbo].[FlatLog]", stage2);

        var stage1 = Call(typeof(Stage1SchemaApplier), null, "GetCleanScript", Version("StageSchemaVersion", "DaltemexLog610Stage1Rtm"));
        AssertCreatesEveryObjectTheValidatorChecks(stage1, "Stage1SchemaObjects", Version("StageSchemaVersion", "DaltemexLog610Stage1Rtm"), DatabaseSchemaType.DaltemexLogStage1);
        // The bulk writer copies its DataTable into FlatLog by column name.
        foreach (var column in new[] { "Guid", "LogTypeName", "IncidentDateTimeUTC", "DurationTicks", "SourceHash", "DynamicValueXML", "ItemMetaDataHash" })
            Assert.Contains("[" + column + "]", stage1);
    }

    /// <summary>
    /// The 610 scripts must lack the objects added later, and 609 has no clean script at all, so
    /// asking for it throws ArgumentException.
    /// </summary>
    [Fact]
    public void OlderCreateScriptsMatchTheirOwnObjectLists()
    {
        var status610 = Call(typeof(StatusSchemaApplier), null, "GetCleanScript", Version("StatusSchemaVersion", "DaltemexLog610StatusRtm"));
        AssertCreatesEveryObjectTheValidatorChecks(status610, "StatusSchemaObjects", Version("StatusSchemaVersion", "DaltemexLog610StatusRtm"), DatabaseSchemaType.DaltemexLogStatus);
        Assert.DoesNotContain("ContentLogStatusArchive", status610);

        var log610 = Call(typeof(LogSchemaApplier), null, "GetCleanScript", Version("LogSchemaVersion", "DaltemexLog610Rtm"));
        AssertCreatesEveryObjectTheValidatorChecks(log610, "LogSchemaObjects", Version("LogSchemaVersion", "DaltemexLog610Rtm"), DatabaseSchemaType.DaltemexLog);
        Assert.DoesNotContain("p_MoveLogsFromStage2", log610);

        Assert.Throws<ArgumentException>(() => Call(typeof(LogSchemaApplier), null, "GetCleanScript", Version("LogSchemaVersion", "DaltemexLog609Rtm")));
    }

    /// <summary>
    /// An upgrade script covers one adjacent pair only: 610 to 611 adds ContentLogStatusArchive,
    /// and 611 to 708 adds the purge procedure. Skipping from 610 straight to 708 throws instead of
    /// chaining the two.
    /// </summary>
    [Fact]
    public void UpgradesPickTheScriptForTheirVersionPairOnly()
    {
        var status = new StatusSchemaApplier();
        var s610 = Version("StatusSchemaVersion", "DaltemexLog610StatusRtm");
        var s611 = Version("StatusSchemaVersion", "DaltemexLog611StatusRtm");
        var s708 = Version("StatusSchemaVersion", "DaltemexLog708StatusRtm");
        Assert.Contains("CREATE TABLE [dbo].[ContentLogStatusArchive]", Call(typeof(StatusSchemaApplier), status, "GetUpgradeScriptScript", s610, s611));
        Assert.Contains("CREATE PROCEDURE [dbo].[p_Purge10000ContentLogStatusArchive]", Call(typeof(StatusSchemaApplier), status, "GetUpgradeScriptScript", s611, s708));
        Assert.Throws<ArgumentException>(() => Call(typeof(StatusSchemaApplier), status, "GetUpgradeScriptScript", s610, s708));

        // The log applier is built with the stage 2 database name. Its 610 to 611 upgrade must
        // create every stored procedure that the 708 list has and the 610 list lacks.
        var log = new LogSchemaApplier("MoxieStage2");
        var upgrade = Call(typeof(LogSchemaApplier), log, "GetUpgradeScriptScript", Version("LogSchemaVersion", "DaltemexLog610Rtm"), Version("LogSchemaVersion", "DaltemexLog611Rtm"));
        foreach (var name in Objects("LogSchemaObjects", SqlObjectType.StoredProcedure, Version("LogSchemaVersion", "DaltemexLog708Rtm"))
                     .Except(Objects("LogSchemaObjects", SqlObjectType.StoredProcedure, Version("LogSchemaVersion", "DaltemexLog610Rtm"))))
            Assert.Contains("CREATE PROCEDURE [dbo].[" + name + "]", upgrade);
    }

    /// <summary>
    /// 123 characters pass and 124 fail with exactly one reason. A leading digit fails the pattern
    /// with its own message, and null is rejected rather than thrown on.
    /// </summary>
    [Fact]
    public void DatabaseNamesFollowThePatternThenTheLengthLimit()
    {
        Assert.True(DatabaseNameValidator.VerifyDatabaseName("_Moxie$Log#2"));
        Assert.True(DatabaseNameValidator.VerifyDatabaseName(new string('a', 123)));
        Assert.False(DatabaseNameValidator.VerifyDatabaseName(new string('a', 124), out var reasons));
        Assert.Single(reasons);
        Assert.False(DatabaseNameValidator.VerifyDatabaseName("1logs", out reasons));
        Assert.Contains("must start with a letter or underscore", reasons.Single());
        Assert.False(DatabaseNameValidator.VerifyDatabaseName(null));
    }
}
