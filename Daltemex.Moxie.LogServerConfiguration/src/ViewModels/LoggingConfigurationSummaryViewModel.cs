/*
 * Builds a read-only summary of the pending log server configuration as a WPF FlowDocument, which
 * the view binds through ConfigurationDocument. The document is assembled once, in the
 * constructor, from the shared ConfigOptions.ConfigurationOptions instance. Later changes to those
 * options therefore show only if ConfigurationDocument is replaced. The summary holds a bold title
 * and optional SQL Agent and SQL Express warnings. Then come the Communication, Cache, SQL
 * Databases and General Operation sections, each a single paragraph with a bold heading and
 * indented lines.
 */
using System;
using System.Globalization;
using System.Windows.Documents;
using Daltemex.Moxie.ContentLogging.Configuration.Model;
using Daltemex.Moxie.ContentLogging.Configuration.Properties;
using Daltemex.Moxie.Diagnostics;
using Daltemex.Moxie.LogServer;


namespace Daltemex.Moxie.ContentLogging.Configuration.ViewModels
{
	public class LoggingConfigurationSummaryViewModel : ViewModelBase
	{
		/// <summary>
		/// Starts as an empty document; the constructor replaces it with the built summary, which
		/// raises a change notification because the references differ.
		/// </summary>
		FlowDocument _ConfigurationDocument = new FlowDocument();
		/// <summary>
		/// Nothing in this class assigns it; its setter raises a notification only when the text
		/// actually changes.
		/// </summary>
		string _SaveResults;

		/// <summary>
		/// Content logging configuration view model
		/// </summary>
		public LoggingConfigurationSummaryViewModel()
		{
			ConfigurationDocument = BuildLogServerConfigurationDocument();
		}

		/// <summary>
		/// View model as flow document
		/// </summary>
		public FlowDocument ConfigurationDocument
		{
			get
			{
				return _ConfigurationDocument;
			}

			set
			{
				// Reference comparison: assigning the same document instance raises no
				// notification, while any new instance does.
				if ( _ConfigurationDocument != value ) {
					_ConfigurationDocument = value;
					NotifyPropertyChanged("ConfigurationDocument");
				}
			}
		}

		/// <summary>
		/// Configuration summary view model
		/// </summary>
		public string SaveResults
		{
			get
			{
				return _SaveResults;
			}

			set
			{
				// String inequality compares contents, so assigning equal text raises no
				// notification.
				if ( _SaveResults != value ) {
					_SaveResults = value;
					NotifyPropertyChanged("SaveResults");
				}
			}
		}

		/// <summary>
		/// Build a flow document to display the content logging configuration in the formating of the application
		/// </summary>
		/// <returns></returns>
		static FlowDocument BuildLogServerConfigurationDocument()
		{
			// Every value shown is read from this shared options object at build time, so the
			// document is a snapshot.
			ConfigOptions configurationOptions = ConfigOptions.ConfigurationOptions;

		    // Four spaces form one indent level; the lines under the Log Server sub-heading use
		    // {0}{0} for two levels.
		    const string prefix = "    ";

		    var summaryFlowDocument = new FlowDocument();

            var titleParagraph = new Paragraph();
	        titleParagraph.Inlines.Add ( new Bold(new Run(Resources.ConfigurationDialogTitle)) );
            summaryFlowDocument.Blocks.Add ( titleParagraph );

            if ( ConfigOptions.ConfigurationOptions.ShowSqlAgentDetectionWarningInSummary ) {
                // The resource format gets Environment.NewLine as argument {0}, so any line break
                // inside the warning falls wherever the resource text places that argument.
                string messageStr = string.Format ( CultureInfo.InvariantCulture , Resources.SqlAgentServiceCantDetermineState , Environment.NewLine );

                var messageParagraph = new Paragraph ();
                messageParagraph.Inlines.Add ( messageStr );
                summaryFlowDocument.Blocks.Add ( messageParagraph );
            }

            // Independent of the SQL Agent warning; both can appear, in this order, above the
            // sections.
            if ( ConfigOptions.ConfigurationOptions.ShowSqlExpressDetectionWarningInSummary ) {

                string mess = string.Format ( CultureInfo.InvariantCulture, Resources.SqlExpressDetectedMessage, Environment.NewLine );
                var paragraph = new Paragraph();
                paragraph.Inlines.Add ( mess );
                summaryFlowDocument.Blocks.Add ( paragraph );
            }

		    var communicationParagraph = new Paragraph();
            communicationParagraph.Inlines.Add(new Bold(new Run(Resources.SummaryCommunication + Environment.NewLine)));
            communicationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1}", prefix, Resources.SummaryLogServer + Environment.NewLine));
            communicationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{0}{1} {2} {3}", prefix, Resources.SummaryName, configurationOptions.LogServerName, Environment.NewLine));
            // The protocol line and the port lines below both branch on the same Https test, so
            // the port and certificate details shown always match the protocol shown.
            communicationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{0}{1} {2} {3}", prefix, Resources.SummaryProtocol, configurationOptions.LogServerCommunicationProtocol == LogServerProtocol.Https ? Resources.SummaryHTTPS : Resources.SummaryHTTP, Environment.NewLine));
            if ( configurationOptions.LogServerCommunicationProtocol == LogServerProtocol.Https ) {
                communicationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{0}{1} {2}{3}", prefix, Resources.PortNumber, configurationOptions.LogServerHttpsPort, Environment.NewLine));
                communicationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{0}{1} {2}{3}", prefix, Resources.SslCertificateStore, configurationOptions.CertificateStore, Environment.NewLine));
                // Keeps the certificate text up to and including the ')' before ' ['. For "Web
                // (CA) [ab12]", IndexOf returns 7, plus one gives 8, and Substring(0, 8) yields
                // "Web (CA)". When ") [" is absent, IndexOf gives -1 and the line shows an empty
                // value.
                communicationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{0}{1} {2}{3}", prefix, Resources.SslLogServerCertificate, configurationOptions.Certificate.Substring(0, configurationOptions.Certificate.IndexOf(") [", StringComparison.OrdinalIgnoreCase) + 1), Environment.NewLine));
            } else {
                communicationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{0}{1} {2}{3}", prefix, Resources.PortNumber, configurationOptions.LogServerHttpPort, Environment.NewLine));
            }

		    summaryFlowDocument.Blocks.Add ( communicationParagraph );

		    var cacheParagraph = new Paragraph();
            cacheParagraph.Inlines.Add(new Bold(new Run(Resources.SummaryCache + Environment.NewLine)));
            cacheParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}{3} ", prefix, Resources.CacheLocation, configurationOptions.LogServerCacheLocation, Environment.NewLine));
            // The last line of a section has no trailing newline because the paragraph itself ends
            // the block; the same holds for the database list.
            cacheParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}", prefix, Resources.CacheDiskSpace, configurationOptions.LogServerMinDiskSpace));
		
            summaryFlowDocument.Blocks.Add ( cacheParagraph );

		    var databasesParagraph = new Paragraph();
            databasesParagraph.Inlines.Add(new Bold(new Run(Resources.SummarySqlDatabases + Environment.NewLine)));
            databasesParagraph.Inlines.Add ( string.Format ( CultureInfo.InvariantCulture, "{0}{1} {2}{3}", prefix, Resources.SqlInfoServerName, configurationOptions.DatabaseServerName , Environment.NewLine ));
            databasesParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}{3}", prefix, Resources.SummaryStatusDatabaseName, configurationOptions.StatusDatabaseName, Environment.NewLine));
            databasesParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}{3}", prefix, Resources.SummaryStage1DatabaseName, configurationOptions.Stage1DatabaseName, Environment.NewLine));
            databasesParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}{3}", prefix, Resources.SummaryStage2DatabaseName, configurationOptions.Stage2DatabaseName, Environment.NewLine));
            databasesParagraph.Inlines.Add ( string.Format ( CultureInfo.InvariantCulture , "{0}{1} {2}" , prefix , Resources.SummaryLogDatabaseName , configurationOptions.LogDatabaseName ) );

		    summaryFlowDocument.Blocks.Add ( databasesParagraph );

		    var generalOperationParagraph = new Paragraph();
            generalOperationParagraph.Inlines.Add(new Bold(new Run(Resources.SummarySqlGeneralOperation + Environment.NewLine)));
            // Windows authentication needs only the mode line; SQL Server authentication also adds
            // the user name line.
            if ( configurationOptions.UseWindowsAuthenticationForGenOperations ) {
                generalOperationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}{3}", prefix, Resources.SummaryAuthentication, Resources.SqlWindowsAuthentication, Environment.NewLine));
            } else {
                generalOperationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}{3}", prefix, Resources.SummaryAuthentication, Resources.SqlServerAuthentication, Environment.NewLine));
                generalOperationParagraph.Inlines.Add(string.Format(CultureInfo.InvariantCulture, "{0}{1} {2}{3}", prefix, Resources.UserName, configurationOptions.SqlServerUserNameForGenOperations, Environment.NewLine));
            }

            summaryFlowDocument.Blocks.Add ( generalOperationParagraph );

			return summaryFlowDocument;
		}
	}
}
