namespace Daltemex.Script.Api
{
    using System;
    using Daltemex.Script.Api;
    using Daltemex.Script.Api.Properties;

    /// <summary>
    /// Stores friendly and technical names for the player content logging values.
    /// </summary>
    public sealed class MoxiePlayerContentLogging
    {
        /// <summary>
        /// Used to manage the single instance of this class.
        /// </summary>
        public static readonly MoxiePlayerContentLogging Instance = new MoxiePlayerContentLogging();

        /// <summary>
        /// Property value object for "No" value.
        /// </summary>
        public static string No = "False";

        /// <summary>
        /// Property value object for "Yes" value.
        /// </summary>
        public static string Yes = "True";

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxiePlayerContentLogging" /> class.
        /// </summary>
        private MoxiePlayerContentLogging()
        {
        }

        /// <summary>
        /// Converts the storage value of the property to a
        /// value optimized for display in the user interface.
        /// </summary>
        /// <param name="storageValue">Storage value.</param>
        /// <returns>Storage value converted to a friendly value.</returns>
        public static string ConvertToFriendly(string storageValue)
        {
            // Only "True", in any case, maps to Yes. Every other value, null included, maps to No.
            if (string.Compare(Yes, storageValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.Yes;
            }

            return Resources.No;
        }

        /// <summary>
        /// Converts the friendly value of the property to
        /// a value that can be used to access the value more
        /// efficiently in storage.
        /// </summary>
        /// <param name="friendlyValue">User interface value.</param>
        /// <returns>Friendly value converted to a storage value.</returns>
        public static bool ConvertToStorage(string friendlyValue)
        {
            // This compares against the localized Yes text, so the input must be in the current
            // resource culture. Anything else gives false.
            if (string.Compare(Resources.Yes, friendlyValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            return false;
        }
    }
}
