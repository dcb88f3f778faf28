namespace CustomBootstrapperShared
{
    /// <summary>
    /// The version text the wizard shows. Moved out of MainViewModel unchanged: Mono cannot load
    /// that class (its fields are WPF types), so here the rule also runs under the tests.
    /// </summary>
    internal static class VersionText
    {
        /// <summary>
        /// Pads a one-digit second component with a zero: "4.2.1" becomes "4.02.1", while "4.12.1"
        /// is returned unchanged. The version needs at least one dot, or nums[1] throws. A null
        /// version throws too.
        /// </summary>
        internal static string UpdateVersionifMinorNumberIsSingleDigit(string version)
        {
            char[] delim = { '.' };
            var nums = version.Split(delim);
            if (nums[1].Length == 1)
            {
                nums[1] = "0" + nums[1];
                version = string.Join(delim[0].ToString(), nums);
            }

            return version;
        }
    }
}
