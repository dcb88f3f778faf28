namespace Daltemex.Moxie.ClientLoggingAgent.Status.Client {

    /// <summary>
    /// Interface for the ContentLogStatusRepositoryIntegrityChecker
    /// </summary>
    public interface IContentLogStatusRepositoryIntegrityChecker {
        /// <summary>
        /// Tries to check the integrity of the specified database.
        /// </summary>
        /// <param name="errors">The errors.</param>
        /// <returns>True if successful.</returns>
        bool TryCheckIntegrity(out string[] errors);
    }
}
