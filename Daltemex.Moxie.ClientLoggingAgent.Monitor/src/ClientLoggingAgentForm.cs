/*
 * A Windows Forms monitor that talks to a server over a named pipe, shows the statistics and
 * status messages the server sends, and counts content log files on the local disk. The
 * constructor builds the controls, starts the pipe client, resolves the log folder and runs a
 * first disk scan. Pipe events go to PipeConnectionChanged and ServerMessageReceived. A
 * GeneralStats payload is unpacked by GetDictionaryFromString and ProcessGeneralStats, and every
 * other message goes to ProcessIPCMessage, which updates labels, the status list or opens the
 * configuration dialog. A one-second timer shows uptime from the server-supplied start time, sends
 * one configuration request after the first stats arrive, and asks for stats again every 60 ticks.
 */
using Daltemex.ClientLoggingAgent;
using Daltemex.Moxie.ContentLogging.Configuration;
using Daltemex.Moxie.ContentLogging.Storage;
using Daltemex.Moxie.NamedPipes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Daltemex.Moxie.ClientLoggingAgent.Monitor
{
	public class ClientLoggingAgentForm : Form
	{

		#region Private 

		/// <summary>
		/// Start time used for the uptime display. It is replaced by the server-reported time when
		/// a SystemTime or ResponseContactTime value parses.
		/// </summary>
		private DateTime _RunningTime = DateTime.Now;
		private NamedPipesClient _ClientPipe;
		private bool _IsConnected = false;
		private System.Windows.Threading.DispatcherTimer _LogCountTimer;
		private bool _ScrollStatus = true;
		private IClientLogServerConfiguration _CurrentConfig;
		private string _FolderContentLogsRootPath;
		private int _LogsAlreadyProcessedOnFileSystem;
		/// <summary>
		/// Starts at NewConnection, the enum's default. ProcessGeneralStats moves it to
		/// RequestConfig after the first stats batch, and the next timer tick sends the request and
		/// moves it to AquiredConfig.
		/// </summary>
		private ConfigRequest _NeedLatestConfig;
		/// <summary>
		/// Counts timer ticks so that stats are requested on every 60th tick.
		/// </summary>
		private int _Secs;
		private const string ServiceFriendlyName = "Daltemex Moxie Client Logging Agent";
		private DateTime _LastContactDateTime;
		private const string _LastContact = "Log Server last contacted:";
		private int _UnProcessedLogCount;

		/// <summary>
		/// Builds the uptime text with minutes and seconds padded but hours not, so 1 day 3 h 5 min
		/// 9 s shows "Running: 1 Day(s) 3:05:09".
		/// </summary>
		private void timerRunningTime_Tick(object sender, EventArgs e)
        {
			var uptime = DateTime.Now - _RunningTime;
			if(uptime.Days > 0)
            {
				statusUpTime.Text = string.Format("Running: {0} Day(s) {1}:{2}:{3}", uptime.Days, uptime.Hours, uptime.Minutes.ToString().PadLeft(2, '0'), uptime.Seconds.ToString().PadLeft(2, '0'));
			}
            else
            {
				statusUpTime.Text = string.Format("Running: {0}:{1}:{2}", uptime.Hours, uptime.Minutes.ToString().PadLeft(2, '0'), uptime.Seconds.ToString().PadLeft(2, '0'));
			}

			// The configuration request is sent here rather than in ProcessGeneralStats. Its reply
			// opens ConfigurationDlg modally through ProcessIPCMessage.
			if(_NeedLatestConfig == ConfigRequest.RequestConfig)
            {
				_ClientPipe.RequestInformationFromServer((int)ClientPipeMessage.RequestConfiguration, string.Empty);
				_NeedLatestConfig = ConfigRequest.AquiredConfig;
            }

			_Secs++;

			// With the 1000 ms interval this asks for fresh stats about once a minute, then
			// restarts the count.
			if(_Secs % 60 == 0)
            {
				_ClientPipe.RequestInformationFromServer((int)ClientPipeMessage.RequestGeneralStats, string.Empty);
				_Secs = 0;
            }
        }

		private enum ConfigRequest
        {
			NewConnection,
			RequestConfig,
			AquiredConfig
        }

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Scan caps. Once either counter reaches its cap, ShowLogsOnFileSystem stops enumerating
		/// and shows "&gt; 25,000".
		/// </summary>
		private const int _MaxLogsToProcessOnFileSystem = 25000;
		private const int _MaxLogsAlreadyProcessedOnFileSystem = 25000;

		#endregion

		#region Declarations

		/// <summary>
		/// Recursively counts files with the content-log extension. Names starting with "$" count
		/// as already processed and all others as unprocessed. Each label shows the new count and,
		/// in parentheses, the change since the previous scan. For example, 10 before and 14 now
		/// shows "14 (4)". A missing folder yields 0 for both.
		/// </summary>
		private void ShowLogsOnFileSystem(bool firstRun)
        {
			int priorLogsAlreadyProcessedOnFileSystem = _LogsAlreadyProcessedOnFileSystem;
			int priorUnProcessedLogCount = _UnProcessedLogCount;
			_LogsAlreadyProcessedOnFileSystem = 0;
			_UnProcessedLogCount = 0;

			if (Directory.Exists(_FolderContentLogsRootPath))
			{
				var dirInfo = new DirectoryInfo(_FolderContentLogsRootPath);
				var filter = $"*{CommonMethods.ContentLogExtension}";

				if (dirInfo != null)
				{
					var fileInfos = dirInfo.EnumerateFiles(filter, SearchOption.AllDirectories);

                    foreach (FileInfo fileInfo in fileInfos)
                    {
						if(fileInfo.Name.StartsWith("$", StringComparison.OrdinalIgnoreCase))
                        {
							_LogsAlreadyProcessedOnFileSystem++;
                        }
                        else
                        {
							_UnProcessedLogCount++;
                        }

						// After this break, the other counter holds only the files seen so far.
						if ((_LogsAlreadyProcessedOnFileSystem >= _MaxLogsAlreadyProcessedOnFileSystem) ||
							(_UnProcessedLogCount >= _MaxLogsToProcessOnFileSystem))
							break;
					}
				}
			}

			// On the first scan there is no earlier count, so prior is set to current and both
			// deltas show 0.
			if (firstRun)
			{
				priorLogsAlreadyProcessedOnFileSystem = _LogsAlreadyProcessedOnFileSystem;
				priorUnProcessedLogCount = _UnProcessedLogCount;
			}

			if(_LogsAlreadyProcessedOnFileSystem >= _MaxLogsAlreadyProcessedOnFileSystem)
            {
				labelLogsAlreadyProcessedFileSystem.Text = "> 25,000";
			}
            else
            {
				labelLogsAlreadyProcessedFileSystem.Text = $"{_LogsAlreadyProcessedOnFileSystem} ({(_LogsAlreadyProcessedOnFileSystem - priorLogsAlreadyProcessedOnFileSystem)})";
			}

			if (_UnProcessedLogCount >= _MaxLogsToProcessOnFileSystem)
			{
				labelLogsUnProcessedOnFileSystem.Text = "> 25,000";
			}
            else
            {
				labelLogsUnProcessedOnFileSystem.Text = $"{_UnProcessedLogCount} ({(_UnProcessedLogCount - priorUnProcessedLogCount)})";
			}
		}

		/// <summary>
		/// Records the time of the last server contact and shows it in the status strip.
		/// </summary>
		private void SignalLogServerContact()
        {
			_LastContactDateTime = DateTime.Now;
			_StatusLastContact.Text = $"{_LastContact} {_LastContactDateTime}";
		}

		#endregion

		#region Events

		/// <summary>
		/// Adds a blank separator row, then one row per '\r'-separated part with '\n' turned into a
		/// space, so "a\r\nb" adds "a" and " b". Each row is selected as it is added, whatever
		/// _ScrollStatus holds.
		/// </summary>
		private void _LoggingBroker_StatusChanged(object sender, LoggingBrokerStatusEventArgs e)
		{
			statusListBox.Items.Add(string.Empty);
			var messages = e.Status.Split(new char[] { '\r' });
			foreach (var mess in messages)
			{
				var line = mess.Replace('\n', ' ');
				statusListBox.Items.Add(line);
				statusListBox.SelectedItem = line;
			}
		}

		private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Lets through only characters '0' to ':' and backspace (8).
			if ((e.KeyChar < '0' || e.KeyChar > ':') && (e.KeyChar != 8))
				e.Handled = true;
		}

		private void button2_Click(object sender, EventArgs e)
		{
			// The button text names what the next click will do.
			_ScrollStatus = !_ScrollStatus;
			(sender as Button).Text = _ScrollStatus ? "Scroll Off" : "Scroll On";
		}

		private void ClearLogClick(object sender, EventArgs e)
		{
			try
			{
				statusListBox.BeginUpdate();
				statusListBox.Items.Clear();
			}
			finally
			{
				statusListBox.EndUpdate();
			}
		}

		private void ClientLoggingAgentForm_Shown(object sender, EventArgs e)
		{
		}

		private void ClientLoggingAgentForm_SizeChanged(object sender, EventArgs e)
		{
		}

		#endregion

		#region Methods

		/// <summary>
		/// Parses a flat "key|value,key|value" string. Both separators split alike and pairs are
		/// taken by position, so "1|a,2|b" gives {1:"a", 2:"b"}. A duplicate key keeps its first
		/// value. A non-numeric key or an odd count throws, and the catch returns the pairs already
		/// added. Empty parts are dropped, so an empty value shifts every pair after it.
		/// </summary>
		private static Dictionary<int, string> GetDictionaryFromString(string dictionaryAsString)
		{
			var retDict = new Dictionary<int, string>();

			if (!string.IsNullOrEmpty(dictionaryAsString))
			{
				try
				{
					var pairs = dictionaryAsString.Split(new char[] { '|', ',' }, StringSplitOptions.RemoveEmptyEntries);

					for (int i = 0; i < pairs.Length; i += 2)
					{
						string value = pairs[i + 1];
						string intKey = pairs[i];
						int key = int.Parse(intKey);

						if (!retDict.ContainsKey(key))
						{
							retDict.Add(key, value);
						}
					}
				}
				catch (Exception)
				{

				}
			}
			return retDict;
		}

		/// <summary>
		/// Controls must exist before the pipe handlers can touch them, and the folder path must be
		/// set before the first scan reads it.
		/// </summary>
		public ClientLoggingAgentForm()
		{
			InitializeComponent();

			SetupNamedPipesConnection();

			_FolderContentLogsRootPath = ContentLoggingDefaultPathProvider.GetContentLogsProducerStorageDefaultPath();

			ShowLogsOnFileSystem(true);
		}

		/// <summary>
		/// On connect, this logs the change, enables the config button and asks for stats. The
		/// uptime timer starts only when a server time arrives. On disconnect, it stops the timer
		/// and disables the button.
		/// </summary>
		private void PipeConnectionChanged(object sender, EventArgs<ServerConnectionState> e)
		{
			var data = e.Data;
			if (data == ServerConnectionState.Connected)
			{
				UpdateUIStatusListBox(String.Format(CultureInfo.InvariantCulture, "{0}   {1}", DateTime.Now, "Connection: Connected"));
				statusConnected.Text = "Connected";
				_IsConnected = true;

				if (_ClientPipe != null)
				{
					_ClientPipe.RequestInformationFromServer((int)ClientPipeMessage.RequestGeneralStats, string.Empty);
				}

				buttonViewConfig.Enabled = true;
			}
			else
			{
				UpdateUIStatusListBox(String.Format(CultureInfo.InvariantCulture, "{0}   {1}", DateTime.Now, "Connection: Disconnected"));
				_IsConnected = false;
				statusConnected.Text = "Disconnected";
				timerRunningTime.Enabled = false;
				statusUpTime.Text = "Running: No connection";

				buttonViewConfig.Enabled = false;
			}
		}

		/// <summary>
		/// Returns the deserialized configuration only when no error array comes back. Empty input,
		/// errors or any exception give null, and that null is passed to ConfigurationDlg.
		/// </summary>
		private IClientLogServerConfiguration ProcessConfigurationRequest(string configStr)
		{
			if (!string.IsNullOrEmpty(configStr))
			{
				try
				{
					ClientLogServerConfiguration.OnTryDeserializeFromXElement(configStr, out IClientLogServerConfiguration config, out string[] errors);

					if (errors == null)
					{
						return config;
					}
				}
				catch (Exception)
				{

				}
			}
			return null;
		}

		/// <summary>
		/// SystemTime is handled here, because it sets the uptime start and enables the timer.
		/// Every other key is wrapped as a single message and sent through ProcessIPCMessage. The
		/// time must match "yyyy-MM-dd HH:mm:ss" exactly, or it is skipped.
		/// </summary>
		private void ProcessGeneralStats(Dictionary<int, string> stats)
		{
			foreach (KeyValuePair<int, string> kvp in stats)
			{
				int iKey = kvp.Key;

				if (iKey == (int)ClientPipeMessage.SystemTime)
				{
					if (DateTime.TryParseExact(kvp.Value, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out DateTime result))
					{
						_RunningTime = result;
						timerRunningTime.Enabled = true;
					}
				}
				else
				{
					var message = new IPCMessageData
					{
						Key = kvp.Key,
						Value = kvp.Value
					};

					ProcessIPCMessage(message);
				}
			}

			if(_NeedLatestConfig == ConfigRequest.NewConnection)
            {
				_NeedLatestConfig = ConfigRequest.RequestConfig;
            }
		}

		/// <summary>
		/// Routes a message by its ServerPipeMessage key. Keys with no case are ignored.
		/// </summary>
		private void ProcessIPCMessage(IPCMessageData message)
		{
			switch (message.Key)
			{
				case (int)ServerPipeMessage.InformationMessage:
					{
						UpdateUIStatusListBox(message.Value);

						// Lowercasing makes the phrase match case-insensitive. Only these three
						// phrases update the last-contact time.
						if (message.Value.ToLower().Contains("upload complete") || message.Value.ToLower().Contains("file received") || message.Value.ToLower().Contains("no logs to process"))
							SignalLogServerContact();
					}
					break;

				case (int)ServerPipeMessage.Configuration:
					{
						var configStr = message.Value;
						_CurrentConfig = ProcessConfigurationRequest(configStr);

						var configDlg = new ConfigurationDlg(_CurrentConfig);

						// ShowDialog blocks this handler until the user closes the dialog.
						configDlg.ShowDialog();
					}
					break;

				case (int)ServerPipeMessage.ContainersSent:
					labelContainersSent.Text = message.Value;
					break;

				case (int)ServerPipeMessage.LogWritten:
					labelLogProcessed.Text = message.Value;
					break;

				case (int)ServerPipeMessage.LogsWritten:
					labelLogWritten.Text = message.Value;
					break;

				case (int)ServerPipeMessage.CorruptLogs:
					labelCorruptLogs.Text = message.Value;
					break;

				case (int)ServerPipeMessage.CorruptContainers:
					labelCorruptContainers.Text = message.Value;
					break;

				case (int)ServerPipeMessage.FailedContainers:
					labelFailedContainers.Text = message.Value;
					break;

				case (int)ServerPipeMessage.StatusRequests:
					labelStatusFileRequests.Text = message.Value;
					break;

				case (int)ServerPipeMessage.FailedStatus:
					labelFailedStatus.Text = message.Value;
					break;

				case (int)ServerPipeMessage.StatusRequestFrequency:
					labelStatusRequestFreq.Text = message.Value;
					break;

				case (int)ServerPipeMessage.UploadContainerFrequency:
					labelUploadFreq.Text = message.Value;
					break;

				case (int)ServerPipeMessage.ResponseContactTime:
					{
						if (DateTime.TryParseExact(message.Value, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out DateTime result))
						{
							_RunningTime = result;
							timerRunningTime.Enabled = true;
						}
					}
					break;
			}
		}

		#endregion

		#region Named Pipes methods

		private void ServerMessageReceived(object sender, EventArgs<IPCMessageData> e)
		{
			// Only a GeneralStats message carries a packed dictionary. Every other message is
			// already a single key and value.
			if (e.Data.Key == (int)ClientPipeMessage.GeneralStats)
			{
				var stats = GetDictionaryFromString(e.Data.Value);
				ProcessGeneralStats(stats);
			}
			else
			{
				ProcessIPCMessage(e.Data);
			}
		}

		private void UpdateUIStatusListBox(string message)
		{
			// Keeps the list bounded. Past 5100 items the oldest 100 are dropped, so 5101 items
			// become 5001, then 5002 after the add.
			if (statusListBox.Items.Count > 5100)
			{
				try
				{
					statusListBox.BeginUpdate();
					for (int i = 0; i < 100; i++)
						statusListBox.Items.RemoveAt(0);
				}
				finally
				{
					statusListBox.EndUpdate();
				}
			}

			statusListBox.Items.Add(message);
			// Setting SelectedItem scrolls the list to the new entry.
			if (_ScrollStatus)
				statusListBox.SelectedItem = message;
		}

		private void SetupNamedPipesConnection()
		{
			try
			{
				_ClientPipe = new NamedPipesClient();
				if (_ClientPipe != null)
				{
					// The handlers are attached before Start, so any event raised once the client
					// runs already has a handler.
					_ClientPipe.ConnectionChanged += PipeConnectionChanged;
					_ClientPipe.ServerMessageReceived += ServerMessageReceived;

					_ClientPipe.Start();
				}
			}
			catch (Exception ex)
			{
				// If setup throws, the error is shown, and _ClientPipe may hold a client that
				// never started or may be null.
				MessageBox.Show(ex.Message);
			}
		}

		#endregion

		private void edUploadFreq_TextChanged(object sender, EventArgs e)
		{
			SetUploadContainerFrequency();
		}

		private void edAckNakFreq_TextChanged(object sender, EventArgs e)
		{
			SetAckNakRequestFrequency();
		}

		private void SetUploadContainerFrequency()
		{
		}

		private void SetAckNakRequestFrequency()
		{
		}

		private void buttonViewConfig_Click(object sender, EventArgs e)
		{
			// The reply comes back as a Configuration message, which ProcessIPCMessage shows in
			// ConfigurationDlg.
			_ClientPipe.RequestInformationFromServer((int)ClientPipeMessage.RequestConfiguration, string.Empty);
		}

		private void buttonQueryFileSystem_Click(object sender, EventArgs e)
		{
			// A manual rescan. The labels show deltas against the previous scan.
			ShowLogsOnFileSystem(false);
		}

		#region Windows Form Designer generated code

		private IContainer components;
		/// <summary>
		/// A Windows Forms timer ticking every 1000 ms. It stays off until a server time is parsed,
		/// and a disconnect turns it off again.
		/// </summary>
		private Timer timerRunningTime;
		private ListBox statusListBox;
		private ToolStripStatusLabel statusConnected;
		private ToolStripStatusLabel statusUpTime;
		private StatusStrip statusStrip;
		private Button button1;
		private GroupBox groupBox1;
		private Label labelFailedStatus;
		private Label label11;
		private Label labelStatusFileRequests;
		private Label label10;
		private Label labelCorruptLogs;
		private Label label8;
		private Label labelLogWritten;
		private Label label6;
		private Label labelLogProcessed;
		private Label label5;
		private Label labelConnectedState;
		private Button buttonViewConfig;
		private Panel panel1;
		private ToolStripStatusLabel _StatusLastContact;
		private Label labelLogsUnProcessedOnFileSystem;
		private Label label2;
		private Label labelFailedContainers;
		private Label label7;
		private Label labelCorruptContainers;
		private Label label3;
		private Label labelContainersSent;
		private Label label4;
		private Label labelUploadFreq;
		private Label label9;
		private Button buttonScrollListBox;
		private Label labelLogsAlreadyProcessedFileSystem;
		private Label label12;
		private Label labelStatusRequestFreq;
		private Label label13;
		private Button buttonQueryFileSystem;

		/// <summary>
		/// The list box is added first, so it is docked last and its Fill takes the space left
		/// between the top panel and the bottom status strip.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(ClientLoggingAgentForm));
			this.timerRunningTime = new Timer(this.components);
			this.statusListBox = new ListBox();
			this.statusConnected = new ToolStripStatusLabel();
			this.statusUpTime = new ToolStripStatusLabel();
			this.statusStrip = new StatusStrip();
			this._StatusLastContact = new ToolStripStatusLabel();
			this.button1 = new Button();
			this.groupBox1 = new GroupBox();
			this.buttonQueryFileSystem = new Button();
			this.labelStatusRequestFreq = new Label();
			this.label13 = new Label();
			this.labelLogsAlreadyProcessedFileSystem = new Label();
			this.label12 = new Label();
			this.labelUploadFreq = new Label();
			this.label9 = new Label();
			this.labelFailedContainers = new Label();
			this.label7 = new Label();
			this.labelCorruptContainers = new Label();
			this.label3 = new Label();
			this.labelContainersSent = new Label();
			this.label4 = new Label();
			this.labelLogsUnProcessedOnFileSystem = new Label();
			this.label2 = new Label();
			this.labelFailedStatus = new Label();
			this.label11 = new Label();
			this.labelStatusFileRequests = new Label();
			this.label10 = new Label();
			this.labelCorruptLogs = new Label();
			this.label8 = new Label();
			this.labelLogWritten = new Label();
			this.label6 = new Label();
			this.labelLogProcessed = new Label();
			this.label5 = new Label();
			this.labelConnectedState = new Label();
			this.buttonViewConfig = new Button();
			this.panel1 = new Panel();
			this.buttonScrollListBox = new Button();
			this.statusStrip.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// timerRunningTime
			// 
			this.timerRunningTime.Interval = 1000;
			this.timerRunningTime.Tick += new EventHandler(this.timerRunningTime_Tick);
			// 
			// statusListBox
			// 
			this.statusListBox.BorderStyle = BorderStyle.FixedSingle;
			this.statusListBox.Dock = DockStyle.Fill;
			this.statusListBox.FormattingEnabled = true;
			this.statusListBox.HorizontalScrollbar = true;
			this.statusListBox.IntegralHeight = false;
			this.statusListBox.Location = new Point(0, 197);
			this.statusListBox.Margin = new Padding(10);
			this.statusListBox.Name = "statusListBox";
			this.statusListBox.ScrollAlwaysVisible = true;
			this.statusListBox.Size = new Size(827, 360);
			this.statusListBox.TabIndex = 19;
			// 
			// statusConnected
			// 
			this.statusConnected.AutoSize = false;
			this.statusConnected.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.statusConnected.ImageScaling = ToolStripItemImageScaling.None;
			this.statusConnected.Name = "statusConnected";
			this.statusConnected.Size = new Size(180, 17);
			this.statusConnected.Text = "Not Connected";
			this.statusConnected.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// statusUpTime
			// 
			this.statusUpTime.AutoSize = false;
			this.statusUpTime.DisplayStyle = ToolStripItemDisplayStyle.Text;
			this.statusUpTime.Name = "statusUpTime";
			this.statusUpTime.Size = new Size(180, 17);
			this.statusUpTime.Text = "Running:";
			this.statusUpTime.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// statusStrip
			// 
			this.statusStrip.Items.AddRange(new ToolStripItem[] {
				this.statusConnected,
				this.statusUpTime,
				this._StatusLastContact});
			this.statusStrip.Location = new Point(0, 557);
			this.statusStrip.Name = "statusStrip";
			this.statusStrip.Size = new Size(827, 22);
			this.statusStrip.TabIndex = 18;
			this.statusStrip.Text = "statusStrip1";
			// 
			// _StatusLastContact
			// 
			this._StatusLastContact.Name = "_StatusLastContact";
			this._StatusLastContact.Size = new Size(0, 17);
			// 
			// button1
			// 
			this.button1.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.button1.Location = new Point(624, 167);
			this.button1.Name = "button1";
			this.button1.Size = new Size(75, 23);
			this.button1.TabIndex = 13;
			this.button1.Text = "Clear Log";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new EventHandler(this.ClearLogClick);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.buttonQueryFileSystem);
			this.groupBox1.Controls.Add(this.labelStatusRequestFreq);
			this.groupBox1.Controls.Add(this.label13);
			this.groupBox1.Controls.Add(this.labelLogsAlreadyProcessedFileSystem);
			this.groupBox1.Controls.Add(this.label12);
			this.groupBox1.Controls.Add(this.labelUploadFreq);
			this.groupBox1.Controls.Add(this.label9);
			this.groupBox1.Controls.Add(this.labelFailedContainers);
			this.groupBox1.Controls.Add(this.label7);
			this.groupBox1.Controls.Add(this.labelCorruptContainers);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Controls.Add(this.labelContainersSent);
			this.groupBox1.Controls.Add(this.label4);
			this.groupBox1.Controls.Add(this.labelLogsUnProcessedOnFileSystem);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.labelFailedStatus);
			this.groupBox1.Controls.Add(this.label11);
			this.groupBox1.Controls.Add(this.labelStatusFileRequests);
			this.groupBox1.Controls.Add(this.label10);
			this.groupBox1.Controls.Add(this.labelCorruptLogs);
			this.groupBox1.Controls.Add(this.label8);
			this.groupBox1.Controls.Add(this.labelLogWritten);
			this.groupBox1.Controls.Add(this.label6);
			this.groupBox1.Controls.Add(this.labelLogProcessed);
			this.groupBox1.Controls.Add(this.label5);
			this.groupBox1.Controls.Add(this.labelConnectedState);
			this.groupBox1.Location = new Point(3, 9);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new Size(814, 152);
			this.groupBox1.TabIndex = 18;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "CLA to Log Server Statistics";
			// 
			// buttonQueryFileSystem
			// 
			this.buttonQueryFileSystem.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonQueryFileSystem.Location = new Point(250, 118);
			this.buttonQueryFileSystem.Name = "buttonQueryFileSystem";
			this.buttonQueryFileSystem.Size = new Size(155, 23);
			this.buttonQueryFileSystem.TabIndex = 50;
			this.buttonQueryFileSystem.Text = "Query Logs on File System";
			this.buttonQueryFileSystem.UseVisualStyleBackColor = true;
			this.buttonQueryFileSystem.Click += new EventHandler(this.buttonQueryFileSystem_Click);
			// 
			// labelStatusRequestFreq
			// 
			this.labelStatusRequestFreq.AutoSize = true;
			this.labelStatusRequestFreq.Location = new Point(627, 56);
			this.labelStatusRequestFreq.Name = "labelStatusRequestFreq";
			this.labelStatusRequestFreq.Size = new Size(13, 13);
			this.labelStatusRequestFreq.TabIndex = 49;
			this.labelStatusRequestFreq.Text = "0";
			// 
			// label13
			// 
			this.label13.AutoSize = true;
			this.label13.Location = new Point(463, 56);
			this.label13.Name = "label13";
			this.label13.Size = new Size(159, 13);
			this.label13.TabIndex = 48;
			this.label13.Text = "Status request frequency (secs):";
			// 
			// labelLogsAlreadyProcessedFileSystem
			// 
			this.labelLogsAlreadyProcessedFileSystem.AutoSize = true;
			this.labelLogsAlreadyProcessedFileSystem.Location = new Point(415, 83);
			this.labelLogsAlreadyProcessedFileSystem.Name = "labelLogsAlreadyProcessedFileSystem";
			this.labelLogsAlreadyProcessedFileSystem.Size = new Size(13, 13);
			this.labelLogsAlreadyProcessedFileSystem.TabIndex = 47;
			this.labelLogsAlreadyProcessedFileSystem.Text = "0";
			// 
			// label12
			// 
			this.label12.AutoSize = true;
			this.label12.Location = new Point(259, 83);
			this.label12.Name = "label12";
			this.label12.Size = new Size(150, 13);
			this.label12.TabIndex = 46;
			this.label12.Text = "Logs in process on file system:";
			// 
			// labelUploadFreq
			// 
			this.labelUploadFreq.AutoSize = true;
			this.labelUploadFreq.Location = new Point(165, 73);
			this.labelUploadFreq.Name = "labelUploadFreq";
			this.labelUploadFreq.Size = new Size(13, 13);
			this.labelUploadFreq.TabIndex = 45;
			this.labelUploadFreq.Text = "0";
			// 
			// label9
			// 
			this.label9.AutoSize = true;
			this.label9.Location = new Point(10, 73);
			this.label9.Name = "label9";
			this.label9.Size = new Size(149, 13);
			this.label9.TabIndex = 44;
			this.label9.Text = "Container Upload Freq (Secs):";
			// 
			// labelFailedContainers
			// 
			this.labelFailedContainers.AutoSize = true;
			this.labelFailedContainers.Location = new Point(165, 39);
			this.labelFailedContainers.Name = "labelFailedContainers";
			this.labelFailedContainers.Size = new Size(13, 13);
			this.labelFailedContainers.TabIndex = 43;
			this.labelFailedContainers.Text = "0";
			// 
			// label7
			// 
			this.label7.AutoSize = true;
			this.label7.Location = new Point(42, 39);
			this.label7.Name = "label7";
			this.label7.Size = new Size(117, 13);
			this.label7.TabIndex = 42;
			this.label7.Text = "Container send failures:";
			// 
			// labelCorruptContainers
			// 
			this.labelCorruptContainers.AutoSize = true;
			this.labelCorruptContainers.Location = new Point(165, 56);
			this.labelCorruptContainers.Name = "labelCorruptContainers";
			this.labelCorruptContainers.Size = new Size(13, 13);
			this.labelCorruptContainers.TabIndex = 41;
			this.labelCorruptContainers.Text = "0";
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new Point(63, 55);
			this.label3.Name = "label3";
			this.label3.Size = new Size(96, 13);
			this.label3.TabIndex = 40;
			this.label3.Text = "Corrupt containers:";
			// 
			// labelContainersSent
			// 
			this.labelContainersSent.AutoSize = true;
			this.labelContainersSent.Location = new Point(165, 22);
			this.labelContainersSent.Name = "labelContainersSent";
			this.labelContainersSent.Size = new Size(13, 13);
			this.labelContainersSent.TabIndex = 39;
			this.labelContainersSent.Text = "0";
			// 
			// label4
			// 
			this.label4.AutoSize = true;
			this.label4.Location = new Point(9, 22);
			this.label4.Name = "label4";
			this.label4.Size = new Size(150, 13);
			this.label4.TabIndex = 38;
			this.label4.Text = "Containers sent to Log Server:";
			// 
			// labelLogsUnProcessedOnFileSystem
			// 
			this.labelLogsUnProcessedOnFileSystem.AutoSize = true;
			this.labelLogsUnProcessedOnFileSystem.Location = new Point(415, 99);
			this.labelLogsUnProcessedOnFileSystem.Name = "labelLogsUnProcessedOnFileSystem";
			this.labelLogsUnProcessedOnFileSystem.Size = new Size(13, 13);
			this.labelLogsUnProcessedOnFileSystem.TabIndex = 37;
			this.labelLogsUnProcessedOnFileSystem.Text = "0";
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new Point(231, 99);
			this.label2.Name = "label2";
			this.label2.Size = new Size(178, 13);
			this.label2.TabIndex = 36;
			this.label2.Text = "Logs to be processed on file system:";
			// 
			// labelFailedStatus
			// 
			this.labelFailedStatus.AutoSize = true;
			this.labelFailedStatus.Location = new Point(627, 39);
			this.labelFailedStatus.Name = "labelFailedStatus";
			this.labelFailedStatus.Size = new Size(13, 13);
			this.labelFailedStatus.TabIndex = 35;
			this.labelFailedStatus.Text = "0";
			// 
			// label11
			// 
			this.label11.AutoSize = true;
			this.label11.Location = new Point(493, 39);
			this.label11.Name = "label11";
			this.label11.Size = new Size(128, 13);
			this.label11.TabIndex = 34;
			this.label11.Text = "Failed status file requests:";
			// 
			// labelStatusFileRequests
			// 
			this.labelStatusFileRequests.AutoSize = true;
			this.labelStatusFileRequests.Location = new Point(627, 22);
			this.labelStatusFileRequests.Name = "labelStatusFileRequests";
			this.labelStatusFileRequests.Size = new Size(13, 13);
			this.labelStatusFileRequests.TabIndex = 31;
			this.labelStatusFileRequests.Text = "0";
			// 
			// label10
			// 
			this.label10.AutoSize = true;
			this.label10.Location = new Point(522, 22);
			this.label10.Name = "label10";
			this.label10.Size = new Size(99, 13);
			this.label10.TabIndex = 30;
			this.label10.Text = "Status file requests:";
			// 
			// labelCorruptLogs
			// 
			this.labelCorruptLogs.AutoSize = true;
			this.labelCorruptLogs.Location = new Point(415, 56);
			this.labelCorruptLogs.Name = "labelCorruptLogs";
			this.labelCorruptLogs.Size = new Size(13, 13);
			this.labelCorruptLogs.TabIndex = 29;
			this.labelCorruptLogs.Text = "0";
			// 
			// label8
			// 
			this.label8.AutoSize = true;
			this.label8.Location = new Point(343, 56);
			this.label8.Name = "label8";
			this.label8.Size = new Size(66, 13);
			this.label8.TabIndex = 28;
			this.label8.Text = "Corrupt logs:";
			// 
			// labelLogWritten
			// 
			this.labelLogWritten.AutoSize = true;
			this.labelLogWritten.Location = new Point(415, 39);
			this.labelLogWritten.Name = "labelLogWritten";
			this.labelLogWritten.Size = new Size(13, 13);
			this.labelLogWritten.TabIndex = 25;
			this.labelLogWritten.Text = "0";
			// 
			// label6
			// 
			this.label6.AutoSize = true;
			this.label6.Location = new Point(206, 39);
			this.label6.Name = "label6";
			this.label6.Size = new Size(203, 13);
			this.label6.TabIndex = 24;
			this.label6.Text = "Logs successfully written to log database:";
			// 
			// labelLogProcessed
			// 
			this.labelLogProcessed.AutoSize = true;
			this.labelLogProcessed.Location = new Point(415, 22);
			this.labelLogProcessed.Name = "labelLogProcessed";
			this.labelLogProcessed.Size = new Size(13, 13);
			this.labelLogProcessed.TabIndex = 23;
			this.labelLogProcessed.Text = "0";
			// 
			// label5
			// 
			this.label5.AutoSize = true;
			this.label5.Location = new Point(320, 22);
			this.label5.Name = "label5";
			this.label5.Size = new Size(85, 13);
			this.label5.TabIndex = 22;
			this.label5.Text = "Logs processed:";
			// 
			// labelConnectedState
			// 
			this.labelConnectedState.AutoSize = true;
			this.labelConnectedState.Location = new Point(339, 22);
			this.labelConnectedState.Name = "labelConnectedState";
			this.labelConnectedState.Size = new Size(0, 13);
			this.labelConnectedState.TabIndex = 19;
			// 
			// buttonViewConfig
			// 
			this.buttonViewConfig.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonViewConfig.Enabled = false;
			this.buttonViewConfig.Location = new Point(705, 167);
			this.buttonViewConfig.Name = "buttonViewConfig";
			this.buttonViewConfig.Size = new Size(110, 23);
			this.buttonViewConfig.TabIndex = 19;
			this.buttonViewConfig.Text = "View Configuration";
			this.buttonViewConfig.UseVisualStyleBackColor = true;
			this.buttonViewConfig.Click += new EventHandler(this.buttonViewConfig_Click);
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.buttonScrollListBox);
			this.panel1.Controls.Add(this.buttonViewConfig);
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Controls.Add(this.button1);
			this.panel1.Dock = DockStyle.Top;
			this.panel1.Location = new Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new Size(827, 197);
			this.panel1.TabIndex = 11;
			// 
			// buttonScrollListBox
			// 
			this.buttonScrollListBox.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			this.buttonScrollListBox.Location = new Point(543, 167);
			this.buttonScrollListBox.Name = "buttonScrollListBox";
			this.buttonScrollListBox.Size = new Size(75, 23);
			this.buttonScrollListBox.TabIndex = 20;
			this.buttonScrollListBox.Text = "Scroll Off";
			this.buttonScrollListBox.UseVisualStyleBackColor = true;
			this.buttonScrollListBox.Click += new EventHandler(this.button2_Click);
			// 
			// ClientLoggingAgentForm
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(827, 579);
			this.Controls.Add(this.statusListBox);
			this.Controls.Add(this.statusStrip);
			this.Controls.Add(this.panel1);
			this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
			this.MinimumSize = new Size(667, 480);
			this.Name = "ClientLoggingAgentForm";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Moxie Client Logging Agent Monitor";
			this.Shown += new EventHandler(this.ClientLoggingAgentForm_Shown);
			this.SizeChanged += new EventHandler(this.ClientLoggingAgentForm_SizeChanged);
			this.statusStrip.ResumeLayout(false);
			this.statusStrip.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
