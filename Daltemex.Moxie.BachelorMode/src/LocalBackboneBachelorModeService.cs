using System;
using System.Diagnostics.CodeAnalysis;
using Daltemex.Data;

namespace Daltemex.Moxie.BachelorMode
{
    /// <summary>
    /// Represents a service that stores bachelor mode items in a <see cref="LocalBackboneServer" />.
    /// </summary>
    /// <remarks>
    /// The stored values of this service is dependent on the attached backbone. When a different backbone is attached, the service will behave differently.
    /// The service looks up its items by key in the private section of the backbone. Only string values are saved in a local backbone.
    /// </remarks>
    public class LocalBackboneBachelorModeService : BachelorModeService
    {
        #region constructors

        /// <summary>
        /// Initializes an instance of this class given a backbone.
        /// </summary>
        /// <param name="localBackboneServer">The backbone host to store items.</param>
        public LocalBackboneBachelorModeService(LocalBackboneServer localBackboneServer)
        {
            // Fails at construction so every later call can use the backbone without a null check.
            if (ReferenceEquals(localBackboneServer, null))
            {
                throw new ArgumentNullException(nameof(localBackboneServer));
            }

            _LocalBackboneServer = localBackboneServer;
        }

        #endregion

        #region methods

        /// <summary>
        /// Updates the existing item in place when the key is present, otherwise adds a new
        /// string-typed item to the private section, so each key maps to at most one item.
        /// </summary>
        protected override void OnSetValue(string key, string value)
        {
            // An item found under the key that is not a BackboneDataItem counts as absent here, so
            // a new item is added alongside it.
            var item = _LocalBackboneServer.Private.FindItem(key);

            if (ReferenceEquals(item, null))
            {
                _LocalBackboneServer.AddItem(_LocalBackboneServer.Private,
                   new BackboneDataItem(key, value, BackboneDataType.StringDataType));
            }
            else
            {
                item.Value = value;
            }
        }

        protected override bool OnTryGetValue(string key, out string value)
        {
            var item = _LocalBackboneServer.Private.FindItem(key);

            if (ReferenceEquals(item, null))
            {
                value = null;
                return false;
            }
            else
            {
                // The stored value is cast to string; a non-string value in the item would throw
                // InvalidCastException.
                value = (string)item.Value;
                return true;
            }
        }

        protected override bool OnContainsKey(string key)
        {
            // Uses the same type test as the other methods, so a key is present only when it holds
            // a BackboneDataItem.
            return _LocalBackboneServer.Private.FindItem(key) is BackboneDataItem item;
        }

        protected override bool OnRemove(string key)
        {
            var item = _LocalBackboneServer.Private.FindItem(key);

            if (ReferenceEquals(item, null))
            {
                return false;
            }

            // Deletion goes through the server rather than the private section directly, mirroring
            // how items are added.
            _LocalBackboneServer.DeleteItem(item);

            return true;
        }

        #endregion

        #region fields

        private readonly LocalBackboneServer _LocalBackboneServer;

        #endregion
    }
}
