using System;

namespace Daltemex.Common 
{
   /// <summary>
    ///     Provides data for the FileSystemPathValidator events.
    /// </summary>
    public class FileSystemPathValidatorEventArgs : EventArgs
    {
        /// <summary>
        /// Properties have internal setters, so only this assembly fills them in.
        /// </summary>
        public bool ConnectionValid
        {
            get;
            internal set;
        }
        public bool UncPathValid
        {
            get;
            internal set;
        }
        public string Message
        {
            get;
            internal set;
        }

        /// <summary>
        /// Always 0 from the only public-facing constructor; no other value is set in the code
        /// shown.
        /// </summary>
        public int    InternalMessageId
        {
            get;
            internal set;
        }

        /// <summary>
        ///     Initializes a new instance of the FileSystemPathValidatorEventArgs class.
        /// </summary>
        private FileSystemPathValidatorEventArgs()
        {}

        /// <summary>
        ///     Initializes a new instance of the FileSystemPathValidatorEventArgs class.
        /// </summary>
        internal FileSystemPathValidatorEventArgs(bool connectionValid, bool uncPathValid, string message)
        {
            // The values are fixed at creation; the validator builds a new instance for each
            // result rather than changing one.
            this.ConnectionValid = connectionValid;
            this.UncPathValid    = uncPathValid;
            this.Message         = message;
            InternalMessageId    = 0;

        }
    }
}
