/*
 * Reports an application error file to a remote incident service and then restarts the
 * application, showing dialogs unless silent mode is requested. ReportIncident is the entry point:
 * it subscribes nothing itself but returns the pipeline built by ReportIncidentInternal, logs and
 * swallows any error from it, and restarts the application in its Finally step. Each dialog and
 * the upload run synchronously inside Observable.Create, so nothing happens until the caller
 * subscribes. A successful upload is recorded per application in a local XML incidents log.
 * GetRestartDelay later reads that same log to decide whether the restart must be delayed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.ServiceModel;
using System.Text;
using System.Xml.Linq;
using Daltemex.ErrorHandling.Common;

namespace Daltemex.ErrorHandling.IReport
{
    class ReportService : IReportService
    {
        /// <summary>
        /// Carries the details dialog itself as Sender so the pipeline can read the user's Restart
        /// choice after the dialog has closed, together with whether the user agreed to send the
        /// report.
        /// </summary>
        private class IncidentDialogEventArgs : EventArgs
        {
            public IncidentDialogEventArgs(object sender, bool sendReport)
            {
                Sender = sender;
                SendReport = sendReport;
            }

            public object Sender { get; private set; }

            public bool SendReport { get; private set; }
        }

        /// <summary>
        /// Each factory builds a fresh instance on every call, so each dialog is shown once and
        /// each upload uses and disposes its own reporter.
        /// </summary>
        private Func<IIncidentReporter> _IncidentReporterFactory;
        
        private Func<IReportDialog> _ReportDialogFactory;

        private Func<IDetailsDialog> _DetailsDialogFactory;

        private Func<IDialog> _FailedConnectionDialogFactory;

        /// <summary>
        /// Shared between the report pipeline and the Finally step of ReportIncident. It starts
        /// true and only the details dialog changes it, so silent runs, cancelled runs and failed
        /// runs all restart.
        /// </summary>
        private bool _IssueRestart = true;

        /// <summary>
        /// One log file holds entries for every application, keyed by application name.
        /// </summary>
        private string _IncidentsFilePath = Constants.IncidentsFile.LocalPath;

        private string _ApplicationPath = string.Empty;

        public ReportService(string applicationPath)
        {
            _ApplicationPath = applicationPath;
            _IncidentReporterFactory = () => new IncidentReportClient(Constants.Reporting.ServiceAddress);
            _DetailsDialogFactory = () => new ErrorDetailsDialog();
            _ReportDialogFactory = () => new IncidentReportDialog();
            _FailedConnectionDialogFactory = () => new FailedConnectionDialog();
        }
        
        /// <summary>
        /// Errors are logged and turned into an empty completion, so the caller never sees OnError.
        /// Finally runs on completion, on error or on disposal, and the restart is issued there.
        /// </summary>
        public IObservable<Unit> ReportIncident(ReportOptions reportOptions, RestartOptions restartOptions)
        {
            return ReportIncidentInternal(reportOptions)
              .Catch<Unit, Exception>(ex =>
              {
                  Logger.LogMessage(TraceEventType.Error, ex.Message, null);
                  return Observable.Empty<Unit>();
              })
              .Finally(() =>
              {
                  if (_IssueRestart)
                  {
                      Logger.LogMessage("We have a Restart request");
                      TimeSpan? delay = null;
                      try
                      {
                        // Without an application path, no delay is computed and the restart
                        // happens at once.
                        if (!string.IsNullOrEmpty(_ApplicationPath))
                        {
                            delay = GetRestartDelay(_ApplicationPath, _IncidentsFilePath);
                            Logger.LogMessage("Restart [{0}]" + restartOptions.ProcessPath);
                        }
                      }
                      catch (Exception ) { }
                      IssueRestart(restartOptions, delay);
                  }
              });
        }
        
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private IObservable<Unit> ReportIncidentInternal(ReportOptions reportOptions)
        {
            if (reportOptions == null)
            {
                return Observable.Throw<Unit>(new NullStartupArgumentsException("Report options must be non null"));
            }

            if (!reportOptions.AreValid())
            {
                return Observable.Throw<Unit>(new InvalidStartupArgumentsException("Valid report options were not provided"));
            }

            bool allowReporting;
            
            // A missing or unparseable ReportErrors setting counts as true; only a value
            // bool.TryParse reads as false (such as "False") turns reporting off.
            if (!bool.TryParse(ConfigurationManager.AppSettings["ReportErrors"], out allowReporting))
            {
                allowReporting = true;
            }

            if (!allowReporting)
            {
                return Observable.Empty<Unit>();
            }

            // The interactive path shows the details dialog, uploads with user-driven retries,
            // saves the result and then shows the work item number. The silent path only uploads
            // and saves.
            if (!reportOptions.Silent)
            {
                return
                    ShowDetailsDialog(reportOptions.ErrorPath)
                    .Do(ev => _IssueRestart = (ev.Sender as IDetailsDialog).Restart)
                    .Where(ev => ev.SendReport)

                    .Select(ev => GenerateIncident(reportOptions.ErrorPath))

                    .SelectMany(inc =>
                    {
                        // The flag is cleared only when an upload delivers a report, so DoWhile
                        // resubscribes, repeating the upload, only after a pass that ended empty
                        // because the user chose retry.
                        bool retry = true;
                        return
                            UploadIncident(inc)
                            .Do(i => retry = false)
                            .Catch<IncidentReport, CommunicationException>(ex =>
                                                                           {
                                                                               Logger.LogException(ex);
                                                                               // A processing fault raised by the service is passed
                                                                               // on without a retry prompt, since the server
                                                                               // received the request. Other communication failures
                                                                               // offer the user a retry.
                                                                               if (ex is FaultException<IncidentProcessingFault>)
                                                                               {
                                                                                   return Observable.Throw<IncidentReport>(ex);
                                                                               }
                                                                               return
                                                                                   ShowFailedConnectionDialog()
                                                                                   .SelectMany(r => r ? Observable.Empty<IncidentReport>() : Observable.Throw<IncidentReport>(ex));
                                                                           })
                            .DoWhile(() => retry);
                    })

                    .Do(report => PersistIncidentReport(report))
                    .SelectMany(report => ShowIncidentReportDialog(report));
            }
            else
            {
                // Defer delays reading the incident file until subscription and turns an exception
                // from GenerateIncident into OnError instead of a throw at call time.
                return Observable.Defer(() =>
                        {
                            var incident = GenerateIncident(reportOptions.ErrorPath);
                            return UploadIncident(incident);
                        })
                        .Do((report) => PersistIncidentReport(report))
                        .Select(r => new Unit());
            }
        }

        private IObservable<bool> ShowFailedConnectionDialog()
        {
            return Observable.Create<bool>(obs =>
            {
                try
                {
                    Logger.LogMessage("Showing failed connection dialog");
                    bool? retry = this._FailedConnectionDialogFactory().ShowDialog();
                    // A dialog result of null or false both count as not retrying.
                    obs.OnNext(retry != null && retry.Value);
                    obs.OnCompleted();
                }
                catch (Exception ex)
                {
                    obs.OnError(ex);
                }

                // The work has already finished by the time subscription returns, so there is
                // nothing to cancel.
                return () => { };
            });
        }

        private IObservable<IncidentDialogEventArgs> ShowDetailsDialog(string errorPath)
        {
            return Observable.Create<IncidentDialogEventArgs>(obs =>
            {
                try
                {
                    Logger.LogMessage("Showing incident dialog");
                    var dialog = this._DetailsDialogFactory();

                    // Preset so the restart option is on when the dialog first appears.
                    dialog.Restart = true;
                    // ReadTextFromFile throws when the file is missing, and the catch below turns
                    // that into OnError before any dialog is shown.
                    dialog.Details = ReadTextFromFile(errorPath);
                    dialog.BugFileReport = string.Format(CultureInfo.InvariantCulture, "{0}", errorPath);

                    bool? proceed = dialog.ShowDialog();

                    bool userChoseToSendIncident = proceed != null && proceed.Value;

                    if (userChoseToSendIncident)
                        Logger.LogMessage("User chose to send incident");
                    else
                        Logger.LogMessage("Operation was cancelled");

                    obs.OnNext(new IncidentDialogEventArgs(dialog, userChoseToSendIncident));
                    obs.OnCompleted();

                }
                catch (Exception ex)
                {
                    obs.OnError(ex);
                }
                return () => { };
            });
        }

        private IObservable<IncidentReport> UploadIncident(Incident incident)
        {
            return Observable.Create<IncidentReport>(obs =>
            {
                // The reporter is disposed as soon as the call returns or fails, before the
                // sequence is handed back.
                using (var reporter = this._IncidentReporterFactory())
                {
                    try
                    {
                        Logger.LogMessage("Attempting to upload incident");
                        var report = reporter.ReportIncident(incident);
                        Logger.LogMessage("Successfully uploaded incident");
                        obs.OnNext(report);
                        obs.OnCompleted();
                    }
                    catch (Exception ex)
                    {
                        Logger.LogMessage("Error occurred while uploading incident");
                        obs.OnError(ex);
                    }
                }
                return () => { };
            })
            .Timeout(Constants.Reporting.UploadTimeout);
        }

        private Incident GenerateIncident(string incidentFile)
        {
            var fi = new FileInfo(incidentFile);
            // Both the folder and the file must exist; otherwise a FileNotFoundException is thrown
            // naming the path.
            if (!fi.Directory.Exists ||
                !fi.Exists)
            {
                throw new FileNotFoundException(string.Format(CultureInfo.InvariantCulture, "{0} does not exist", incidentFile));
            }

            // The whole error file must be well-formed XML, since XElement.Load throws otherwise.
            // A new Guid identifies each generated incident, including each one built during a
            // retry.
            Incident incident = new Incident()
            {
                Data = XElement.Load(incidentFile),
                IncidentId = Guid.NewGuid()
            };

            return incident;
        }

        private IObservable<Unit> ShowIncidentReportDialog(IncidentReport report)
        {
            return Observable.Create<Unit>(obs =>
            {
                try
                {
                    Logger.LogMessage("Showing incident report dialog");
                    var dialog = _ReportDialogFactory();
                    dialog.Identifier = report.WorkItemId.ToString(CultureInfo.InvariantCulture);
                    // The dialog result is ignored; Unit is emitted once the dialog closes.
                    dialog.ShowDialog();
                    obs.OnNext(new Unit());
                    obs.OnCompleted();
                }
                catch (Exception ex)
                {
                    obs.OnError(ex);
                }

                return () => { };
            });
        }

        /// <summary>
        /// Counts this application's logged incidents whose age is above zero and below
        /// RestartWindowDuration. For example, with a limit of 3 and incidents logged 1, 4 and 7
        /// minutes ago inside a 10-minute window, the count of 3 reaches the limit and
        /// RestartWindowViolationDelay is returned. Otherwise null means restart at once.
        /// </summary>
        private TimeSpan? GetRestartDelay(string applicationPath, string incidentsFilePath)
        {
            var report = GetOrCreateIncidentsFile(incidentsFilePath);
            Logger.LogMessage("Getting Restart delay");
    
            // Application names are compared case-insensitively against the trimmed path, the same
            // rule UpdateIncidentsFile uses when it adds entries.
            var application = report.GetElement("applications")
                                    .GetElements("application")
                                    .FirstOrDefault(element => string.Equals(element.GetAttributeValue("name"), applicationPath.Trim(), StringComparison.OrdinalIgnoreCase));

            if (application != null)
            {
                var now = DateTime.Now;

                var incidentCount = application.GetElement("incidents")
                                                .GetElements("incident")
                                                .Select(e => now.Subtract(DateTime.Parse(e.GetAttributeValue("date"), DateTimeFormatInfo.InvariantInfo)))
                                                .Where(dif => dif > TimeSpan.Zero && dif < Constants.AppSettings.RestartWindowDuration)
                                                .Count();
                if (incidentCount >= Constants.AppSettings.MaxErrorsPerRestartWindow)
                {
                    Logger.LogMessage("Exceeded maximun restart attempts of {0} for the application [{1}]", Constants.AppSettings.MaxErrorsPerRestartWindow, _ApplicationPath);
                    return Constants.AppSettings.RestartWindowViolationDelay;
                }
            }
            
            return null;
        }

        /// <summary>
        /// Creates the log's folder when it is missing, but never writes the file. A file whose
        /// version attribute is not "2.0", or that does not exist, is replaced by an empty version
        /// 2.0 log that keeps 100 incidents per application by default. Callers that save the
        /// result therefore overwrite an older file.
        /// </summary>
        private static XElement GetOrCreateIncidentsFile(string incidentsFilePath)
        {
            XElement incidentsFile = null;
            var fi = new FileInfo(incidentsFilePath);
            if (!fi.Directory.Exists)
            {
                fi.Directory.Create();
            }

            if (fi.Exists)
            {
                incidentsFile = XElement.Load(incidentsFilePath);

                if (incidentsFile.GetAttributeValue("version") == "2.0")
                {
                    return incidentsFile;
                }
            }

            return new XElement("incidentLog",
                 new XElement("applications"),
                 new XAttribute("maxApplicationIncidents", 100),
                 new XAttribute("version", "2.0"));
        }

        /// <summary>
        /// Every path blocks on FirstOrDefault, so the Finally step of ReportIncident returns only
        /// after the restart request has run. RestartService errors are logged and ignored.
        /// </summary>
        private static void IssueRestart(RestartOptions restartOptions, TimeSpan? delay = null)
        {
            if (delay != null)
            {
                if (delay.HasValue)
                {
                    // Only the Minutes and Seconds parts are logged, so a delay of 90 seconds logs
                    // as 1:30, and any whole hours are left out.
                    Logger.LogMessage("Pausing for a delayed start due to exceeding restart attemps. Delay time {0}:{1}", delay.Value.Minutes, delay.Value.Seconds);
                    // Stop runs as soon as this is subscribed; Delay holds back its completion, so
                    // FirstOrDefault keeps this thread waiting for the full delay before Start is
                    // called.
                    Observable.Defer(() => 
                                {
                                    return new RestartService()
                                            .Stop(restartOptions)
                                            .Catch<Unit, Exception>(ex =>
                                            {
                                               Logger.LogMessage(TraceEventType.Error, ex.Message, null);
                                               return Observable.Empty<Unit>();
                                            });
                                }
                            ).Delay(delay.Value)
                             .FirstOrDefault();

                    Logger.LogMessage("Waiting {0}:{1} minutes before restarting [{2}]", delay.Value.Minutes, delay.Value.Seconds, restartOptions.ProcessPath);

                    new RestartService()
                        .Start(restartOptions)
                        .Catch<Unit, Exception>(ex =>
                        {
                            Logger.LogMessage(TraceEventType.Error, ex.Message, null);
                            return Observable.Empty<Unit>();
                        })
                        .FirstOrDefault();
                    return;
                }
            }

            // With no delay, a single Restart call replaces the separate stop and start.
            new RestartService()
            .Restart(restartOptions)
            .Catch<Unit, Exception>(ex =>
            {
                Logger.LogMessage(TraceEventType.Error, ex.Message, null);
                return Observable.Empty<Unit>();
            })
            .FirstOrDefault();
        }

        private string ReadTextFromFile(string fileName)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("file does not exist");

            // Encoding.Default applies when the file has no byte order mark; on the .NET Framework
            // that is the system's ANSI code page.
            string fileContents = File.ReadAllText(fileName, Encoding.Default);
            return fileContents;
        }

        /// <summary>
        /// Rewrites the whole log file. The read comes from the same path just before the save, so
        /// the entries of other applications are kept.
        /// </summary>
        private void PersistIncidentReport(IncidentReport report)
        {
            Logger.LogMessage("Attempting to update {0}", _IncidentsFilePath);
            Logger.LogMessage("For Application [{0}]", _ApplicationPath);
            var xml = UpdateIncidentsFile(_IncidentsFilePath, report);
            xml.Save(_IncidentsFilePath);
            Logger.LogMessage("Successfully updated {0}", _IncidentsFilePath);
        }

        private XElement UpdateIncidentsFile(string incidentsFilePath, IncidentReport report)
        {
            XElement incidentsFile = GetOrCreateIncidentsFile(incidentsFilePath);

            XElement applicationElement = incidentsFile.GetElement("applications")
                                                        .GetElements("application")
                                                        .FirstOrDefault(element => string.Equals(element.GetAttributeValue("name"), _ApplicationPath.Trim(), StringComparison.OrdinalIgnoreCase));
            if (applicationElement == null)
            {
                // A new entry stores the untrimmed path as its name, while lookups compare against
                // the trimmed one.
                applicationElement = new XElement("application",
                                              new XAttribute("name", _ApplicationPath),
                                              new XElement("incidents"));

                incidentsFile.GetOrCreateElement("applications")
                             .Add(applicationElement);
            }
            XElement incidents = applicationElement.GetOrCreateElement("incidents");

            // XAttribute writes the DateTime in its own XML date format, which DateTime.Parse can
            // read back with invariant culture in GetRestartDelay and FlushOldIncidents.
            var newIncidentItem = new XElement("incident",
                                            new XAttribute("identifier", report.WorkItemId),
                                            new XAttribute("date", DateTime.Now)
                                            );

            incidents.Add(newIncidentItem);

            FlushOldIncidents(incidentsFile);

            return incidentsFile;
        }

        /// <summary>
        /// Keeps only the newest incidents of every application, not just the one just added. The
        /// limit comes from the application's own maxApplicationIncidents attribute, then the
        /// root's, then 100. For example, 102 entries with a limit of 100 lose their 2 oldest.
        /// </summary>
        private void FlushOldIncidents(XElement incidentsFile)
        {
            int defaultAppMaxIncidents;
            if (!incidentsFile.TryGetAttributeValue("maxApplicationIncidents", int.Parse, out defaultAppMaxIncidents))
            {
                defaultAppMaxIncidents = 100;
            }

            foreach (var applicationElement in incidentsFile.GetElement("applications")
                                                                        .GetElements("application"))
            {
                int appMaxIncidents;
                if (!applicationElement.TryGetAttributeValue("maxApplicationIncidents", int.Parse, out appMaxIncidents))
                {
                    appMaxIncidents = defaultAppMaxIncidents;
                }

                var incidentsToBeFlushed = applicationElement.GetElement("incidents")
                                                                        .GetElements("incident")
                                                                        .OrderByDescending(e => DateTime.Parse(e.GetAttributeValue("date"), DateTimeFormatInfo.InvariantInfo))
                                                                        .Skip(appMaxIncidents);
                
                foreach (var item in incidentsToBeFlushed)
                    item.Remove();
            }
        }      
    }
}
