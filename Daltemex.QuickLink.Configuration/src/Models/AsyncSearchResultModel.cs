using System;
using System.Collections.Generic;
using System.Linq;
using Daltemex.QuickLink.DataObjects;

namespace Daltemex.QuickLink.Configuration.Models
{
    /// <summary>
    /// Model to hold data to expose to the UI.
    /// This will be source of information for the UI.
    /// </summary>
    public class AsyncSearchResultModel
    {
        private List<IUser> _userCollection;

        public AsyncSearchResultModel()
        {
            // Always true in the constructor, so a new model starts with an empty list, never
            // null.
            if (_userCollection == null)
            {
                _userCollection = new List<IUser>();
            }
        }
        
        /// <summary>
        /// Gets the complete collection of users, retrieved from the Active Directory.
        /// </summary>
        public IEnumerable<IUser> UserCollection
        {
            get { return _userCollection; }
        }

        /// <summary>
        /// Indicator, if any error has occured.
        /// </summary>
        public bool Error { get; set;}

        /// <summary>
        /// If any exception has occured.
        /// </summary>
        public Exception Exception { get; set;}

        /// <summary>
        /// Friendly message by application
        /// </summary>
        public string FriendlyMessage { get; set; }

        /// <summary>
        /// Adds the collection of users to the model.
        /// </summary>
        public void AddUserCollection(List<IUser> userCollection)
        {
            // Null is rejected so UserCollection never returns null.
            if(userCollection == null)
            {
                throw new ArgumentNullException("userCollection");
            }

            // The list is stored, not copied, so later changes by the caller show through
            // UserCollection.
            _userCollection = userCollection;
        }
    }
}
