/*
 * Packs a log source's forest, domain and computer name into a file name prefix and unpacks it
 * again. TryConvert joins the three with a pipe, encodes the result through Base64Converter's
 * file-name-safe encoding, and prepends it to the original name with an underscore. TryDeconvert
 * splits at the first underscore, decodes the prefix and splits it back on the pipe. Both throw
 * for null or blank arguments, but report failures during conversion through a false return and an
 * errors array holding the exception message.
 */
using System;
using System.Globalization;
using Daltemex.Moxie.ContentLogging.Text;

namespace Daltemex.Moxie.ContentLogging.IO
{
    public class ActiveDirectoryFileNameConverter
    {
        /// <summary>
        /// Separates the three parts before encoding; a part that itself contains this character
        /// decodes into more than three pieces and makes TryDeconvert fail.
        /// </summary>
        public const string Delimiter = "|";

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "Daltemex.Moxie.ContentLogging.Text.Base64Converter.EncodeFileNameSafeString(System.String)")]
        public bool TryConvert(
            string originalFileName
            , string forest, string domain, string computerName
            , out string newFileName, out string[] errors)
        {
            if (originalFileName == null)
            {
                throw new ArgumentNullException("originalFileName");
            }

            if (string.IsNullOrWhiteSpace(originalFileName))
            {
                throw new ArgumentException("Empty or whitespace", "originalFileName");
            }

            if (forest == null)
            {
                throw new ArgumentNullException("forest");
            }

            if (string.IsNullOrWhiteSpace(forest))
            {
                throw new ArgumentException("Empty or whitespace", "forest");
            }

            if (domain == null)
            {
                throw new ArgumentNullException("domain");
            }

            if (string.IsNullOrWhiteSpace(domain))
            {
                throw new ArgumentException("Empty or whitespace", "domain");
            }

            if (computerName == null)
            {
                throw new ArgumentNullException("computerName");
            }

            if (string.IsNullOrWhiteSpace(computerName))
            {
                throw new ArgumentException("Empty or whitespace", "computerName");
            }

            try
            {
                // With forest "f1", domain "d1" and computer "pc1", this yields "f1|d1|pc1" before
                // encoding.
                string stringToEncode
                    = string.Format(
                        CultureInfo.InvariantCulture
                        , "{0}{3}{1}{3}{2}"
                        , forest, domain, computerName
                        , Delimiter);

                Base64Converter converter = new Base64Converter();

                string stringEncoded = converter.EncodeFileNameSafeString(stringToEncode);

                // The underscore is the split point TryDeconvert relies on; errors is an empty
                // array on success, not null.
                newFileName = stringEncoded + "_" + originalFileName;
                errors = new string[] { };
                return true;
            }
            catch (Exception ex)
            {
                newFileName = null;
                errors = new string[] { ex.Message };
                return false;
            }
        }

        public bool TryDeconvert(
            string fileName
            , out string forest, out string domain, out string computerName, out string originalFileName, out string[] errors)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException("Empty or whitespace", "fileName");
            }

            try
            {
                // Splitting into at most two pieces cuts only at the first underscore, so the
                // original name may contain underscores of its own: "E_my_log.txt" gives "E" and
                // "my_log.txt".
                string[] fileNameParts = fileName.Split(new char[] { '_' }, 2);
                if (fileNameParts.Length != 2)
                {
                    throw new ArgumentException("Must contain one underscore", "fileName");
                }

                string stringEncoded = fileNameParts[0];

                Base64Converter converter = new Base64Converter();

                string stringDecoded = converter.DecodeFileNameSafeString(stringEncoded);

                string[] separator = new string[] { Delimiter };
                string[] stringDecodedParts = stringDecoded.Split(separator, StringSplitOptions.None);

                // Exactly three parts are required; the ArgumentException thrown here is caught
                // below and returned as an error message, not propagated.
                if (stringDecodedParts.Length != 3)
                {
                    throw new ArgumentException("Decoded Base64 must contain 3 parts for Forest, Domain and Computer Name", "fileName");
                }

                forest = stringDecodedParts[0];
                domain = stringDecodedParts[1];
                computerName = stringDecodedParts[2];

                originalFileName = fileNameParts[1];
                errors = new string[] { };
                return true;
            }
            catch (Exception ex)
            {
                // Every out value is reset to null on failure, so callers never read partial
                // results.
                forest = null;
                domain = null;
                computerName = null;
                originalFileName = null;
                errors = new string[] { ex.Message };
                return false;
            }
        }
    }
}
