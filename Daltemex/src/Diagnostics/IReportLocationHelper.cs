/*
 * Finds the path of ireport.exe: first beside the entry assembly, then in the ToolsPath registry
 * value, trying the native key before the same key under Wow6432Node. When neither file exists, it
 * still returns the last path it built rather than an empty string, so callers may get a path that
 * does not exist. Errors in either step are rethrown, wrapped with a message naming that step.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Win32;

namespace Daltemex.Diagnostics
{
    public static class IReportLocationHelper
    {
        private const string ErrorReportingName = "ireport.exe";
        private const string ToolsRegPath = @"HKEY_LOCAL_MACHINE\SOFTWARE\Daltemex\Moxie\Tools";
        private const string ToolsRegPathOnx64 = @"HKEY_LOCAL_MACHINE\SOFTWARE\Wow6432Node\Daltemex\Moxie\Tools";
        private const string ToolsPathRegKey = "ToolsPath";

        public static string GetErrorApplicationLocation()
        {
            string errorReportingLocation = String.Empty;
            try
            {
                errorReportingLocation = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), ErrorReportingName);
                if (File.Exists(errorReportingLocation))
                    return errorReportingLocation;
            }
            catch (Exception ex)
            {
                throw new Exception("An exception occured while attempting to obtain the Error Application's location from the application folder.", ex);
            }

            try
            {
                // Registry.GetValue gives null when the key is absent and the empty-string default
                // when the value is missing; both cases fall through to the Wow6432Node key.
                string toolsPath = Registry.GetValue(ToolsRegPath, ToolsPathRegKey, String.Empty) as string;
                if (String.IsNullOrWhiteSpace(toolsPath))
                    toolsPath = Registry.GetValue(ToolsRegPathOnx64, ToolsPathRegKey, String.Empty) as string;
            
                if (!String.IsNullOrWhiteSpace(toolsPath))
                {
                    errorReportingLocation = Path.Combine(toolsPath, ErrorReportingName);
                    if (File.Exists(errorReportingLocation))
                        return errorReportingLocation;
                }
            }
            catch (Exception ex)
            {
                throw new Exception("An exception occured while attempting to obtain the Error Application's location from the registry.", ex);
            }

            return errorReportingLocation;
        }
    }
}
