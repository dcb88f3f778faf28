/*
 * Holds one pass phrase with its comments and orders instances by the pass phrase text alone, so
 * sorting ignores the comments.
 */
using System;

namespace Daltemex.SystemManager
{
    public class PassPhraseData : IComparable
    {
        #region Public Properties

        public string Comments
        {
            get;
            set;
        }

        public string PassPhrase
        {
            get;
            set;
        }
        #endregion Public Properties
        #region Constructors

        public PassPhraseData(string passphrase, string comments)
        {
            PassPhrase = passphrase;
            Comments = comments;
        }
        #endregion Constructors
        #region IComparable implementation
        public int CompareTo(object obj)
        {
            // As IComparable expects, null sorts before any instance.
            if (obj == null)
            {
                return 1;
            }

            var otherCredentials = obj as PassPhraseData;
            if (otherCredentials != null)
            {
                // string.CompareTo is culture-sensitive, so the order follows the current culture.
                return PassPhrase.CompareTo(otherCredentials.PassPhrase);
            }

            // Comparing with an object of any other type throws.
            throw new ArgumentException("Object is not a PassPhrase");
        }
        #endregion
    }
}
