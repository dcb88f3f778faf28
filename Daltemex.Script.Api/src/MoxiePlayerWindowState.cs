namespace Daltemex.Script.Api
{
    using System;
    using Daltemex.Script.Api;
    using Daltemex.Script.Api.Properties;

    /// <summary>
    /// Stores friendly and technical names for the player window state values.
    /// </summary>
    public sealed class MoxiePlayerWindowState
    {
        /// <summary>
        /// Value for maximized option.
        /// </summary>
        public static string Maximized = "Maximized";

        /// <summary>
        /// Value for minimized option.
        /// </summary>
        public static string Minimized = "Minimized";

        /// <summary>
        /// Value for normal option.
        /// </summary>
        public static string Normal = "Normal";

        /// <summary>
        /// Used to manage the single instance of this class.
        /// </summary>
        public static readonly MoxiePlayerWindowState Instance = new MoxiePlayerWindowState();

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxiePlayerWindowState" /> class.
        /// </summary>
        private MoxiePlayerWindowState()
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
            // Only Normal and Minimized are matched. Any other value, null included, is shown as
            // Maximized.
            if (string.Compare(Normal, storageValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.PlayerStateNormal;
            }
            else if (string.Compare(Minimized, storageValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.PlayerStateMinimized;
            }
            else
            {
                return Resources.PlayerStateMaximized;
            }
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
            // Friendly input is matched against the localized labels, and anything unrecognised is
            // stored as Maximized.
            if (string.Compare(Resources.PlayerStateNormal, friendlyValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Normal;
            }
            else if (string.Compare(Resources.PlayerStateMinimized, friendlyValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Minimized;
            }
            else
            {
                return Maximized;
            }
        }
    }
}
