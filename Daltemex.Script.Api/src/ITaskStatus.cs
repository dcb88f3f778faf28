namespace Daltemex.Script.Api
{
    /// <summary>
    /// The ITaskStatus interface defines a generic interface for providing task status information
    /// to an object which implements the ITaskStatusListener interface class.
    /// Scripts and data providers should implement this interface.
    /// </summary>
    public interface ITaskStatus
    {
        /// <summary>
        /// Updates the current status message.
        /// </summary>
        /// <param name="statusMessage">The status message.</param>
        void Update(string statusMessage);
    }
}
