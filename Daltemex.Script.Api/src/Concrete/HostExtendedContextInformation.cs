namespace Daltemex.Script.Api.Concrete
{
    using Daltemex.Data;
    using System;
    using System.Diagnostics;
    using System.Threading;
    using System.Windows.Threading;

    /// <summary>
    /// This class defines the Host's extended context information that is required by 
    /// the Daltemex Script data automation engine.
    /// </summary>
    /// <remarks>
    /// This class was implemented as a concrete class to avoid exposing the logic for 
    /// determining the application know the host's metadata information with the Daltemex.Script.Api.
    /// </remarks>
    public sealed class HostExtendedContextInformation
    {
        /// <summary>
        /// For Unit testing
        /// </summary>
        internal static Func<string> ProcessNameFunc = new Func<string>(() => { return Process.GetCurrentProcess().ProcessName; });

        /// <summary>
        /// Name of Moxie Player application
        /// </summary>
        public const string PlayerName = "Daltemex Moxie Player";

        /// <summary>
        /// Name of Script Engine application
        /// </summary>
        public const string ScriptEngineName = "ScriptEngine";
        /// <summary>
        /// Name of Studio application
        /// </summary>
        public const string StudioName = "Studio";

        /// <summary>
        /// Host Interface used to request a host application process restart
        /// </summary>
        private Action _restartApplication;

        /// <summary>
        /// Triggers a host computer reboot
        /// </summary>
        private Action _rebootComputer;

        /// <summary>
        /// Triggers a screen off command
        /// </summary>
        private Action _screenOffCommand;

        /// <summary>
        /// Triggers a screen on command
        /// </summary>
        private Action _screenOnCommand;

        /// <summary>
        /// Script execution path.
        /// </summary>
        public string CurrentWorkspacePath { get; set; }

        /// <summary>
        /// Reference to the controlling metadata values retriever object.
        /// </summary>
        public IMetadataDataProvider MetadataProvider { get; private set; }

        /// <summary>
        /// Gets or sets the script cancellation token. Can be used by custom methods to understand the request for cancellation.
        /// </summary>
        public System.Nullable<System.Threading.CancellationToken> ScriptCancellationToken { get; set; }

        /// <summary>
        /// Reference to the controlling Sheet Offset settings values retriever object.
        /// </summary>
        public ISheetOffsetDataProvider SheetOffsetSettingsProvider { get; private set; }

        /// <summary>
        /// Need a reference to the Sheet Name to index mapper in order to cleanup.
        /// </summary>
        internal ThreadedSnapshotDataPipeSheetNameToIndexMapper Mapper { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostExtendedContextInformation"/> class.
        /// </summary>
        internal HostExtendedContextInformation()
        {
            // Null-object providers keep later calls free of null checks.
            this.MetadataProvider = new NullMetadataDataProvider();
            this.SheetOffsetSettingsProvider = new NullSheetOffsetDataProvider();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="HostExtendedContextInformation"/> class.
        /// </summary>
        internal HostExtendedContextInformation(IMetadataDataProvider metadataProvider,
            ISheetOffsetDataProvider sheetOffsetSettingsProvider)
        {
            // Validate input parameters
            if (metadataProvider == null)
            {
                throw new ArgumentNullException("metadataProvider");
            }
            if (sheetOffsetSettingsProvider == null)
            {
                throw new ArgumentNullException("sheetOffsetSettingsProvider");
            }

            // Initialize members.
            this.MetadataProvider = metadataProvider;
            this.SheetOffsetSettingsProvider = sheetOffsetSettingsProvider;
        }

        /// <summary>
        /// Performs a cleanup operation on the object.
        /// </summary>
        public void Cleanup()
        {
            try
            {
                // Cleanup FC metadata provider resources.
                IDisposable dispObject = this.MetadataProvider as IDisposable;
                if (dispObject != null)
                {
                    dispObject.Dispose();
                }

                // Cleanup Offset settings resources.
                dispObject = this.SheetOffsetSettingsProvider as IDisposable;
                if (dispObject != null)
                {
                    dispObject.Dispose();
                }

                // Mapper is null until SetMapper is called.
                Mapper?.Dispose();
            }
            catch (Exception exception)
            {
                // Other failures are only traced, so cleanup never throws anything but
                // OutOfMemoryException.
                if (exception is System.OutOfMemoryException)
                {
                    throw;
                }
                else
                {
                    Trace.TraceError("Error on HostExtendedContextInformation cleanup: {0}", exception);
                }
            }
        }

        /// <summary>
        /// Gets an enumerated value indicating the type of application this script engine 
        /// extended information object is controlling.
        /// </summary>
        /// <returns>A value indicating the type of application this script engine 
        /// extended information object is controlling.</returns>
        public static int GetApplicationKind()
        {
            // -1 means the process name matched none of the known hosts or could not be read.
            int applicationKind = -1;
            try
            {
                // Replaceable by tests; the comparison ignores case and needs an exact match,
                // without extension.
                string processName = ProcessNameFunc();
                if (string.Compare(StudioName, processName, StringComparison.OrdinalIgnoreCase) == 0)
                    applicationKind = (int)ApplicationKind.Studio;
                else if (string.Compare(ScriptEngineName, processName, StringComparison.OrdinalIgnoreCase) == 0)
                    applicationKind = (int)ApplicationKind.ScriptEngine;
                else if (string.Compare(PlayerName, processName, StringComparison.OrdinalIgnoreCase) == 0)
                    applicationKind = (int)ApplicationKind.Player;
            }
            catch (Exception exception)
            {
                Trace.TraceError("Could not determine the application kind. {0}", exception);
            }

            return applicationKind;
        }

        /// <summary>
        /// Gets the global sheet name for sheet index.
        /// </summary>
        /// <param name="sheetIndex">The method uses sheet index to return the sheet name. (e.g. 0 - A1, 1 - A2, 2 - A3, etc)</param>
        /// <returns>The global sheet name, local sheet name concatenated</returns>
        public string GetGlobalSheetNameForIndex(int sheetIndex)
        {
            if (this.Mapper != null)
            {
                return this.Mapper.GetGlobalSheetNameForIndex(sheetIndex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the extended context information.
        /// </summary>
        /// <param name="dispatcher">An object that is owned by the main thread. This Dispatcher is used for UI operations.</param>
        /// <param name="metadataRetreiver">The delegate which provides the means to retrieve a pre-filled dictionary of spreadsheet metadata information.</param>
        /// <param name="appOffsetRetriever">The delegate which provides the means to retreive sheet offset data.</param>
        /// <returns>The extended context inforamation.</returns>
        public static HostExtendedContextInformation GetInstance(Dispatcher dispatcher,
            Func<MetaDataDictionary> metadataRetreiver, Func<string, IDataItem> appOffsetRetriever)
        {
            // Validate input parameters.
            if (dispatcher == null)
            {
                throw new ArgumentNullException("dispatcher");
            }
            if (appOffsetRetriever == null)
            {
                throw new ArgumentNullException("appOffsetRetriever");
            }
            if (metadataRetreiver == null)
            {
                throw new ArgumentNullException("metadataRetreiver");
            }

            // Both providers receive the dispatcher given by the caller.
            MetadataDataProvider metadataProvider = new MetadataDataProvider(metadataRetreiver, dispatcher);
            SheetOffsetDataProvider offsetSettingsProvider = new SheetOffsetDataProvider(appOffsetRetriever, dispatcher);
            return new HostExtendedContextInformation(metadataProvider, offsetSettingsProvider);
        }

        /// <summary>
        /// Gets the local sheet name for sheet index.
        /// </summary>
        /// <param name="sheetIndex">The method uses sheet index to return the sheet name. (e.g. 0 - A1, 1 - A2, 2 - A3, etc)</param>
        /// <returns>Returns the local sheet name (e.g. A1, A2, A3, etc)</returns>
        public string GetLocalSheetNameForIndex(int sheetIndex)
        {
            if (this.Mapper != null)
            {
                return this.Mapper.GetLocalSheetNameForIndex(sheetIndex);
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the index of the sheet.
        /// </summary>
        /// <param name="sheetName">Name of the global sheet.</param>
        /// <returns>Index associated with this global sheet name</returns>
        public int GetSheetIndexForGlobalSheetName(string sheetName)
        {
            if (this.Mapper == null)
            {
                // -1 means no mapper has been set, as well as any failed lookup the mapper
                // reports.
                return -1;
            }

            return this.Mapper.GetSheetIndexForGlobalSheetName(sheetName);
        }

        /// <summary>
        /// Gets the index of the sheet for local sheet name.
        /// </summary>
        /// <param name="sheetName">Name of the local sheet.</param>
        /// <returns>Index associated with this local sheet name</returns>
        public int GetSheetIndexForLocalSheetName(string sheetName)
        {
            if (this.Mapper == null)
            {
                return -1;
            }

            return this.Mapper.GetSheetIndexForLocalSheetName(sheetName);
        }

        /// <summary>
        /// Call this to restart the host application
        /// </summary>
        public void InvokeApplicationRestart()
        {
            // Restart runs only in the player and only if an action has been set; otherwise the
            // call silently does nothing.
            if ((GetApplicationKind() == (int)ApplicationKind.Player) && _restartApplication != null)
                _restartApplication();
        }

        /// <summary>
        /// Call this to reboot the host computer
        /// </summary>
        public void InvokeRebootHostComputer()
        {
            // Reboot is refused only in Studio; an unknown host (-1) is allowed to reboot.
            if ((GetApplicationKind() != (int)ApplicationKind.Studio) && _rebootComputer != null)
                _rebootComputer();
        }

        /// <summary>
        /// Sets the application restart implementation.
        /// </summary>
        /// <param name="restartAction">The restart action.</param>
        public void SetApplicationRestartImplementation(Action restartAction)
        {
            _restartApplication = restartAction;
        }

        /// <summary>
        /// Sets the application reboot implementation.
        /// </summary>
        /// <param name="rebootAction">The reboot action.</param>
        public void SetApplicationRebootmplementation(Action rebootAction)
        {
            _rebootComputer = rebootAction;
        }

        /// <summary>
        /// Sets the screen off command implementation.
        /// </summary>
        /// <param name="screenOffCommandAction">The screen off command action.</param>
        public void SetScreenOffCommandImplementation(Action screenOffCommandAction)
        {
            _screenOffCommand = screenOffCommandAction;
        }

        /// <summary>
        /// Sets the screen on command implementation.
        /// </summary>
        /// <param name="screenOnCommandAction">The screen on command action.</param>
        public void SetScreenOnCommandImplementation(Action screenOnCommandAction)
        {
            _screenOnCommand = screenOnCommandAction;
        }

        /// <summary>
        /// Used internally to set the sheet name to index mapper.
        /// </summary>
        /// <param name="mapper">A reference to the sheet name mapper.</param>
        internal void SetMapper(ThreadedSnapshotDataPipeSheetNameToIndexMapper mapper)
        {
            this.Mapper = mapper;
        }
    }

    /// <summary>
    /// Enumerated value indicating the application type that is controlling the 
    /// data automation process.
    /// </summary>
    public enum ApplicationKind
    {
        /// <summary>
        /// The data automation engine was launched from Moxie Studio.
        /// </summary>
        Studio,

        /// <summary>
        /// The data automation engine was launched from the Script Engine application.
        /// </summary>
        ScriptEngine,

        /// <summary>
        /// The data automation engine was launched from Moxie Player.
        /// </summary>
        Player
    }
}
