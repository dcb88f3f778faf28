using System;

namespace Daltemex.Moxie.Serialization.Contexts
{
    /// <summary>
    /// Typical purpose of the context is to allow the serializer
    /// to access additional data that it may need to perform the
    /// serialization. 
    /// </summary>
    public class RootElementNameContext
    {
        /// <summary>
        /// RootElementName name that is to be serialized or validated
        /// during serialization/deserialization.
        /// </summary>
        public string RootElementName { get; private set; }

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="rootElementName"></param>
        public RootElementNameContext(string rootElementName)
        {
            // The null check comes first so null gives ArgumentNullException, while empty or
            // whitespace names give ArgumentException.
            if (rootElementName == null) { throw new ArgumentNullException("rootElementName"); }
            if (string.IsNullOrWhiteSpace(rootElementName)) { throw new ArgumentException("Empty or whitespace", "rootElementName"); }
            RootElementName = rootElementName;
        }
        #endregion
    }
}
