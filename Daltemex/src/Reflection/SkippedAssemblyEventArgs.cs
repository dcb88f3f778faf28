/*
 * Event data for a skipped assembly, adding a SkipAssemblyReasons value to the inherited Assembly.
 * Both are set in the constructor and cannot be set from outside the class.
 */
namespace Daltemex.Reflection
{
    using System.Reflection;

    public class SkippedAssemblyEventArgs : AssemblyEventArgs
    {
        #region Properties

        public SkipAssemblyReasons Reason { get; private set; }
        #endregion Properties

        #region Constructors

        public SkippedAssemblyEventArgs(Assembly assembly, SkipAssemblyReasons reason)
            : base(assembly)
        {
            Reason = reason;
        }

        #endregion Constructors
    }
}
