using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.BachelorMode
{
    /// <summary>
    /// Represents a service that stores bachelor mode values.
    /// </summary>
    /// <remarks>
    /// Values are maintained as strings. A string is the only data type that can
    /// be shared between a 32-bit and a 64-bit process on the same machine. Any
    /// other type may have to shared using an intermediate serialization scheme
    /// first.
    /// </remarks>
    public interface IBachelorModeService
    {
        #region methods

        /// <summary>
        /// Sets a key/value pair.
        /// </summary>
        /// <param name="key">The key of the item to store.</param>
        /// <param name="value">The item to store.</param>
        void SetValue(string key, string value);

        /// <summary>
        /// Tries to obtain a value by key.
        /// </summary>
        /// <param name="key">The key of the item to obtain.</param>
        /// <param name="value">
        /// The item if found. Returns null otherwise.
        /// </param>
        /// <returns>
        /// Returns true if the value was found; otherwise, returns false.
        /// </returns>
        bool TryGetValue(string key, out string value);

        /// <summary>
        /// Determines if a value exists with the specified key.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>
        /// Return true if the key exists; otherwise, returns false.
        /// </returns>
        bool ContainsKey(string key);

        /// <summary>
        /// Tries to remove an item.
        /// </summary>
        /// <param name="key">The key to remove.</param>
        /// <returns>
        /// Returns true if the item was removed; otherwise, returns
        /// false.
        /// </returns>
        bool Remove(string key);

        #endregion
    }
}
