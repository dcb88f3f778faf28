// Stand-in for the ComponentArt exception (ComponentArt.Win.UI.MissingTemplateException) that part 003's
// controls throw when their template lacks a part they need. Written from its callers.
using System;

namespace ComponentArt.Win.UI
{
    public class MissingTemplateException : Exception
    {
        /// <summary>The template has no part named <paramref name="partName"/>.</summary>
        public MissingTemplateException(string partName)
            : this(partName, false)
        {
        }

        /// <summary>With <paramref name="isMessage"/> the text is the whole message, otherwise the missing part's name.</summary>
        public MissingTemplateException(string text, bool isMessage)
            : base(isMessage ? text : "The control template has no part named '" + text + "'.")
        {
        }
    }
}
