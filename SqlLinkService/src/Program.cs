/*
 * Runs the same Service object either as a Windows service or, when started from a desktop
 * session, inside a form that is handed that instance. Service mode first hooks unhandled
 * exceptions so they are traced at Critical level through Service's shared trace source.
 * Interactive mode registers no such hook.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using System.Windows.Forms;

namespace SqlLinkService
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            Service _Service = new Service();

            // True when launched from a user session, such as a debugger or Explorer, and false
            // when the Service Control Manager starts the process.
            if (System.Environment.UserInteractive)
            {
                MainForm form = new MainForm();
                form.SQLLinkService = _Service;
                Application.Run(form);
            }
            else
            {
                // Hooked before ServiceBase.Run so that faults on any thread during the service's
                // lifetime reach the trace.
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                ServiceBase[] ServicesToRun = new ServiceBase[] 
                { 
                    _Service 
                };

                ServiceBase.Run(ServicesToRun);
            }
        }

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Any failure while tracing is swallowed so the handler adds no second exception.
            try
            {
                string sMessage = string.Empty;
                string sStackTrace = string.Empty;
                // The message and stack trace stay empty when the thrown object is not an
                // Exception.
                Exception ex = e.ExceptionObject as Exception;
                if (ex != null)
                {
                    sMessage = ex.Message;
                    sStackTrace = ex.StackTrace;
                }
                string sFormatted = string.Format("Unhandled exception occurred in the current domain. IsTerminating={0}. {1} {2}", e.IsTerminating, sMessage, sStackTrace);
                Service._TraceSource.TraceData(TraceEventType.Critical, 0, sFormatted);
            }
            catch (Exception)
            {
            }
        }
    }
}
