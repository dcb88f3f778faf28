namespace Daltemex.Script.Api
{
    using System;

    /// <summary>
    /// The ILogFile interface provides generic access to create and modify a given log file.
    /// </summary>
    public interface ILogFile
    {
        /// <summary>
        /// Gets or sets path to file log
        /// </summary>
        string FolderPath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets Log File name
        /// </summary>
        string LogFileName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the number of messages which exist in the underlying debug file.
        /// </summary>
        int MessageCount
        {
            get;
        }

        /// <summary>
        /// Gets or sets a value representing the time stamp format.
        /// </summary>
        string TimeStampFormat
        {
            // Every message written uses this format for its time stamp.
            get;
            set;
        }

        /// <summary>
        /// Appends a message to the end of the log file.
        /// </summary>
        /// <param name="message">Message text.</param>
        void Append(string message);

        /// <summary>
        /// Clears the contents of the existing log file.
        /// </summary>
        void Clear();

        /// <summary>
        /// Deletes the existing log file.
        /// </summary>
        void Delete();

        /// <summary>
        /// Determines whether the specified file exists.
        /// </summary>
        /// <returns>True if the caller has the required permissions and path contains the name of an existing file; otherwise, false. This method also returns false if file is null, an invalid path, or a zero-length string. If the caller does not have sufficient permissions to read the specified file, no exception is thrown and the method returns false regardless of the existence of path.</returns>
        bool Exists();

        /// <summary>
        /// Writes text to the log file
        /// </summary>
        /// <param name="message">Message text.</param>
        void Write(string message);

        /// <summary>
        /// Writes the message object to the log file which on supplied as an argument.
        /// </summary>
        /// <param name="obj">Message object.</param>
        void Write(object obj);

        /// <summary>
        /// Writes an exception message to the log file.
        /// </summary>
        /// <param name="ex">Exception object.</param>
        void WriteException(Exception ex);

        /// <summary>
        /// Writes an exception message to the log file.
        /// </summary>
        /// <param name="ex">Exception object.</param>
        /// <param name="additionalInfo">Used to append additionalInfo after the second tab to reference a code location.</param>
        void WriteException(Exception ex, string additionalInfo);

        /// <summary>
        /// Writes text to the log file followed by a newline.
        /// </summary>
        /// <param name="message">Message text.</param>
        void WriteLine(string message);

        /// <summary>
        /// Writes the message object to the log file followed by a newline.
        /// </summary>
        /// <param name="obj">Message object.</param>
        void WriteLine(object obj);
    }
}
