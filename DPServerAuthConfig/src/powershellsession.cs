/*
 * Runs one PowerShell script in a hidden child process and reports what it printed. Static
 * builders turn a record or view model into a string of -name "value" pairs, quoting each value
 * for the Windows command line. The controller passes that string and the script path to the
 * constructor, then calls ExecuteCommand. Async handlers collect stdout and stderr while the
 * process runs. After it exits, the collected errors and "tool:" messages are raised as events on
 * the calling thread, and the thumbprint announced on stdout is returned.
 */
using System;
using System.Diagnostics;
using System.Text;
using DPServerAuthConfig.ViewModel;
using DPServerAuthConfig;
using DPServerAuthConfig.Models;

namespace DPServerAuthConfig
{
    sealed class PowershellSession
    {
        /// <summary>
        /// Holds the token that follows "-thumbprint" in the script's output. It is reset at the
        /// start of each run.
        /// </summary>
        private string _lastThumbprint;
        private string _cmdLine, _scritpPath;
        /// <summary>
        /// Accumulated text from the script's error stream and from its "tool:" lines, one line per
        /// entry.
        /// </summary>
        private string _errorOutput, _infoOutput;
        private bool _errorOccured, _outputOccured;
        public event EventHandler<PowershellOutputErrorArgs> ErrorOccurred;
        public event EventHandler<PowershellOutputErrorArgs> OutputOccurred;

        public PowershellSession(string scritpPath, string commandLine)
        {
            _cmdLine = commandLine;
            _scritpPath = scritpPath;
        }

        /// <summary>
        /// Builds the generate script's arguments. The password is passed as plain text, quoted the
        /// same way as the other values.
        /// </summary>
        public static string BuildGenerateCommandArguments(ClientRecordViewModel viewModel, string dpsClientRecordsFullFilePath, string password)
        {
            StringBuilder commandBuilder = new StringBuilder(300);
            var recordData = viewModel.Data;
            AddArgumentValue(commandBuilder, "subject", QuoteArgument(recordData.Subject));
            AddArgumentValue(commandBuilder, "friendlyName", QuoteArgument(recordData.FriendlyName));
            AddArgumentValue(commandBuilder, "thumbprintFilePath", QuoteArgument(dpsClientRecordsFullFilePath));
            AddArgumentValue(commandBuilder, "exportPath", QuoteArgument(viewModel.CertificateExportFilePath));
            AddArgumentValue(commandBuilder, "password", QuoteArgument(password));
            return commandBuilder.ToString();
        }

        public static string BuildRemoveClientRecordCommandArguments(ClientRecordModel viewModel, string dpsClientRecordsFullFilePath)
        {
            StringBuilder commandBuilder = new StringBuilder(300);
            AddArgumentValue(commandBuilder, "friendlyName", QuoteArgument(viewModel.FriendlyName));
            AddArgumentValue(commandBuilder, "thumbprint", QuoteArgument(viewModel.Thumbprint));
            AddArgumentValue(commandBuilder, "thumbprintFilePath", QuoteArgument(dpsClientRecordsFullFilePath));
            return commandBuilder.ToString();
        }

        public string ExecuteCommand()
        {
            return StartPowershellSession(_scritpPath, _cmdLine);

        }

        /// <summary>
        /// Starts PowerShell with the script file and arguments, waits for it to exit, then raises
        /// the events and returns the parsed thumbprint.
        /// </summary>
        private string StartPowershellSession(string scriptPath, string arguments)
        {

            var process = new Process();
            var processStartInfo = process.StartInfo;
            processStartInfo.FileName = "powershell";
            processStartInfo.CreateNoWindow = true;
            processStartInfo.UseShellExecute = false;
            processStartInfo.RedirectStandardOutput = true;
            processStartInfo.RedirectStandardError = true;

            //script can be called providing the full path of the script as an argument
            //but thereafter, the rest of params should be provided quoted
            scriptPath = "\"" + scriptPath + "\"";
            // The script path is quoted because it may contain spaces. The result looks like
            // -ExecutionPolicy Unrestricted -NoLogo -NonInteractive -FILE "C:\s\x.ps1" -subject
            // "a" and so on.
            processStartInfo.Arguments = "-ExecutionPolicy Unrestricted -NoLogo -NonInteractive -FILE " + scriptPath + " " + arguments;

            process.OutputDataReceived += Process_OutputDataReceived;
            process.ErrorDataReceived += Process_ErrorDataReceived;

            // Reset before the process starts, so that a run with no "-thumbprint" line returns
            // null.
            _lastThumbprint = null;

            process.Start();

            process.BeginOutputReadLine();
            process.BeginErrorReadLine();


            // WaitForExit without a timeout also waits for the redirected streams to be read to
            // their end, so the collected text is complete when the reads are cancelled.
            process.WaitForExit();
            process.CancelErrorRead();
            process.CancelOutputRead();

            process.OutputDataReceived -= Process_OutputDataReceived;
            process.ErrorDataReceived -= Process_ErrorDataReceived;

            // The events are raised only after the process has ended, never while it is still
            // printing.
            if (_errorOccured)
            {
                OnErrorOccured();
            }

            if (_outputOccured)
            {
                OnOutputOccured();
            }


            return _lastThumbprint;

        }


        private void OnErrorOccured()
        {
            if (ErrorOccurred == null) return;

            // Logging happens only when a handler is subscribed.
            Logger.LogErrorToFile(_errorOutput);
            ErrorOccurred(this, new PowershellOutputErrorArgs(_errorOutput));
        }

        private void OnOutputOccured()
        {
            if (OutputOccurred == null) return;

            OutputOccurred(this, new PowershellOutputErrorArgs(_infoOutput));
        }


        void Process_ErrorDataReceived(object sender, DataReceivedEventArgs outLine)
        {
            if (!string.IsNullOrEmpty(outLine.Data))
            {
                _errorOccured = true;
                // Each non-empty stderr line is appended with a line break, and any such line
                // marks the run as failed.
                _errorOutput += outLine.Data + Environment.NewLine;
                System.Diagnostics.Trace.TraceInformation(Environment.NewLine + "Error " + outLine.Data);
            }
        }

        /// <summary>
        /// Parses stdout line by line. A "-thumbprint" line provides the return value, a "tool:"
        /// line is collected for OutputOccurred, and any other line is only traced.
        /// </summary>
        void Process_OutputDataReceived(object sender, DataReceivedEventArgs outLine)
        {
            if (!string.IsNullOrEmpty(outLine.Data))
            {
                System.Diagnostics.Trace.TraceInformation(Environment.NewLine + " " + outLine.Data);
                var output = (outLine.Data as string);
                //the thumbrpint(-thumbprint 11112wwwwwww) is read only if exporting the certificate was successful 
                if (output != null)
                {
                    if (output.StartsWith("-thumbprint"))
                    {
                        // For example, "-thumbprint ABC" splits into "-thumbprint" and "ABC", so
                        // "ABC" is kept. A line with no space keeps the previous value.
                        var outParams = output.Split(' ');
                        if (outParams.Length > 1)
                        {
                            _lastThumbprint = outParams[1];
                        }

                    }
                    else if (output.StartsWith("tool:"))//inform about powershell problems
                    {
                        _outputOccured = true;
                        // Substring(5) removes the "tool:" prefix.
                        _infoOutput += outLine.Data.Substring(5) + Environment.NewLine;
                    }
                }
            }
        }

        /// <summary>
        /// Appends " -name value", so the result starts with a space that separates it from the
        /// script path.
        /// </summary>
        private static void AddArgumentValue(StringBuilder builder, string argumentName, string argumentValue)
        {
            builder.Append(" -").Append(argumentName).Append(" ").Append(argumentValue);
        }

        /// <summary>
        /// Wraps the value in double quotes so Windows argument splitting returns it unchanged. A
        /// null value becomes an empty quoted string.
        /// </summary>
        private static string QuoteArgument(string value)
        {
            if (value == null) value = string.Empty;

            var quoted = new StringBuilder("\"");
            // Backslashes are counted rather than copied, because how many to write depends on the
            // character that follows them.
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                if (c == '"')
                {
                    // Backslashes before a quote are doubled and one more escapes the quote. For
                    // example, a\"b becomes "a\\\"b".
                    quoted.Append('\\', backslashes * 2 + 1);
                }
                else
                {
                    quoted.Append('\\', backslashes);
                }
                backslashes = 0;
                quoted.Append(c);
            }
            // Trailing backslashes are doubled so they don't escape the closing quote. For
            // example, C:\dir\ becomes "C:\dir\\".
            quoted.Append('\\', backslashes * 2);
            quoted.Append('"');
            return quoted.ToString();
        }

    }


    /// <summary>
    /// Carries the collected text for both session events. For OutputOccurred it holds the "tool:"
    /// messages, not errors.
    /// </summary>
    public class PowershellOutputErrorArgs : EventArgs
    {
        public string Errors { get; set; }

        public PowershellOutputErrorArgs(string errors)
        {
            Errors = errors;
        }
    }
}
