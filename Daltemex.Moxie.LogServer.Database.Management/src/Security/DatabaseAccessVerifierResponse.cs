namespace Daltemex.Moxie.LogServer.Database.Management.Security
{
    /// <summary>
    /// Only the two GoodTogo members mean the operation may proceed; every other member blocks it
    /// or reports a failure.
    /// </summary>
    public enum DatabaseAccessVerifierResponse
    {
        /// <summary>
        /// This is default value - e, probably something went amiss if you ever
        /// observe it.
        /// </summary>
        None,
        /// <summary>
        /// This code is set if the TryAscertainPermissionsForConfiguredSql()
        /// method was not called before one tries to access one of the other
        /// flag properties, like LacksDbCreationPermissions, or DbCreationNeededGoodTogo...
        /// </summary>
        NotAttempted,
        /// <summary>
        /// This code is set if the call to actually verify that given Db existed,
        /// TryAscertainPermissionsForConfiguredSql(), failed.  This can happen if name
        /// has invalid symbols, we are lacking right to probe given Db, or maybe for
        /// some other reason.
        /// </summary>
        ErrorVerifyingDbExistence,
        /// <summary>
        /// This code is set if attempt to connect to server failed.  This code 
        /// supersedes everything else!  I.e. when this code is set, there is NO way
        /// to retrieve any of the permissions that are used to tell whether or not 
        /// database-related actions were allowed.
        /// </summary>
        CouldNotConnectToServer,
        /// <summary>
        /// This code is set when ordeal participant and their effort to ascertain required
        /// permissions fails.
        /// </summary>
        ErrorAscertainingServerPermissions,
        /// <summary>
        /// This code is set when ordeal participant and their effort to ascertain required
        /// permissions fails.
        /// </summary>
        ErrorAscertainingDbPermissions,
        /// <summary>
        /// Indicates, plain and simple, that the check on Db creation permissions either
        /// has not passed, or has not been performed.
        /// </summary>
        LacksDbCreationPermissions,
        /// <summary>
        /// Indicates, plain and simple, that the check on Db update permissions either
        /// has not passed, or has not been performed.
        /// </summary>
        LacksDbUpdatePermissions,
        /// <summary>
        /// Signals that we are in a good shape: appropriate permissions are in
        /// place, in that necessary operation can be undertaken.
        /// </summary>
        DbCreationNeededGoodTogo,
        /// <summary>
        /// Signals that we are in as least okay shape as we have to be at
        /// time we have to perform required update.
        /// </summary>
        DbUpdateNeededGoodTogo,
        /// <summary>
        /// The SQL Server version is not one the log server supports (set by the configuration wizard's own check).
        /// </summary>
        SqlServerVersionNotSupported,
        /// <summary>
        /// The configuration wizard's state before its first check.
        /// </summary>
        DatabaseNamePrefix_Has_Extra_Underscore,
        // The names the configuration wizard gives the responses above.
        General_Error = ErrorAscertainingDbPermissions,
        General_ErrorSupportServerPermissions = ErrorAscertainingServerPermissions,
        NotReachable_RemoteServer_Or_Instance = CouldNotConnectToServer,
        CannotConnect_ToExistingDatabase = ErrorVerifyingDbExistence,
        no_CreationCapability_Missing = LacksDbCreationPermissions,
        no_UpdateCreate_Permissions_Missing = LacksDbUpdatePermissions,
        Does_not_exist_SQL_Server_DatabaseCreationNeeded = DbCreationNeededGoodTogo,
        Exists_SQL_Server_DatabaseCreationNeeded_But_All_Good = DbUpdateNeededGoodTogo
    }
}
