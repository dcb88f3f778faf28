namespace Daltemex.Script.Api
{
    using System;
    using Daltemex.Script.Api;
    using Daltemex.Script.Api.Properties;

    /// <summary>
    /// Stores friendly and technical names for the player window style values.
    /// </summary>
    public sealed class MoxiePlayerWindowStyle
    {
        /// <summary>
        /// Value for no border option.
        /// </summary>
        public static string None = "None";

        /// <summary>
        /// Value for border option.
        /// </summary>
        public static string Border = "SingleBorderWindow";

        /// <summary>
        /// Used to manage the single instance of this class.
        /// </summary>
        public static readonly MoxiePlayerWindowStyle Instance = new MoxiePlayerWindowStyle();

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxiePlayerWindowStyle" /> class.
        /// </summary>
        private MoxiePlayerWindowStyle()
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
            // Only "None" is shown as no border. Every other value is shown as Border.
            if (string.Compare(None, storageValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.PlayerStyleNone;
            }

            return Resources.PlayerStyleBorder;
        }

        /// <summary>
        /// Converts the friendly value of the property to
        /// a value that can be used to access the value more
        /// efficiently in storage.
        /// </summary>
        /// <param name="friendlyValue">User interface value.</param>
        /// <returns>Friendly value converted to a storage value.</returns>
        public static string ConvertToStorage(string friendlyValue)
        {
            // Only the localized Border label gives SingleBorderWindow. Anything else, null
            // included, is stored as None.
            if (string.Compare(Resources.PlayerStyleBorder, friendlyValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Border;
            }

            return None;
        }
    }
}
