using System;
using System.Linq;

// ReSharper disable once CheckNamespace
namespace Daltemex.Moxie.LogServer.FileSystem
{
    /// <summary>
    /// Utility class used to ensure that filenames are parsed according to moxie specifications.
    /// </summary>
    [Obsolete("This class does what some other class in common does., this should be replaced by the StatusConverter class")]
    public static class FileNameUtil
    {
        /// <summary>
        /// Attempts to extract an indexable GUID from the filename, which may be preceded by a single-character prefix.
        /// </summary>
        /// <param name="fileName">The filename to extract the GUID from</param>
        /// <param name="guid">The GUID that was extracted from the filename, an empty GUID if failed.</param>
        /// <param name="prefix">The prefix from the original filename.  <c>?</c> if failed or if there is no prefix.</param>
        /// <returns><c>True</c> if the guid was able to be extracted, <c>false</c> if otherwise.</returns>
        public static bool TryExtractGuidFromFileName(string fileName, out Guid guid, out char prefix)
        {
            //Init out params with defaults
            guid = new Guid(new byte[16]);
            prefix = '?';

            // On failure the out values are the empty GUID and '?'.
            if (string.IsNullOrEmpty(fileName))
            {
                //nothing to see here, move along.
                return false;
            }
            //if someone put it in the syntax that we want, before, let's use it ;)
            if (Guid.TryParse(fileName, out guid))
            {
                return true;
            }

            //Prefix let's us know the queue that the file should reside in
            var guidstring = new string(fileName.Skip(1).ToArray());
            if (Guid.TryParse(guidstring, out guid))
            {
                prefix = fileName[0];
                return true;
            }

            return false;
        }
    }
}
