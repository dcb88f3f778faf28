using System;
using System.Globalization;
using System.IO;
using System.Reflection;

namespace Daltemex.Moxie.LogServer.Database.Management.Schema
{
    /// <summary>
    ///     A simple class for reading embedded resources from the current assembly
    /// </summary>
    internal class EmbeddedResourceReader
    {
        /// <summary>
        /// Held for the reader's lifetime. GetExecutingAssembly is the assembly that contains this
        /// code, so resources are looked up in this tool's assembly, never in the caller's.
        /// </summary>
        private readonly Assembly _Assembly;

        /// <summary>
        ///     Creates a new instance of the <see cref="EmbeddedResourceReader" /> class
        /// </summary>
        public EmbeddedResourceReader()
        {
            _Assembly = Assembly.GetExecutingAssembly();
        }

        /// <summary>
        ///     Gets the contents of an embedded resource
        ///     <param name="path">The path to the embedded resource to load</param>
        /// </summary>
        /// <returns>The string contents of the embedded resource</returns>
        /// <exception cref="ArgumentNullException">Thrown if the path parameter is null</exception>
        /// <exception cref="ArgumentException">Thrown if the path parameter is white space</exception>
        /// <exception cref="EmbeddedResourceNotFoundException">Thrown if the path cannot be found</exception>
        public string GetResourceContents(string path)
        {
            // The null test comes first so that null raises ArgumentNullException rather than the
            // ArgumentException below.
            if (path == null)
            {
                throw new ArgumentNullException("path");
            }

            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("Empty or whitespace", "path");
            }

            string contents = null;
            // GetManifestResourceStream returns null, not an exception, when no resource has this
            // exact, case-sensitive manifest name.
            using (Stream stm = _Assembly.GetManifestResourceStream(path))
            {
                if (stm == null)
                {
                    string message =
                        string.Format(
                            CultureInfo.InvariantCulture,
                            "Embedded resource not found at path '{0}'",
                            path);

                    throw new EmbeddedResourceNotFoundException(message);
                }

                // StreamReader detects a byte order mark and otherwise reads as UTF-8. An empty
                // resource yields an empty string, so null is never returned.
                using (StreamReader reader = new StreamReader(stm))
                {
                    contents = reader.ReadToEnd();
                }
            }

            return contents;
        }
    }
}
