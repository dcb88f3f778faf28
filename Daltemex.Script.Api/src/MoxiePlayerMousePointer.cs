namespace Daltemex.Script.Api
{
    using System;
    using Daltemex.Script.Api;
    using Daltemex.Script.Api.Properties;

    /// <summary>
    /// Stores friendly and technical names for the player mouse pointer values.
    /// </summary>
    public sealed class MoxiePlayerMousePointer
    {
        /// <summary>
        /// Value for Hide When Idle option.
        /// </summary>
        public static string HideWhenIdle = "0";

        /// <summary>
        /// Value for Always Show option.
        /// </summary>
        public static string AlwaysShow = "1";

        /// <summary>
        /// Value for Always Hide option.
        /// </summary>
        public static string AlwaysHide = "2";

        /// <summary>
        /// Used to manage the single instance of this class.
        /// </summary>
        public static readonly MoxiePlayerMousePointer Instance = new MoxiePlayerMousePointer();

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxiePlayerMousePointer" /> class.
        /// </summary>
        private MoxiePlayerMousePointer()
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
            // Both the stored code and the English label are accepted. Any value that is not
            // recognised, null included, falls through to Always Show.
            if (string.Compare(HideWhenIdle, storageValue, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare("Hide When Idle", storageValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.PlayerCursorHideWhenIdle;
            }
            else if (string.Compare(AlwaysHide, storageValue, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare("Always Hide", storageValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.PlayerCursorAlwaysHide;
            }
            else
            {
                return Resources.PlayerCursorAlwaysShow;
            }
        }

        /// <summary>
        /// Converts the friendly value of the property to
        /// a value that can be used to access the value more
        /// efficiently in storage.
        /// </summary>
        /// <param name="friendlyValue">User interface value.</param>
        /// <returns>Friendly value converted to a storage value.</returns>
        public static int ConvertToStorage(string friendlyValue)
        {
            // Here an unrecognised input falls through to 2 (Always Hide). That default differs
            // from ConvertToFriendly, which falls back to Always Show.
            if (string.Compare(Resources.PlayerCursorHideWhenIdle, friendlyValue, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare("Hide When Idle", friendlyValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 0;
            }
            else if (string.Compare(Resources.PlayerCursorAlwaysShow, friendlyValue, StringComparison.OrdinalIgnoreCase) == 0 || string.Compare("Always Show", friendlyValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 1;
            }
            else
            {
                return 2;
            }
        }
    }
}
