using System;

namespace Daltemex.Moxie.BachelorMode
{
    /// <summary>
    /// Represents an abstract service that stores bachelor mode values.
    /// </summary>
    /// <remarks>
    /// This class implements the template method pattern to allow a specific
    /// service to implement its storage mechanism independently. A derived
    /// class may wish to provide its own serialization scheme so that values
    /// are easier to view in their serialized form to diagnose potential
    /// issues. This is an implementation detail.
    /// </remarks>
    public abstract class BachelorModeService : IBachelorModeService
    {
        #region methods

        /// <summary>
        /// Rejects null or whitespace-only keys, then stores a null value as an empty string, so
        /// derived classes never receive a null key or value.
        /// </summary>
        public void SetValue(string key, string value)
        {
            #region cond

            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            // Checked after the null test so a null key raises ArgumentNullException rather than
            // ArgumentException; this ordering repeats in every public method.
            if (String.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Key cannot be empty.", nameof(key));
            }

            // A later TryGetValue therefore returns an empty string, not null, for a key that was
            // set to null.
            if (value == null)
            {
                value = String.Empty;
            }

            #endregion

            // Storage is delegated only after validation, so overrides may assume a non-blank key.
            this.OnSetValue(key, value);
        }

        /// <summary>
        /// The key rules match SetValue; whether a value is found is left entirely to the derived
        /// class.
        /// </summary>
        public bool TryGetValue(string key, out string value)
        {
            #region cond

            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (String.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Key cannot be empty.", nameof(key));
            }

            #endregion

            return this.OnTryGetValue(key, out value);
        }

        public bool ContainsKey(string key)
        {
            #region cond

            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (String.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Key cannot be empty.", nameof(key));
            }

            #endregion

            return this.OnContainsKey(key);
        }

        /// <summary>
        /// Returns false when the key is absent rather than throwing; invalid keys still throw.
        /// </summary>
        public bool Remove(string key)
        {
            #region cond

            if (key == null)
            {
                throw new ArgumentNullException(nameof(key));
            }

            if (String.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentException("Key cannot be empty.", nameof(key));
            }

            #endregion

            return this.OnRemove(key);
        }

        /// <summary>
        /// When overridden in a derived class, sets a key/value pair.
        /// </summary>
        /// <param name="key">The key of the item to store.</param>
        /// <param name="value">The item to store.</param>
        protected abstract void OnSetValue(string key, string value);

        /// <summary>
        /// When overridden in a derived class, tries to obtain a value by key.
        /// </summary>
        /// <param name="key">The key of the item to obtain.</param>
        /// <param name="value">
        /// The item if found. Returns null otherwise.
        /// </param>
        /// <returns>
        /// Returns true if the value was found; otherwise, returns false.
        /// </returns>
        protected abstract bool OnTryGetValue(string key, out string value);

        /// <summary>
        /// When overridden in a derived class, determines if a value exists
        /// with the specified key.
        /// </summary>
        /// <param name="key">The key to check.</param>
        /// <returns>
        /// Return true if the key exists; otherwise, returns false.
        /// </returns>
        protected abstract bool OnContainsKey(string key);

        /// <summary>
        /// When overridden in a derived class, tries to remove an item.
        /// </summary>
        /// <param name="key">The key to remove.</param>
        /// <returns>
        /// Returns true if the item was removed; otherwise, returns
        /// false.
        /// </returns>
        protected abstract bool OnRemove(string key);

        #endregion
    }
}
