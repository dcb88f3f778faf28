namespace Daltemex.Script.Api
{
    using System;

    public interface IDebug
    {
        /// <summary>
        /// When this is true, writes to cell values are also sent to the debug output.
        /// </summary>
        bool CaptureCellValueAssignments
        {
            get;
            set;
        }

        /// <summary>
        /// Writes the specified string to the trace listeners in the
        /// System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        /// <param name="s"></param>
        void Write(string s);

        /// <summary>
        /// Writes the specified object to the trace listeners in the
        /// System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        /// <param name="obj"></param>
        void Write(object obj);

        /// <summary>
        /// Writes the message terminator to the trace listeners in the
        /// System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        void WriteLine();

        /// <summary>
        /// Writes the specified message followed by a message terminator
        /// to the trace listeners in the System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        /// <param name="s"></param>
        void WriteLine(string s);

        /// <summary>
        /// Writes the specified message followed by a message terminator
        /// to the trace listeners in the System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        /// <param name="obj"></param>
        void WriteLine(object obj);

        /// <summary>
        /// Writes the specified exception followed by a message terminator
        /// to the trace listeners in the System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        /// <param name="ex"></param>
        void WriteException(Exception ex);

        /// <summary>
        /// Writes the specified message and exception followed by a message terminator
        /// to the trace listeners in the System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        /// <param name="ex"></param>
        /// <param name="additionalInfo">Used to append additionalInfo after the second tab to reference a code location.</param>
        void WriteException(Exception ex, string additionalInfo);

        /// <summary>
        /// Indents all preceding messages written to the System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        void Indent();

        /// <summary>
        /// Unindents all preceding messages written to the System.Diagnostics.Debug.Listeners collection.
        /// </summary>
        void Unindent();
    }

    /// <summary>
    /// This interface collects debug messages in order and raises MessageWritten for each one. The
    /// indexer reads a message by its index.
    /// </summary>
    public interface IDebugListener
    {
        System.Collections.Generic.IEnumerator<string> GetEnumerator();
        event EventHandler<DebugMessageEventArgs> MessageWritten;
        int NumberOfMessages { get; }
        string ReadAllText();
        string this[int messageIndex] { get; }
        void ClearIndentation();
        void Indent();
        void Unindent();
        void Write(string s);
        void WriteLine(string s);
    }
}
