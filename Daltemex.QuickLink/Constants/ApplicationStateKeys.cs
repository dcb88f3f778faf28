namespace Daltemex.QuickLink.Constants
{
    /// <summary>
    /// Keys of the web site's application state.
    /// </summary>
    public static class ApplicationStateKeys
    {
        /// <summary>Signed-in sessions (session id to true); the data pipe is opened for them.</summary>
        public const string LoginSessionCount = "LoginSessionCount";
    }
}
