namespace Daltemex.Moxie.LogServer.Database.Management.Naming
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Text.RegularExpressions;

    using Daltemex.Moxie.ContentLogging.Configuration.Validation;

    /// <summary>
    /// Validates Moxie LogServer database name
    /// </summary>
    public static class DatabaseNameValidator
    {
        /// <summary>
        /// Database names have a maximum number of characters limit.
        /// </summary>
        public const int MaximumDatabaseNameLength = 123;

        /// <summary>
        /// Database Name must start with a letter or underscore and subsequent characters can be
        /// letters, numbers, underscore, dollar sign or number sign.
        /// </summary>
        public const string DatabaseNamePrefixPattern = "^[A-Za-z_][A-Za-z0-9_$#]*$";

        /// <summary>
        /// Verifies the database name.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        public static bool VerifyDatabaseName(string databaseName)
        {
            // Any failure yields false and its reason is discarded; use the overload with
            // invalidReasons to get it.
            bool isSucceed = false;
            try
            {
                isSucceed = VerifyDatabaseNameInternal(databaseName);
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                isSucceed = false;
            }
            return isSucceed;
        }

        /// <summary>
        /// Verifies the database name.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        /// <param name="invalidReasons">The invalid reasons.</param>
        public static bool VerifyDatabaseName(string databaseName, out string[] invalidReasons)
        {
            // Stays null on success rather than becoming an empty array.
            invalidReasons = null;
            bool isSucceed = false;
            try
            {
                isSucceed = VerifyDatabaseNameInternal(databaseName);
            }
            catch (Exception exception)
            {
                if (exception is OutOfMemoryException)
                {
                    throw;
                }
                // Holds the single message of the first failed check.
                invalidReasons = new string[] { exception.Message };
                isSucceed = false;
            }
            return isSucceed;
        }

        /// <summary>
        /// Verifies the database name.
        /// </summary>
        /// <param name="databaseName">Name of the database.</param>
        private static bool VerifyDatabaseNameInternal(string databaseName)
        {
            // Null throws here and is reported as a failure by the public overloads.
            if (databaseName == null)
            {
                throw new ArgumentNullException(nameof(databaseName));
            }

            // The pattern requires at least one character, so an empty name fails here; a leading
            // digit or $ also fails.
            if (!Regex.IsMatch(databaseName, DatabaseNamePrefixPattern))
            {
                throw new ArgumentException(databaseName
                    + " is an invalid. Database Name must start with a letter or underscore"
                    + " and subsequent characters can be letters, numbers, underscore, dollar sign or number sign.");
            }

            // Length is checked only after the pattern, so a 124-character name made of valid
            // characters fails here.
            if (databaseName.Length > MaximumDatabaseNameLength)
            {
                throw new ArgumentException("The database name '" + databaseName + "' is longer than 123 characters.");
            }

            return true;
        }
    }
}
