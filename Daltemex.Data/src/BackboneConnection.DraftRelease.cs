using System;
using System.Text.RegularExpressions;

namespace Daltemex.Data
{
    public partial class BackboneConnection
    {
        /// <summary>
        /// The locator of the draft copy of a workspace item: its path with the workspace's "Release" folder turned into
        /// "Draft" (case ignored); a path in no release folder comes back as it is.
        /// </summary>
        public string GetDraftLocator(string locator)
        {
            return SwapWorkspaceFolder(locator, "Release", "Draft");
        }

        /// <summary>The locator of the released copy of a workspace item: "Draft" turned into "Release".</summary>
        public string GetReleaseLocator(string locator)
        {
            return SwapWorkspaceFolder(locator, "Draft", "Release");
        }

        private static string SwapWorkspaceFolder(string locator, string from, string to)
        {
            if (string.IsNullOrEmpty(locator))
            {
                return locator;
            }
            return Regex.Replace(locator, @"\|" + from + @"\|", "|" + to + "|", RegexOptions.IgnoreCase);
        }
    }
}
