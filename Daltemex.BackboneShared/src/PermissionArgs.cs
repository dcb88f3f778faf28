namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Carries permission entries along with the machine, queue and response values required by
    /// IBackboneArgs.
    /// </summary>
    public interface IPermissionArgs : IBackboneArgs
    {
        PermissionEntry[] PermissionEntries { get; set; }
    }

    /// <summary>
    /// This class holds all named values
    /// </summary>
    public class PermissionArgs : IPermissionArgs
    {
        /// <summary>
        /// PermissionEntries stays null until the caller sets it.
        /// </summary>
        public PermissionArgs()
        {
            // With nothing to set it to yet. Sort of odd, this thing.
        }

          #region Backbone Data

        public PermissionEntry[] PermissionEntries { get; set; }
        
        #endregion

        public string Machine { get; set; }
        public string Queue { get; set; }
        public string ResponseGuid { get; set; }

    }
}
