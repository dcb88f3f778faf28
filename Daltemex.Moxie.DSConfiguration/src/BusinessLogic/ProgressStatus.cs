namespace Daltemex.Moxie.DSConfiguration.BusinessLogic
{
    /// <summary>
    /// the status of the operation
    /// </summary>
    internal enum ProgressStatus
    {
        /// <summary>
        /// Steps a long operation reports as it runs.
        /// </summary>
        Init,
        Error,
        Success,
        Finish
    }
}
