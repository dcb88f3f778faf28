/*
 * Carries where a script runs (location, sheet, cell and script path) and turns a locator string
 * into a workspace path. GetWorspacePathFromString tokenizes the path and rebuilds a prefix from
 * the names of its first four tokens. It returns null when the input is null or empty, has four or
 * fewer tokens, or fails to parse.
 */
using System;
using System.Diagnostics;
using System.Text;

namespace Daltemex.Script.Execution
{
    public class ContextInformation
    {
        public string Location { get; set; }

        public string SheetName { get; set; }

        public string CellName { get; set; }

        public string ScriptPath { get; set; }

        public static string GetWorspacePathFromString(string path)
        {
            string workspace = null;

            try
            {
                if (!String.IsNullOrEmpty(path))
                {
                    Daltemex.Data.LocatorTokenCollection tokens = Daltemex.Data.LocatorTokenizer.Parse(path);

                    // A path must have more than four tokens. Exactly four yields null, even
                    // though four would fill the loop.
                    if (tokens.Count > 4)
                    {
                        StringBuilder sb = new StringBuilder();

                        // There is one leading bar, and then each name gets its own bar. Tokens A,
                        // B, C, D, E give "||A|B|C|D".
                        sb.Append("|");
                        for (int i = 0; i < 4; i++)
                        {
                            sb.Append("|");
                            sb.Append(tokens[i].Name);
                        }

                        workspace = sb.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Out-of-memory is rethrown. Any other failure is traced as an error and turns
                // into a null result.
                if (ex is OutOfMemoryException)
                    throw;

                Trace.TraceError("GetWorspacePathFromString {0}", ex);
            }

            return workspace;
        }
    }
}
