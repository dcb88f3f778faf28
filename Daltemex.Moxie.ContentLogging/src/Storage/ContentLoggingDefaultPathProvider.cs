using System;
using System.IO;
namespace Daltemex.Moxie.ContentLogging.Storage
{
    public static class ContentLoggingDefaultPathProvider
    {
        /// <summary>
        /// Default root folder for produced logs, under the shared application data folder, for
        /// example C:\ProgramData\Daltemex\Moxie\Logs.
        /// </summary>
        public static string GetContentLogsProducerStorageDefaultPath()
        {
            return ContentLoggingDefaultPathProvider.GetContentLogsProducerStorageDefaultPathInternal();
        }

        private static string GetContentLogsProducerStorageDefaultPathInternal()
        {
            var output = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
            output = Path.Combine(output, "Daltemex", "Moxie", "Logs");
            return output;
        }
    }
}
