/*
 * Writes one error text to error.log in the current working directory, replacing whatever the file
 * held before, and ignores any failure to write.
 */
using System;
using System.IO;


namespace DPServerAuthConfig
{
    public sealed class Logger
    {
        const string logFile = "error.log";
        public static void LogErrorToFile(string error)
        {
            string logFilePath = Environment.CurrentDirectory;
            logFilePath += "\\" + logFile;

            try
            {
                using (StreamWriter sw = File.CreateText(logFilePath))
                {
                    sw.Write(error);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
