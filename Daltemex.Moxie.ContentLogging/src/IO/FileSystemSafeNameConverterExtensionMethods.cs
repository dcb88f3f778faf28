/*
 * Turns a forest, domain and computer name into folder-safe names, or back into the original
 * names, by passing each one through the converter in that fixed order. Each method stops at the
 * first name that fails. It then sets all three outputs to null and returns false with an error
 * list that starts with a message naming the failed part, followed by the converter's own errors.
 * On success every output holds its converted name and errors is null.
 */
namespace Daltemex.Moxie.ContentLogging.IO
{
    using System;
    using System.Linq;

    public static class FileSystemSafeNameConverterExtensionMethods
    {
        /// <summary>
        /// Example: if forest and domain convert but the computer name fails, safeForest and
        /// safeDomain are set back to null, so a caller never receives a partial set, and errors
        /// begins with "Error getting safe computer name."
        /// </summary>
        public static bool TryGetSafeActiveDirectoryFolderNames( this FileSystemSafeNameConverter converter, string forest, out string safeForest, string domain, out string safeDomain, string computerName, out string safeComputerName, out string[] errors )
        {
            if( converter == null )
            {
                throw new ArgumentNullException( "converter" );
            }

            string[] conversionErrors = null;

            // The converter's error array is appended after the leading message, so the first
            // entry of errors always says which of the three names failed.
            if( !converter.TryGetSafeFolderName( forest, out safeForest, out conversionErrors ) )
            {
                errors = new string[] { "Error getting safe forest name." }
                            .Concat( conversionErrors )
                            .ToArray();

                safeForest = null;
                safeDomain = null;
                safeComputerName = null;

                return false;
            }

            if( !converter.TryGetSafeFolderName( domain, out safeDomain, out conversionErrors ) )
            {
                errors = new string[] { "Error getting safe domain name." }
                            .Concat( conversionErrors )
                            .ToArray();

                safeForest = null;
                safeDomain = null;
                safeComputerName = null;

                return false;
            }

            if( !converter.TryGetSafeFolderName( computerName, out safeComputerName, out conversionErrors ) )
            {
                errors = new string[] { "Error getting safe computer name." }
                            .Concat( conversionErrors )
                            .ToArray();

                safeForest = null;
                safeDomain = null;
                safeComputerName = null;

                return false;
            }

            // Reached only when all three conversions succeeded.
            errors = null;

            return true;
        }

        /// <summary>
        /// Mirrors the method above using TryGetOriginalFolderName, with the same order, the same
        /// stop at the first failure and the same null clearing; a null converter throws rather
        /// than returning false.
        /// </summary>
        public static bool TryGetOriginalActiveDirectoryFolderNames( this FileSystemSafeNameConverter converter, string safeForest, out string originalForest, string safeDomain, out string originalDomain, string safeComputerName, out string originalComputerName, out string[] errors )
        {
            if( converter == null )
            {
                throw new ArgumentNullException( "converter" );
            }

            string[] conversionErrors = null;

            if( !converter.TryGetOriginalFolderName( safeForest, out originalForest, out conversionErrors ) )
            {
                errors = new string[] { "Error getting original forest name." }
                            .Concat( conversionErrors )
                            .ToArray();

                originalForest = null;
                originalDomain = null;
                originalComputerName = null;

                return false;
            }

            if( !converter.TryGetOriginalFolderName( safeDomain, out originalDomain, out conversionErrors ) )
            {
                errors = new string[] { "Error getting original domain name." }
                            .Concat( conversionErrors )
                            .ToArray();

                originalForest = null;
                originalDomain = null;
                originalComputerName = null;

                return false;
            }

            if( !converter.TryGetOriginalFolderName( safeComputerName, out originalComputerName, out conversionErrors ) )
            {
                errors = new string[] { "Error getting original computer name." }
                            .Concat( conversionErrors )
                            .ToArray();

                originalForest = null;
                originalDomain = null;
                originalComputerName = null;

                return false;
            }

            errors = null;

            return true;
        }
    }
}
