namespace Daltemex.BackboneShared
{
    /// <summary>
    /// Carries identities along with the machine, queue and response values required by
    /// IBackboneArgs.
    /// </summary>
    public interface IIdentityArgs : IBackboneArgs
    {
        IIdentity[] Identities { get; set; }
    }

    /// <summary>
    /// This class holds all named values
    /// </summary>
    public class IdentityArgs : IIdentityArgs
    {
        /// <summary>
        /// Identities stays null until the caller sets it.
        /// </summary>
        public IdentityArgs()
        {
            // With nothing to set it to yet. Sort of odd, this thing.
        }

          #region Backbone Data

        /// <summary>
        /// Null unless assigned.
        /// </summary>
        public IIdentity[] Identities { get; set; }
        
        #endregion

        public string Machine { get; set; }
        public string Queue { get; set; }
        public string ResponseGuid { get; set; }

    }
}
