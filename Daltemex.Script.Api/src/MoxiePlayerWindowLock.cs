namespace Daltemex.Script.Api
{
    using System;
    using Daltemex.Script.Api;
    using Daltemex.Script.Api.Properties;

    /// <summary>
    /// Stores friendly and technical names for the player window lock values.
    /// </summary>
    public sealed class MoxiePlayerWindowLock
    {
        /// <summary>
        /// Value for off option.
        /// </summary>
        public static string Off = "0";

        /// <summary>
        /// Value for lock window state option.
        /// </summary>
        public static string LockWindowState = "1";

        /// <summary>
        /// Used to manage the single instance of this class.
        /// </summary>
        public static readonly MoxiePlayerWindowLock Instance = new MoxiePlayerWindowLock();

        /// <summary>
        /// Initializes a new instance of the <see cref="MoxiePlayerWindowLock" /> class.
        /// </summary>
        private MoxiePlayerWindowLock()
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
            // Only "0" means Off. Every other value, null included, is shown as On.
            if (string.Compare(Off, storageValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return Resources.PlayerLockOff;
            }

            return Resources.PlayerLockOn;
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
            // Only the localized Off label gives 0. Every other input gives 1.
            if (string.Compare(Resources.PlayerLockOff, friendlyValue, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
    }
}
