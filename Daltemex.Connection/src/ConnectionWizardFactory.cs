namespace Daltemex.Connection
{
    /// <summary>Creates the data-server connection wizard of a program.</summary>
    public static class ConnectionWizardFactory
    {
        /// <param name="deployId">The program's application id (a GUID; Guid.Empty for the stand-alone tool).</param>
        /// <param name="silent">Both callers pass false; the wizard always shows its window.</param>
        /// <param name="isChallenge">The data server asked for the player id: the wizard asks for it too.</param>
        public static ConnectionWizard GetConnectionWizardObject(string deployId, bool silent, bool isChallenge)
        {
            return new ConnectionWizard(deployId, silent, isChallenge);
        }
    }
}
