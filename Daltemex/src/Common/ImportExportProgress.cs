using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Resources;
using Infralution.Localization.Wpf;
using Daltemex.Common.Properties;

namespace Daltemex.Common
{
    /// <summary>
    /// Progress steps, stages and operation errors and warnings exchanged with players, with
    /// localized text through resources.
    /// </summary>
    public static class ImportExportProgress
    {

        #region ExportOperationSteps

        /// <summary>
        /// Steps for the export of files and the "export progress page".
        /// The enum value will be send in the transfer queue (in the statusbyte to the machine, which could be a player)
        /// to let the machine know current doing what...
        /// Don't change the enum value without major consideration and communication with all involved player teams!!!
        /// Changing thins could influence the functionality of players and may even cause crashes etc.
        /// </summary>
        [TypeConverter(typeof(LocalizedConverter))]
        public enum Step
        {
            Unknown = 0,
            
#region Import

            // If you change anything in this Export or Import steps, 
            // you'll have to update the UploadMxdArgs.Step property setter
            UploadMxdFile = 1,
            /// <summary>
            /// Numeric values travel over the wire to players; renumbering breaks compatibility
            /// with existing peers.
            /// </summary>
            AnalyzeMxdFile = 2,
            ReadMxdFile = 3,
            ExtractData = 4,
            ProcessThumbnail = 5,  
            BuildWorkspaceStructure = 6,
            BuildContent = 7,
            FinalizeContent = 8,
            SavingDatabase = 9,
            SendToSubscribers = 10,
            AddToWorkspace = 11,
            ImportComplete = 12,

#endregion Import

#region Export

            // If you change anything in this Export or Import steps, 
            // you'll have to update the UploadMxdArgs.Step property setter
            ExportRequest = 13, // AlwaysLast I know this is a bit stupid, but I have to pline in the code later on, so it sits here
            FindWorkspaceItems = 14,
            CollectingFiles = 15,
            BuildWorkspaceFile = 16,
            AddItem = 17,
            CreateCompressedMxdFile = 18,
            DownloadMxd = 19,
            PercentComplete = 20, // AlwaysLast
            SavingMxd = 21,
            ExportComplete = 22,

#endregion Export

            // Mostly used on the Player. But this could easier be in a button some day.
            CopyMxdFileInLocalCache = 23,
            DataServerRebuildingImportMxdFile = 24,

            // The steps 045's workspace import and export windows show.
            CollectingWSInformation = 25,
            MovingFilesFromCache = 26,
            ExportOperationCompleted = 27,
            DownloadVisualElements = 28,
            CopyingRemoteFileToLocalCache = 29,
            DeleteTemporaryExtractionFolder = 30,
            UploadingInternalGeodatabaseToServer = 31,
            RebuildingDataServerDatabase = 32,
        }

        /// <summary>
        /// Returns the step value (int) for the given step identifier.
        /// Can be used as index nachlooking up a string array in which the progress messages for each step are stored
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public static int ExportStepIndex(Step step)
        {
            // Index is 1-based position in the export list, not the enum value; steps not in the
            // list give 0. BuildContent is shared with import.
            InitializeExportSteps();
            int index = 1;
            foreach (var s in _exportSteps)
            {
                if (s.Equals(step))
                    return index;

                index++;
            }

            return 0;
        }

        [TypeConverter(typeof(LocalizedConverter))]
        public enum Stage
        {
            Unknown = 0,
            UploadFile = 1,
            ReadingFile = 2,
            CreateWorkspace = 3,
            ContactDataServer = 4,
            ExtractingData = 5,
            CreateMxd = 6,
            ImportDone = 7, // AlwaysLast
            ExportDone = 8, // AlwaysLast
            // The stages 045's workspace import and export windows show.
            DownloadPresentations = 9,
            WorkspaceImport = 10,
            WorkspaceCompleted = 11,
            ExportOperationCompleted = 12,
        }

        /// <summary>
        /// Localized string for an enum value in the resources.
        /// For the random portions of the progressbar, we don't need to be able to translate the text. We just typecast to an integer
        /// and put that in the xml. It doesn't have to be read back and translated in another language. It doesn't tell the user anything
        /// anything useful anyway.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetStageEnumValueAsString(Stage value)
        {
            // Sent as a number in invariant culture so the text never depends on the local
            // culture.
            return ((int) value).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Get the text for the progress stage as it is to be shown in the Main Window or Assistant progress information.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetStageResourceString(Stage value)
        {
            // Localization with (post data binding) conversion as in http://msdn.microsoft.com/en-us/library/ms788777.aspx
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Stage));
            try
            {
                var progressText = converter.ConvertToString(value);
                if (String.IsNullOrEmpty(progressText) == false)
                {
                    return progressText;
                }
            }
            catch (Exception)
            {
                // The resources can't exist, but for the detailed progress we like to try that to provide additional
                // information to the user We've taken the big cut on random content transfer (and we really do... we cancel content
                // transfer on random cache as that cache is no longer true/real). But the detailed progress content transfer detail
                // display will still have to exist until it's completely rewritten and redundant code removed (which is the whole next
                // generation P&R-app :) )
                // Oct-14 - Same goes for this new-new-new Command World detailed progress, but had a look into making a real localized
                // enum to string
            }
            // And if it can't be localized - because of missing resources or whatever reason - that's a bummer...
            // but we'll return the enum value as string value then: Unknown
            return converter.ConvertToString(Stage.Unknown);
        }

        /// <summary>
        /// Helper to translate enum int values send as strings from DataSrevice (mainly TransferService) to the respective localized value
        /// </summary>
        /// <param name="intValue"></param>
        /// <returns></returns>
        public static string GetStageResourceString(string intValue)
        {
            int enumAsInt = 0;
            // Unparsable input leaves 0, which is Stage.Unknown.
            int.TryParse(intValue, out enumAsInt);
            return GetStageResourceString((Stage)enumAsInt);
        }

        /// <summary>
        /// Parses the int as step 
        /// </summary>
        /// <param name="intValue"></param>
        /// <returns></returns>
        public static Step GetStepEnum(string intValue)
        {
            int enumAsInt = 0;
            // A failed parse leaves 0, which is Step.Unknown. Casting an int to an enum does not
            // throw, so values outside the enum come back unchanged.
            int.TryParse(intValue, out enumAsInt);
            try
            {
                return (Step)enumAsInt;
            }
            catch (Exception)
            {
                return Step.Unknown;
            }
        }

        /// <summary>
        /// Parses the int as step 
        /// </summary>
        /// <param name="intValue"></param>
        /// <returns></returns>
        public static Step GetStepEnum(int intValue)
        {
            try
            {
                return (Step) intValue;
            }
            catch (Exception)
            {
                return Step.Unknown;
            }
        }

        /// <summary>
        /// Returns the enum in string form. Used to transfer the value through the communication line (tcp or queue),
        /// as this will always represent a number.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetStepEnumValueAsString(Step value)
        {
            return ((int)value).ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Get the resource-file-partinformation key to get a (maybe localized) string for a specific progress step. 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetStepResourceString(Step value)
        {
            // Localization with (post data binding) conversion as in http://msdn.microsoft.com/en-us/library/ms788777.aspx
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Step));
            try
            {
                var progressText = converter.ConvertToString(value);
                if (String.IsNullOrEmpty(progressText) == false)
                {
                    return progressText;
                }
            }
            catch (Exception)
            {
                // The resources can't exist, but for the detailed progress we like to try that to provide additional
                // information to the user We've taken the big cut on random content transfer (and we really do... we cancel content
                // transfer on random cache as that cache is no longer true/real). But the detailed progress content transfer detail
                // still exist until it's completely rewritten and redundant code removed (which is the whole next
                // generation P&R-app :) )
                // Oct-14 - Same goes for this new-new-new Command World detailed progress
            }
            // And if it can't be localized - because of missing resources or whatever reason - that's a bummer...
            // but we'll return the enum value as string value then: Unknown
            return converter.ConvertToString(Step.Unknown);
        }

        /// <summary>
        /// Get the resource-file-partinformation key to get a (maybe localized) string for a specific progress step. 
        /// </summary>
        /// <param name="intValue"></param>
        /// <returns></returns>
        public static string GetStepResourceString(string intValue)
        {
            int enumAsInt = 0;
            int.TryParse(intValue, out enumAsInt);
            // Localization with (post data binding) conversion as in http://msdn.microsoft.com/en-us/library/ms788777.aspx
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(Step));
            try
            {
                var progressText = converter.ConvertToString((Step) enumAsInt);
                if (String.IsNullOrEmpty(progressText) == false)
                {
                    return progressText;
                }
            }
            catch (Exception)
            {
                // The resources can't exist, but for the detailed progress we like to try that to provide additional
                // information to the user We've taken the big cut on random content transfer (and we really do... we cancel content
                // transfer on random cache as that cache is no longer true/real). But the detailed progress content transfer detail
                // still exist until it's completely rewritten and redundant code removed (which is the whole next
                // generation P&R-app :) )
                // Oct-14 - Same goes for this new-new-new Command World detailed progress
            }
            // And if it can't be localized - because of missing resources or whatever reason - that's a bummer...
            // but we'll return the enum value as string value then: Unknown
            return converter.ConvertToString(Step.Unknown);
        }

        static void InitializeExportSteps()
        {
            if (_exportSteps == null)
            {
                // Lazily built once; the order here sets the indices returned by ExportStepIndex
                // and TotalExportSteps.
                _exportSteps = new List<Step>()
                                   {
                                       ImportExportProgress.Step.ExportRequest,
                                       ImportExportProgress.Step.FindWorkspaceItems, 
                                       ImportExportProgress.Step.CollectingFiles,
                                       ImportExportProgress.Step.BuildWorkspaceFile,
                                       ImportExportProgress.Step.AddItem , 
                                       ImportExportProgress.Step.DownloadMxd , 
                                       ImportExportProgress.Step.BuildContent , 
                                       ImportExportProgress.Step.PercentComplete, // Even though first - put here to get subtracted in the list (better maintenance)
                                       ImportExportProgress.Step.CreateCompressedMxdFile,
                                       ImportExportProgress.Step.SavingMxd, 
                                       ImportExportProgress.Step.ExportComplete, 
                                   };
                // TotalExportSteps stays 0 until ExportStepIndex has been called once.
                TotalExportSteps = _exportSteps.Count;
            }
        }

        #endregion ExportOperationSteps

        #region ImportOperationSteps

        /// <summary>
        /// Returns the step value (int) for the given step identifier.
        /// Can be used as index nachlooking up a string array in which the progress messages for each step are stored
        /// </summary>
        /// <param name="step"></param>
        /// <returns></returns>
        public static int ImportStepIndex(Step step)
        {
            // ImportStepIndex and TotalImportSteps follow the same lazy rule as the export list.
            InitializeImportSteps();
            int index = 1;
            foreach (var s in _importSteps)
            {
                if (s.Equals(step))
                    return index;

                index++;
            }

            return 0;
        }

        private static void InitializeImportSteps()
        {
            if (_importSteps == null)
            {
                // Order sets import indices, so CopyMxdFileInLocalCache is index 1 although its
                // enum value is 23.
                _importSteps = new List<Step>()
                                   {
                                       ImportExportProgress.Step.CopyMxdFileInLocalCache,
                                       ImportExportProgress.Step.UploadMxdFile,
                                       ImportExportProgress.Step.DataServerRebuildingImportMxdFile,
                                       ImportExportProgress.Step.AnalyzeMxdFile,
                                       ImportExportProgress.Step.ReadMxdFile,
                                       ImportExportProgress.Step.ExtractData,
                                       ImportExportProgress.Step.ProcessThumbnail,
                                       ImportExportProgress.Step.BuildWorkspaceStructure,
                                       ImportExportProgress.Step.BuildContent,
                                       ImportExportProgress.Step.FinalizeContent,
                                       ImportExportProgress.Step.SavingDatabase,
                                       ImportExportProgress.Step.SendToSubscribers,
                                       ImportExportProgress.Step.AddToWorkspace,
                                       ImportExportProgress.Step.ImportComplete,
                                   };
                TotalImportSteps = _importSteps.Count;
}
        }

        #endregion ImportOperationSteps

        #region ErrorsAndWarnings

        /// <summary>
        /// Localized string for an enum value in the resources.
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public static string GetErrorLocalizedString(OperationError error)
        {
            // Localization with (post data binding) conversion as in http://msdn.microsoft.com/en-us/library/ms788777.aspx
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(OperationError));

            try
            {
                var message = converter.ConvertToString(error);
                if (String.IsNullOrEmpty(message) == false)
                {
                    return message;
                }
            }
            catch(Exception ex)
            {
                // OutOfMemoryException is rethrown; any other conversion failure falls back to the
                // general error text.
                if (ex is OutOfMemoryException)
                    throw;
            }

            // And if it can't be localized - because of missing resources or whatever reason - that's a bummer...
            // but we'll return the enum value as string value then: GeneralErrorFormat
            return converter.ConvertToString(OperationError.GeneralErrorFormat);
        }

        /// <summary>
        /// Return the operationError for a string value
        /// If it can't be parsed back to an enum, or if it's not part of the OperationError-Enum, a defaultError value is returned
        /// (Covers for newer version of the backend system not beeing aware of the errorname sent via the Dataservice to any assistant)
        /// </summary>
        /// <param name="errorName"></param>
        /// <param name="defaultError"></param>
        /// <returns></returns>
        public static OperationError GetOperationError(string errorName, OperationError defaultError)
        {
            OperationError opError;
            if (Enum.TryParse(errorName, out opError))
            {
                // Enum.TryParse accepts numeric strings such as "99", so IsDefined is needed to
                // reject values outside the enum.
                if (!Enum.IsDefined(typeof (OperationError), opError))
                {
                    opError = defaultError;
                }
            }
            else
            {
                opError = defaultError;
            }
            return opError;
        }

        /// <summary>
        /// Names are parsed by GetOperationError, so renaming a member makes peers that send the
        /// old name receive the default.
        /// </summary>
        [TypeConverter(typeof(LocalizedConverter))]
        public enum OperationError
        {
            // These error will be shown to the user in localized form instead of the exception.
            ExportNotAWorkspace,
            ExportNotAFolder,
            ExportUnableToCreateMxdFile,
            ExportMissingMxdFile,
            ExportGeneralErrorFormat,
            ImportExceptionInvalidMxdFile,
            ImportUnableToExtractData,
            ImportGeneralErrorFormat,

            GeneralErrorFormat
        }

        /// <summary>
        /// Localized string for an enum value in the resources.
        /// </summary>
        /// <param name="warning"></param>
        /// <returns></returns>
        public static string GetWarningLocalizedString(OperationWarning warning)
        {
            // Localization with (post data binding) conversion as in http://msdn.microsoft.com/en-us/library/ms788777.aspx
            TypeConverter converter = TypeDescriptor.GetConverter(typeof(OperationWarning));

            try
            {
                var message = converter.ConvertToString(warning);
                if (String.IsNullOrEmpty(message) == false)
                {
                    return message;
                }
            }
            catch (Exception ex)
            {
                if (ex is OutOfMemoryException)
                    throw;
            }

            // And if it can't be localized - because of missing resources or whatever reason - that's a bummer...
            // but we'll return the enum value as string value then: GeneralWarningFormat
            return converter.ConvertToString(OperationWarning.GeneralWarningFormat);
        }

        /// <summary>
        /// Return the operationWarning for a string value
        /// If it can't be parsed back to an enum, or if it's not part of the OperationWarning-Enum, a defaultWarning value is returned
        /// (Covers for newer version of the backend system not beeing aware of the warningName sent via the Dataservice to any assistant)
        /// </summary>
        /// <param name="warningName"></param>
        /// <param name="defaultWarning"></param>
        /// <returns></returns>
        public static OperationWarning GetOperationWarning(string warningName, OperationWarning defaultWarning)
        {
            OperationWarning opWarning;
            if (Enum.TryParse(warningName, out opWarning))
            {
                // Same check as for errors: a numeric string that parses but is undefined gets the
                // default warning.
                if (!Enum.IsDefined(typeof(OperationWarning), opWarning))
                {
                    opWarning = defaultWarning;
                }
            }
            else
            {
                opWarning = defaultWarning;
            }
            return opWarning;
        }

        [TypeConverter(typeof(LocalizedConverter))]
        public enum OperationWarning
        {
            // These error will be shown to the user in localized form instead of the exception.
            ExportMissingContentFile,
            ExportUnableToAddFile,
            ExportMissingThumbnail,
            ExportGeneralWarningFormat,

            ImportUnableToExtractContentFile,
            ImportMissingContent,
            ImportMissingThumbnail,            
            ImportGeneralWarningFormat,

            GeneralWarningFormat
        }

        #endregion ErrorsAndWarnings

        private static List<Step> _exportSteps;
        private static List<Step> _importSteps;
        
        public static int TotalExportSteps { get; private set; }
        public static int TotalImportSteps { get; private set; }

        static ImportExportProgress()
        {
            // Totals stay 0 until the step lists are first built through the step index methods.
            TotalImportSteps = 0;
            TotalExportSteps = 0;
        }

        /// <summary>
        /// LocalizationClass for enums
        /// </summary>
        public class LocalizedConverter : ResourceEnumConverter
        {
            public LocalizedConverter(Type type)
                : base(type, Resources.ResourceManager)
            {
            }
        }
    }
}
