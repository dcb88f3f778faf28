namespace Daltemex.Script.Api
{
    using System.Threading;

    /// <summary>
    /// The IApplication interface provides a generic interface for providing data to 
    /// extended script.
    /// </summary>
    public interface IApplication
    {
        /// <summary>
        /// Gets application column offset.
        /// </summary>
        int ColumnOffset
        {
            // This offset is added to column addresses so an application's cells line up within
            // shared sheets.
            get;
        }

        /// <summary>
        /// Gets application data values
        /// </summary>
        IData Data
        {
            // Sheets are reached through IData, which also groups writes into updates.
            get;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="IApplication"/>
        /// is connected to the server application.
        /// </summary>
        bool IsConnected
        {
            get;
        }

        /// <summary>
        /// Gets the application kind.
        /// </summary>
        int Kind
        {
            get;
        }

        /// <summary>
        /// Gets application metadata.
        /// </summary>
        IMetadataDataProvider Metadata
        {
            get;
        }

        /// <summary>
        /// Gets a application row offset
        /// </summary>
        int RowOffset
        {
            get;
        }

        /// <summary>
        /// Gets a value indicating a cancellation has been requested
        /// and the script should terminate.
        /// </summary>
        CancellationToken ScriptCancellationToken
        {
            // Long-running scripts should check this token and stop when cancellation is
            // requested.
            get;
        }

        /// <summary>
        /// Gets a application sheet offset
        /// </summary>
        int SheetOffset
        {
            // This offset is added to sheet indexes.
            get;
        }

        /// <summary>
        /// Restarts the native operating system application.
        /// </summary>
        void Restart();

        /// <summary>
        /// Turns off displays on native operating systems.
        /// </summary>
        void ScreenOff();

        /// <summary>
        /// Turns on displays on native operating systems and
        /// preempts the screen saver.
        /// </summary>
        void ScreenOn();
    }
}
