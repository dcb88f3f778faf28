/*
 * Keeps bachelor mode values in a private dictionary that lives only as long as this instance. The
 * base class checks every key first, so these overrides only forward calls to the dictionary.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Daltemex.Moxie.BachelorMode
{
    /// <summary>
    /// Represents a service that stores bachelor mode values as unicode strings.
    /// </summary>
    public class InMemoryBachelorModeService : BachelorModeService
    {
        #region constructors

        public InMemoryBachelorModeService()
            : base()
        {

        }

        #endregion

        #region methods

        protected override void OnSetValue(string key, string value)
        {
            // The indexer replaces the value for an existing key instead of throwing, so setting
            // the same key twice keeps the later value.
            _Values[key] = value;
        }

        protected override bool OnTryGetValue(string key, out string value)
        {
            return _Values.TryGetValue(key, out value);
        }

        protected override bool OnContainsKey(string key)
        {
            return _Values.ContainsKey(key);
        }

        protected override bool OnRemove(string key)
        {
            return _Values.Remove(key);
        }

        #endregion


        #region fields

        /// <summary>
        /// The default comparer is ordinal and case-sensitive, so "Key" and "key" are stored as
        /// separate entries.
        /// </summary>
        private readonly Dictionary<string, string> _Values =
            new Dictionary<string, string>();

        #endregion
    }
}
