using System;
using System.Security;
using System.Threading;

namespace Daltemex {
    /// <summary>
    /// Util class to identify exceptions as critical/serious/fatal or security related.
    /// </summary>
    public static class ExceptionUtils {
        /// <summary>
        /// The exception type is identifed as critical.
        /// </summary>
        /// <returns><c>true</c> The exception type is critical, <c>false</c> otherwise.</returns>
        public static bool IsCriticalException(this Exception ex) {
            // Used to let these exception types escape catch-all handlers, as GetProcessModules
            // does, rather than swallowing them.
            return ex is StackOverflowException ||
                   ex is OutOfMemoryException ||
                   ex is ThreadAbortException ||
                   ex is IndexOutOfRangeException ||
                   ex is AccessViolationException;
        }

        /// <summary>
        /// The exception type is identifed as security related or critical.
        /// </summary>
        /// <returns><c>true</c> The exception type is security related or critical, <c>false</c> otherwise.</returns>
        public static bool IsSecurityOrCriticalException(this Exception ex) {
            // Includes every type of IsCriticalException plus SecurityException.
            return ex is SecurityException || IsCriticalException(ex);
        }
    }
}
