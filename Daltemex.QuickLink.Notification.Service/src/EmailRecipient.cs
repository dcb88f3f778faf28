using System;

namespace Daltemex.QuickLink.Notification.Service
{
    /// <summary>
    /// Represents a user/group account within QL
    /// </summary>
    public class EmailRecipient : IEmailRecipient, IEquatable<EmailRecipient>
    {
        /// <summary>
        /// Gets the display name.
        /// </summary>
        /// <value>
        /// The display name.
        /// </value>
        public string DisplayName { get; private set; }


        /// <summary>
        /// Gets the Unique Identifier.
        /// </summary>
        /// <value>
        /// The Unique Identifier.
        /// </value>
        public string UniqueIdentifier { get; private set; }

        /// <summary>
        /// Gets the email address.
        /// </summary>
        /// <value>
        /// The email address.
        /// </value>
        public string EmailAddress { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="displayName">Display name of the Entry</param>
        /// <param name="emailAddress">Email Address of the enty</param>
        /// <param name="uniqueIdentifier">Unique identifier of the enty</param>
        public EmailRecipient(string displayName, string emailAddress, string uniqueIdentifier)
        {
            // A blank display name is stored as null, so callers see one empty form instead of
            // whitespace.
            if (String.IsNullOrWhiteSpace(displayName))
            {
                displayName = null;
            }

            if (emailAddress == null)
            {
                throw new ArgumentNullException("emailAddress");
            }

            // Whitespace-only addresses are refused as well as empty ones; the null case above
            // throws the more specific exception.
            if (String.IsNullOrWhiteSpace(emailAddress))
            {
                throw new ArgumentException("Empty or whitespace.", "emailAddress");
            }

            DisplayName = displayName;
            EmailAddress = emailAddress;
            // The identifier may be null; equality and the hash code both cope with that.
            UniqueIdentifier = uniqueIdentifier;
        }
        /// <summary>
        /// Overridden Method to Check the equality based on the primary key of the entity
        /// </summary>
        /// <param name="obj"> Object to be filtered</param>
        /// <returns> true/false</returns>
        public override bool Equals(object obj)
        {
            if (obj == null) return false;

            EmailRecipient recipient = obj as EmailRecipient;

            if (recipient == null) return false;

            // Two recipients are equal when their identifiers match by ordinal comparison; name
            // and address are ignored, so a HashSet keeps the first entry added for each
            // identifier.
            return String.Equals(UniqueIdentifier, recipient.UniqueIdentifier, StringComparison.Ordinal);
        }

        #region IEquatable<EmailRecipient>

        /// <summary>
        /// Checks the equality based on another object
        /// </summary>
        /// <param name="other">Other Email Recipient</param>
        /// <returns>True / False on match</returns>
        public bool Equals(EmailRecipient other)
        {
            if (other == null) return false;
            return String.Equals(UniqueIdentifier, other.UniqueIdentifier, StringComparison.Ordinal);
        }
        #endregion

        /// <summary>
        /// Gets the hash code of emailrecipient object
        /// </summary>
        /// <returns>Hash code of the respective object</returns>
        public override int GetHashCode()
        {
            // Null and empty identifiers both hash to 0. Equals treats them as different, which is
            // allowed because equal hashes do not require equality.
            if (string.IsNullOrEmpty(UniqueIdentifier))
            {
                return 0;
            }

            return UniqueIdentifier.GetHashCode();
        }
    }
}
