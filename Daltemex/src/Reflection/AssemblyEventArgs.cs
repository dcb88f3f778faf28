/*
 * Event data carrying one Assembly, set only through the constructor; SkippedAssemblyEventArgs
 * extends it with a reason.
 */
namespace Daltemex.Reflection
{
    using System;
    using System.Reflection;

    public class AssemblyEventArgs : EventArgs
    {
        #region Properties

        public Assembly Assembly { get; private set; }
        #endregion Properties

        #region Constructors

        public AssemblyEventArgs(Assembly assembly)
        {
            Assembly = assembly;
        }

        #endregion Constructors
    }
}
