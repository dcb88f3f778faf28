using System;
using System.Text.RegularExpressions;

namespace Daltemex.Moxie.LogServer.Database.Management.Naming
{
    /// <summary>
    /// Used to perform validation on a proposed database name.
    /// </summary>
    public static class DatabaseNameValidator
    {
        /// <summary>
        /// Pattern that a valid database name must match.
        /// </summary>
        public const string DatabaseNamePrefixPattern = "^[A-Za-z_][A-Za-z0-9_$#]*$";

        /// <summary>
        /// Maximum length of a database name.
        /// 123-characters is technically the maximum since there is a prefix pattern created when the database is instantiated to select the archived logs and archived metadata.
        /// This is declared as a public constant for use in determining real-time database size.
        /// </summary>
        public const int MaximumDatabaseNameLength = 123;

        /// <summary>
        /// Verifies a database name.
        /// </summary>
        /// <param name="databaseName">The name to verify.</param>
        /// <returns>True if the name is valid, otherwise false.</returns>
        public static bool VerifyDatabaseName(string databaseName)
        {
            // Starts as false, so an unexpected exception means the name is invalid.
            bool result = false;

            try
            {
                // Every rejection reason comes back as an exception; only OutOfMemoryException
                // gets past this method.
                result = VerifyDatabaseNameInternal(databaseName);
            }
            catch (Exception ex)
            {
                // Out of memory is rethrown instead of being reported as an invalid name.
                if (ex is OutOfMemoryException)
                    throw;

                result = false;
            }

            return result;
        }

        /// <summary>
        /// Verifies a database name.
        /// </summary>
        /// <param name="databaseName">The name to verify.</param>
        /// <param name="invalidReasons">An array containing the reasons why the name is invalid or null if the name is valid. Never returns an empty array.</param>
        /// <returns>A value indicating the validity of the name. Will return true if no exception is thrown and false if otherwise.</returns>
        public static bool VerifyDatabaseName(string databaseName, out string[] invalidReasons)
        {
            // Stays null when the name is valid; when it is not, it holds exactly one reason, so
            // it is never an empty array.
            invalidReasons = null;
            bool result = false;

            try
            {
                result = VerifyDatabaseNameInternal(databaseName);
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                    throw;

                // The exception message becomes the only reason, for example the text about the
                // 123-character limit.
                invalidReasons = new[] { ex.Message };
                result = false;
            }

            return result;
        }

        private static bool VerifyDatabaseNameInternal(string databaseName)
        {
            // A null name is rejected by throwing, which the public methods turn into false.
            if (databaseName == null)
            {
                throw new ArgumentNullException("databaseName");
            }

            // The pattern is checked before the length, so an over-long name that also has a bad
            // character reports the character problem.
            if (!Regex.IsMatch(databaseName, DatabaseNamePrefixPattern))
            {
                // Example: "1logs" fails because the first character must be a letter or
                // underscore; "logs$2" passes.
                throw new ArgumentException(databaseName + " is an invalid. Database Name must start with a letter or underscore and subsequent characters can be letters, numbers, underscore, dollar sign or number sign.");
            }

            // 123 characters are accepted and 124 are rejected; the empty string has already
            // failed the pattern.
            if (databaseName.Length > MaximumDatabaseNameLength)
                throw new ArgumentException("The database name '" + databaseName + "' is longer than 123 characters.");

            return true;
        }
    }
}
