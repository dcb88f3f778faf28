using System.ComponentModel;
using System.Windows.Forms;

namespace Daltemex.Moxie.LogServerMonitor
{
    partial class LogServerMonitorForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogServerMonitorForm));
            this.timerRunningTime = new System.Windows.Forms.Timer(this.components);
            this.button1 = new System.Windows.Forms.Button();
            this.labelRecordsPerSecondRetry = new System.Windows.Forms.Label();
            this.labelDatabaseProcessingTimeRetry = new System.Windows.Forms.Label();
            this.labelDatabaseLogsFailedRetry = new System.Windows.Forms.Label();
            this.labelDatabaseLogsSuccessfulRetry = new System.Windows.Forms.Label();
            this.label18 = new System.Windows.Forms.Label();
            this.labelRecordsPerSecond = new System.Windows.Forms.Label();
            this.label16 = new System.Windows.Forms.Label();
            this.labelDatabaseProcessingTime = new System.Windows.Forms.Label();
            this.labelDatabaseRecordsToProcess = new System.Windows.Forms.Label();
            this.labelLogCorrupt = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.labelDatabaseProcessingCycles = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.labelContainersProcessed = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.labelContainersCorrupt = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.labelLogUnpacked = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.labelContainersReceived = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.labelConnectedState = new System.Windows.Forms.Label();
            this.buttonViewConfig = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnCopyLog = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.label28 = new System.Windows.Forms.Label();
            this.labelAverageLogsPerContainer = new System.Windows.Forms.Label();
            this.label22 = new System.Windows.Forms.Label();
            this.labelContainerIOException = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.labelDeadlockFailures = new System.Windows.Forms.Label();
            this.label34 = new System.Windows.Forms.Label();
            this.labelDeadlockRetries = new System.Windows.Forms.Label();
            this.label30 = new System.Windows.Forms.Label();
            this.label31 = new System.Windows.Forms.Label();
            this.labelDeadlocks = new System.Windows.Forms.Label();
            this.labelDatabaseConnectionStatusFailure = new System.Windows.Forms.Label();
            this.label13 = new System.Windows.Forms.Label();
            this.label19 = new System.Windows.Forms.Label();
            this.labelDatabaseConnectionStatusSuccess = new System.Windows.Forms.Label();
            this.labelDatabaseConnectionStage1Failure = new System.Windows.Forms.Label();
            this.label10 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.labelDatabaseConnectionStage1Success = new System.Windows.Forms.Label();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.labelStatusRecordDeleteTime = new System.Windows.Forms.Label();
            this.labelStatusFileWriteTime = new System.Windows.Forms.Label();
            this.label36 = new System.Windows.Forms.Label();
            this.label32 = new System.Windows.Forms.Label();
            this.labelStatusFileAlreadyExist = new System.Windows.Forms.Label();
            this.labelStatusFilesFailed = new System.Windows.Forms.Label();
            this.label35 = new System.Windows.Forms.Label();
            this.label33 = new System.Windows.Forms.Label();
            this.labelStatusFilesSucceeded = new System.Windows.Forms.Label();
            this.label29 = new System.Windows.Forms.Label();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.labelLogProcessingFileDeserializeTime = new System.Windows.Forms.Label();
            this.labelLogProcessingFileParseXmlTime = new System.Windows.Forms.Label();
            this.labelLogProcessingFileReadContentsTime = new System.Windows.Forms.Label();
            this.label39 = new System.Windows.Forms.Label();
            this.label38 = new System.Windows.Forms.Label();
            this.label37 = new System.Windows.Forms.Label();
            this.labelLogProcessingCleanupTime = new System.Windows.Forms.Label();
            this.label27 = new System.Windows.Forms.Label();
            this.labelLogProcessingWriteLogsTime = new System.Windows.Forms.Label();
            this.label26 = new System.Windows.Forms.Label();
            this.labelLogProcessingGetStatusRecordsTime = new System.Windows.Forms.Label();
            this.label1000 = new System.Windows.Forms.Label();
            this.labelLogProcessingFileReadTime = new System.Windows.Forms.Label();
            this.label24 = new System.Windows.Forms.Label();
            this.labelLogProcessingHashTime = new System.Windows.Forms.Label();
            this.label25 = new System.Windows.Forms.Label();
            this.labelLogProcessingHashesComputed = new System.Windows.Forms.Label();
            this.label23 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.label15 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.labelDatabaseLogsSuccessful = new System.Windows.Forms.Label();
            this.labelDatabaseLogsFailed = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label9 = new System.Windows.Forms.Label();
            this.label14 = new System.Windows.Forms.Label();
            this.labelDatabaseProcessingCyclesRetry = new System.Windows.Forms.Label();
            this.labelDatabaseRecordsToProcessRetry = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.label17 = new System.Windows.Forms.Label();
            this.label20 = new System.Windows.Forms.Label();
            this.label21 = new System.Windows.Forms.Label();
            this.statusConnected = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusUpTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.statusListBox = new System.Windows.Forms.ListBox();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.flowLayoutPanel1.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // timerRunningTime
            // 
            this.timerRunningTime.Enabled = true;
            this.timerRunningTime.Interval = 1000;
            this.timerRunningTime.Tick += new System.EventHandler(this.timerRunningTime_Tick);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button1.Location = new System.Drawing.Point(116, 279);
            this.button1.Margin = new System.Windows.Forms.Padding(4);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(100, 28);
            this.button1.TabIndex = 13;
            this.button1.Text = "Clear Log";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.ClearLogClick);
            // 
            // labelRecordsPerSecondRetry
            // 
            this.labelRecordsPerSecondRetry.AutoSize = true;
            this.labelRecordsPerSecondRetry.Location = new System.Drawing.Point(160, 132);
            this.labelRecordsPerSecondRetry.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRecordsPerSecondRetry.Name = "labelRecordsPerSecondRetry";
            this.labelRecordsPerSecondRetry.Size = new System.Drawing.Size(16, 17);
            this.labelRecordsPerSecondRetry.TabIndex = 59;
            this.labelRecordsPerSecondRetry.Text = "0";
            // 
            // labelDatabaseProcessingTimeRetry
            // 
            this.labelDatabaseProcessingTimeRetry.AutoSize = true;
            this.labelDatabaseProcessingTimeRetry.Location = new System.Drawing.Point(160, 111);
            this.labelDatabaseProcessingTimeRetry.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseProcessingTimeRetry.Name = "labelDatabaseProcessingTimeRetry";
            this.labelDatabaseProcessingTimeRetry.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseProcessingTimeRetry.TabIndex = 56;
            this.labelDatabaseProcessingTimeRetry.Text = "0";
            // 
            // labelDatabaseLogsFailedRetry
            // 
            this.labelDatabaseLogsFailedRetry.AutoSize = true;
            this.labelDatabaseLogsFailedRetry.Location = new System.Drawing.Point(160, 48);
            this.labelDatabaseLogsFailedRetry.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseLogsFailedRetry.Name = "labelDatabaseLogsFailedRetry";
            this.labelDatabaseLogsFailedRetry.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseLogsFailedRetry.TabIndex = 55;
            this.labelDatabaseLogsFailedRetry.Text = "0";
            // 
            // labelDatabaseLogsSuccessfulRetry
            // 
            this.labelDatabaseLogsSuccessfulRetry.AutoSize = true;
            this.labelDatabaseLogsSuccessfulRetry.Location = new System.Drawing.Point(160, 27);
            this.labelDatabaseLogsSuccessfulRetry.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseLogsSuccessfulRetry.Name = "labelDatabaseLogsSuccessfulRetry";
            this.labelDatabaseLogsSuccessfulRetry.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseLogsSuccessfulRetry.TabIndex = 54;
            this.labelDatabaseLogsSuccessfulRetry.Text = "0";
            // 
            // label18
            // 
            this.label18.Location = new System.Drawing.Point(11, 132);
            this.label18.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label18.Name = "label18";
            this.label18.Size = new System.Drawing.Size(151, 16);
            this.label18.TabIndex = 48;
            this.label18.Text = "Records per second:";
            this.label18.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelRecordsPerSecond
            // 
            this.labelRecordsPerSecond.AutoSize = true;
            this.labelRecordsPerSecond.Location = new System.Drawing.Point(161, 132);
            this.labelRecordsPerSecond.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelRecordsPerSecond.Name = "labelRecordsPerSecond";
            this.labelRecordsPerSecond.Size = new System.Drawing.Size(16, 17);
            this.labelRecordsPerSecond.TabIndex = 47;
            this.labelRecordsPerSecond.Text = "0";
            // 
            // label16
            // 
            this.label16.Location = new System.Drawing.Point(11, 111);
            this.label16.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label16.Name = "label16";
            this.label16.Size = new System.Drawing.Size(151, 16);
            this.label16.TabIndex = 46;
            this.label16.Text = "Processing time:";
            this.label16.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDatabaseProcessingTime
            // 
            this.labelDatabaseProcessingTime.AutoSize = true;
            this.labelDatabaseProcessingTime.Location = new System.Drawing.Point(161, 111);
            this.labelDatabaseProcessingTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseProcessingTime.Name = "labelDatabaseProcessingTime";
            this.labelDatabaseProcessingTime.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseProcessingTime.TabIndex = 44;
            this.labelDatabaseProcessingTime.Text = "0";
            // 
            // labelDatabaseRecordsToProcess
            // 
            this.labelDatabaseRecordsToProcess.AutoSize = true;
            this.labelDatabaseRecordsToProcess.Location = new System.Drawing.Point(161, 90);
            this.labelDatabaseRecordsToProcess.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseRecordsToProcess.Name = "labelDatabaseRecordsToProcess";
            this.labelDatabaseRecordsToProcess.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseRecordsToProcess.TabIndex = 38;
            this.labelDatabaseRecordsToProcess.Text = "0";
            // 
            // labelLogCorrupt
            // 
            this.labelLogCorrupt.AutoSize = true;
            this.labelLogCorrupt.Location = new System.Drawing.Point(164, 132);
            this.labelLogCorrupt.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogCorrupt.Name = "labelLogCorrupt";
            this.labelLogCorrupt.Size = new System.Drawing.Size(16, 17);
            this.labelLogCorrupt.TabIndex = 36;
            this.labelLogCorrupt.Text = "0";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(75, 132);
            this.label8.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(88, 16);
            this.label8.TabIndex = 28;
            this.label8.Text = "Corrupt logs:";
            this.label8.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(11, 90);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(151, 16);
            this.label2.TabIndex = 37;
            this.label2.Text = "Records attempted:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDatabaseProcessingCycles
            // 
            this.labelDatabaseProcessingCycles.AutoSize = true;
            this.labelDatabaseProcessingCycles.Location = new System.Drawing.Point(161, 69);
            this.labelDatabaseProcessingCycles.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseProcessingCycles.Name = "labelDatabaseProcessingCycles";
            this.labelDatabaseProcessingCycles.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseProcessingCycles.TabIndex = 35;
            this.labelDatabaseProcessingCycles.Text = "0";
            // 
            // label11
            // 
            this.label11.Location = new System.Drawing.Point(11, 69);
            this.label11.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(151, 16);
            this.label11.TabIndex = 34;
            this.label11.Text = "Last processing cycle:";
            this.label11.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelContainersProcessed
            // 
            this.labelContainersProcessed.AutoSize = true;
            this.labelContainersProcessed.Location = new System.Drawing.Point(164, 48);
            this.labelContainersProcessed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelContainersProcessed.Name = "labelContainersProcessed";
            this.labelContainersProcessed.Size = new System.Drawing.Size(16, 17);
            this.labelContainersProcessed.TabIndex = 33;
            this.labelContainersProcessed.Text = "0";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(15, 48);
            this.label7.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(148, 16);
            this.label7.TabIndex = 32;
            this.label7.Text = "Containers unpacked:";
            this.label7.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelContainersCorrupt
            // 
            this.labelContainersCorrupt.AutoSize = true;
            this.labelContainersCorrupt.Location = new System.Drawing.Point(164, 69);
            this.labelContainersCorrupt.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelContainersCorrupt.Name = "labelContainersCorrupt";
            this.labelContainersCorrupt.Size = new System.Drawing.Size(16, 17);
            this.labelContainersCorrupt.TabIndex = 27;
            this.labelContainersCorrupt.Text = "0";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(35, 69);
            this.label3.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(128, 16);
            this.label3.TabIndex = 26;
            this.label3.Text = "Corrupt containers:";
            this.label3.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLogUnpacked
            // 
            this.labelLogUnpacked.AutoSize = true;
            this.labelLogUnpacked.Location = new System.Drawing.Point(164, 111);
            this.labelLogUnpacked.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogUnpacked.Name = "labelLogUnpacked";
            this.labelLogUnpacked.Size = new System.Drawing.Size(16, 17);
            this.labelLogUnpacked.TabIndex = 23;
            this.labelLogUnpacked.Text = "0";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(51, 111);
            this.label5.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(112, 16);
            this.label5.TabIndex = 22;
            this.label5.Text = "Logs unpacked:";
            this.label5.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelContainersReceived
            // 
            this.labelContainersReceived.AutoSize = true;
            this.labelContainersReceived.Location = new System.Drawing.Point(164, 27);
            this.labelContainersReceived.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelContainersReceived.Name = "labelContainersReceived";
            this.labelContainersReceived.Size = new System.Drawing.Size(16, 17);
            this.labelContainersReceived.TabIndex = 21;
            this.labelContainersReceived.Text = "0";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(24, 27);
            this.label4.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(139, 16);
            this.label4.TabIndex = 20;
            this.label4.Text = "Containers received:";
            this.label4.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelConnectedState
            // 
            this.labelConnectedState.AutoSize = true;
            this.labelConnectedState.Location = new System.Drawing.Point(135, 23);
            this.labelConnectedState.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelConnectedState.Name = "labelConnectedState";
            this.labelConnectedState.Size = new System.Drawing.Size(0, 17);
            this.labelConnectedState.TabIndex = 19;
            // 
            // buttonViewConfig
            // 
            this.buttonViewConfig.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.buttonViewConfig.Enabled = false;
            this.buttonViewConfig.Location = new System.Drawing.Point(332, 279);
            this.buttonViewConfig.Margin = new System.Windows.Forms.Padding(4);
            this.buttonViewConfig.Name = "buttonViewConfig";
            this.buttonViewConfig.Size = new System.Drawing.Size(147, 28);
            this.buttonViewConfig.TabIndex = 19;
            this.buttonViewConfig.Text = "View Configuration";
            this.buttonViewConfig.UseVisualStyleBackColor = true;
            this.buttonViewConfig.Click += new System.EventHandler(this.buttonViewConfig_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.btnCopyLog);
            this.panel1.Controls.Add(this.button2);
            this.panel1.Controls.Add(this.flowLayoutPanel1);
            this.panel1.Controls.Add(this.buttonViewConfig);
            this.panel1.Controls.Add(this.button1);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Margin = new System.Windows.Forms.Padding(4);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1344, 314);
            this.panel1.TabIndex = 11;
            // 
            // button2
            // 
            this.button2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.button2.Location = new System.Drawing.Point(8, 279);
            this.button2.Margin = new System.Windows.Forms.Padding(4);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(100, 28);
            this.button2.TabIndex = 52;
            this.button2.Text = "Scroll Off";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // flowLayoutPanel1
            // 
            this.flowLayoutPanel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.flowLayoutPanel1.AutoScroll = true;
            this.flowLayoutPanel1.Controls.Add(this.groupBox5);
            this.flowLayoutPanel1.Controls.Add(this.groupBox1);
            this.flowLayoutPanel1.Controls.Add(this.groupBox6);
            this.flowLayoutPanel1.Controls.Add(this.groupBox3);
            this.flowLayoutPanel1.Controls.Add(this.groupBox4);
            this.flowLayoutPanel1.Controls.Add(this.groupBox2);
            this.flowLayoutPanel1.Location = new System.Drawing.Point(4, 4);
            this.flowLayoutPanel1.Margin = new System.Windows.Forms.Padding(4);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new System.Drawing.Size(1336, 268);
            this.flowLayoutPanel1.TabIndex = 51;
            this.flowLayoutPanel1.WrapContents = false;
            // 
            // groupBox5
            // 
            this.groupBox5.AutoSize = true;
            this.groupBox5.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox5.Controls.Add(this.label28);
            this.groupBox5.Controls.Add(this.labelAverageLogsPerContainer);
            this.groupBox5.Controls.Add(this.label22);
            this.groupBox5.Controls.Add(this.labelLogCorrupt);
            this.groupBox5.Controls.Add(this.label4);
            this.groupBox5.Controls.Add(this.labelContainerIOException);
            this.groupBox5.Controls.Add(this.label8);
            this.groupBox5.Controls.Add(this.labelConnectedState);
            this.groupBox5.Controls.Add(this.label5);
            this.groupBox5.Controls.Add(this.labelLogUnpacked);
            this.groupBox5.Controls.Add(this.labelContainersProcessed);
            this.groupBox5.Controls.Add(this.labelContainersReceived);
            this.groupBox5.Controls.Add(this.label7);
            this.groupBox5.Controls.Add(this.label3);
            this.groupBox5.Controls.Add(this.labelContainersCorrupt);
            this.groupBox5.Location = new System.Drawing.Point(4, 4);
            this.groupBox5.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox5.MinimumSize = new System.Drawing.Size(0, 234);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox5.Size = new System.Drawing.Size(188, 234);
            this.groupBox5.TabIndex = 34;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Files";
            // 
            // label28
            // 
            this.label28.Location = new System.Drawing.Point(12, 90);
            this.label28.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label28.Name = "label28";
            this.label28.Size = new System.Drawing.Size(151, 16);
            this.label28.TabIndex = 39;
            this.label28.Text = "Container IO Errors:";
            this.label28.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelAverageLogsPerContainer
            // 
            this.labelAverageLogsPerContainer.AutoSize = true;
            this.labelAverageLogsPerContainer.Location = new System.Drawing.Point(164, 153);
            this.labelAverageLogsPerContainer.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelAverageLogsPerContainer.Name = "labelAverageLogsPerContainer";
            this.labelAverageLogsPerContainer.Size = new System.Drawing.Size(16, 17);
            this.labelAverageLogsPerContainer.TabIndex = 38;
            this.labelAverageLogsPerContainer.Text = "0";
            // 
            // label22
            // 
            this.label22.Location = new System.Drawing.Point(8, 153);
            this.label22.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label22.Name = "label22";
            this.label22.Size = new System.Drawing.Size(155, 16);
            this.label22.TabIndex = 37;
            this.label22.Text = "Avg logs per container:";
            this.label22.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelContainerIOException
            // 
            this.labelContainerIOException.AutoSize = true;
            this.labelContainerIOException.Location = new System.Drawing.Point(164, 90);
            this.labelContainerIOException.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelContainerIOException.Name = "labelContainerIOException";
            this.labelContainerIOException.Size = new System.Drawing.Size(16, 17);
            this.labelContainerIOException.TabIndex = 52;
            this.labelContainerIOException.Text = "0";
            // 
            // groupBox1
            // 
            this.groupBox1.AutoSize = true;
            this.groupBox1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox1.Controls.Add(this.labelDeadlockFailures);
            this.groupBox1.Controls.Add(this.label34);
            this.groupBox1.Controls.Add(this.labelDeadlockRetries);
            this.groupBox1.Controls.Add(this.label30);
            this.groupBox1.Controls.Add(this.label31);
            this.groupBox1.Controls.Add(this.labelDeadlocks);
            this.groupBox1.Controls.Add(this.labelDatabaseConnectionStatusFailure);
            this.groupBox1.Controls.Add(this.label13);
            this.groupBox1.Controls.Add(this.label19);
            this.groupBox1.Controls.Add(this.labelDatabaseConnectionStatusSuccess);
            this.groupBox1.Controls.Add(this.labelDatabaseConnectionStage1Failure);
            this.groupBox1.Controls.Add(this.label10);
            this.groupBox1.Controls.Add(this.label6);
            this.groupBox1.Controls.Add(this.labelDatabaseConnectionStage1Success);
            this.groupBox1.Location = new System.Drawing.Point(200, 4);
            this.groupBox1.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox1.MinimumSize = new System.Drawing.Size(0, 234);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox1.Size = new System.Drawing.Size(167, 234);
            this.groupBox1.TabIndex = 50;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "DB Connections";
            // 
            // labelDeadlockFailures
            // 
            this.labelDeadlockFailures.AutoSize = true;
            this.labelDeadlockFailures.Location = new System.Drawing.Point(143, 110);
            this.labelDeadlockFailures.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDeadlockFailures.Name = "labelDeadlockFailures";
            this.labelDeadlockFailures.Size = new System.Drawing.Size(16, 17);
            this.labelDeadlockFailures.TabIndex = 49;
            this.labelDeadlockFailures.Text = "0";
            // 
            // label34
            // 
            this.label34.Location = new System.Drawing.Point(12, 110);
            this.label34.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label34.Name = "label34";
            this.label34.Size = new System.Drawing.Size(129, 16);
            this.label34.TabIndex = 48;
            this.label34.Text = "Deadlock failures:";
            this.label34.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDeadlockRetries
            // 
            this.labelDeadlockRetries.AutoSize = true;
            this.labelDeadlockRetries.Location = new System.Drawing.Point(143, 90);
            this.labelDeadlockRetries.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDeadlockRetries.Name = "labelDeadlockRetries";
            this.labelDeadlockRetries.Size = new System.Drawing.Size(16, 17);
            this.labelDeadlockRetries.TabIndex = 47;
            this.labelDeadlockRetries.Text = "0";
            // 
            // label30
            // 
            this.label30.Location = new System.Drawing.Point(8, 90);
            this.label30.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label30.Name = "label30";
            this.label30.Size = new System.Drawing.Size(133, 16);
            this.label30.TabIndex = 46;
            this.label30.Text = "Deadlock retries:";
            this.label30.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label31
            // 
            this.label31.Location = new System.Drawing.Point(8, 70);
            this.label31.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label31.Name = "label31";
            this.label31.Size = new System.Drawing.Size(133, 16);
            this.label31.TabIndex = 44;
            this.label31.Text = "Status Deadlocks:";
            this.label31.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDeadlocks
            // 
            this.labelDeadlocks.AutoSize = true;
            this.labelDeadlocks.Location = new System.Drawing.Point(143, 70);
            this.labelDeadlocks.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDeadlocks.Name = "labelDeadlocks";
            this.labelDeadlocks.Size = new System.Drawing.Size(16, 17);
            this.labelDeadlocks.TabIndex = 45;
            this.labelDeadlocks.Text = "0";
            // 
            // labelDatabaseConnectionStatusFailure
            // 
            this.labelDatabaseConnectionStatusFailure.AutoSize = true;
            this.labelDatabaseConnectionStatusFailure.Location = new System.Drawing.Point(143, 50);
            this.labelDatabaseConnectionStatusFailure.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseConnectionStatusFailure.Name = "labelDatabaseConnectionStatusFailure";
            this.labelDatabaseConnectionStatusFailure.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseConnectionStatusFailure.TabIndex = 43;
            this.labelDatabaseConnectionStatusFailure.Text = "0";
            // 
            // label13
            // 
            this.label13.Location = new System.Drawing.Point(8, 50);
            this.label13.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label13.Name = "label13";
            this.label13.Size = new System.Drawing.Size(133, 16);
            this.label13.TabIndex = 42;
            this.label13.Text = "Status failed:";
            this.label13.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label19
            // 
            this.label19.Location = new System.Drawing.Point(8, 31);
            this.label19.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label19.Name = "label19";
            this.label19.Size = new System.Drawing.Size(133, 16);
            this.label19.TabIndex = 40;
            this.label19.Text = "Status successful:";
            this.label19.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDatabaseConnectionStatusSuccess
            // 
            this.labelDatabaseConnectionStatusSuccess.AutoSize = true;
            this.labelDatabaseConnectionStatusSuccess.Location = new System.Drawing.Point(143, 31);
            this.labelDatabaseConnectionStatusSuccess.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseConnectionStatusSuccess.Name = "labelDatabaseConnectionStatusSuccess";
            this.labelDatabaseConnectionStatusSuccess.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseConnectionStatusSuccess.TabIndex = 41;
            this.labelDatabaseConnectionStatusSuccess.Text = "0";
            // 
            // labelDatabaseConnectionStage1Failure
            // 
            this.labelDatabaseConnectionStage1Failure.AutoSize = true;
            this.labelDatabaseConnectionStage1Failure.Location = new System.Drawing.Point(143, 149);
            this.labelDatabaseConnectionStage1Failure.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseConnectionStage1Failure.Name = "labelDatabaseConnectionStage1Failure";
            this.labelDatabaseConnectionStage1Failure.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseConnectionStage1Failure.TabIndex = 39;
            this.labelDatabaseConnectionStage1Failure.Text = "0";
            // 
            // label10
            // 
            this.label10.Location = new System.Drawing.Point(8, 149);
            this.label10.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label10.Name = "label10";
            this.label10.Size = new System.Drawing.Size(133, 16);
            this.label10.TabIndex = 38;
            this.label10.Text = "Stage 1 failed:";
            this.label10.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 129);
            this.label6.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(133, 16);
            this.label6.TabIndex = 36;
            this.label6.Text = "Stage 1 successful:";
            this.label6.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDatabaseConnectionStage1Success
            // 
            this.labelDatabaseConnectionStage1Success.AutoSize = true;
            this.labelDatabaseConnectionStage1Success.Location = new System.Drawing.Point(143, 129);
            this.labelDatabaseConnectionStage1Success.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseConnectionStage1Success.Name = "labelDatabaseConnectionStage1Success";
            this.labelDatabaseConnectionStage1Success.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseConnectionStage1Success.TabIndex = 37;
            this.labelDatabaseConnectionStage1Success.Text = "0";
            // 
            // groupBox6
            // 
            this.groupBox6.AutoSize = true;
            this.groupBox6.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox6.Controls.Add(this.labelStatusRecordDeleteTime);
            this.groupBox6.Controls.Add(this.labelStatusFileWriteTime);
            this.groupBox6.Controls.Add(this.label36);
            this.groupBox6.Controls.Add(this.label32);
            this.groupBox6.Controls.Add(this.labelStatusFileAlreadyExist);
            this.groupBox6.Controls.Add(this.labelStatusFilesFailed);
            this.groupBox6.Controls.Add(this.label35);
            this.groupBox6.Controls.Add(this.label33);
            this.groupBox6.Controls.Add(this.labelStatusFilesSucceeded);
            this.groupBox6.Controls.Add(this.label29);
            this.groupBox6.Location = new System.Drawing.Point(375, 4);
            this.groupBox6.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox6.MinimumSize = new System.Drawing.Size(0, 234);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox6.Size = new System.Drawing.Size(124, 234);
            this.groupBox6.TabIndex = 52;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Status Files";
            // 
            // labelStatusRecordDeleteTime
            // 
            this.labelStatusRecordDeleteTime.AutoSize = true;
            this.labelStatusRecordDeleteTime.Location = new System.Drawing.Point(100, 111);
            this.labelStatusRecordDeleteTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelStatusRecordDeleteTime.Name = "labelStatusRecordDeleteTime";
            this.labelStatusRecordDeleteTime.Size = new System.Drawing.Size(16, 17);
            this.labelStatusRecordDeleteTime.TabIndex = 59;
            this.labelStatusRecordDeleteTime.Text = "0";
            // 
            // labelStatusFileWriteTime
            // 
            this.labelStatusFileWriteTime.AutoSize = true;
            this.labelStatusFileWriteTime.Location = new System.Drawing.Point(100, 90);
            this.labelStatusFileWriteTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelStatusFileWriteTime.Name = "labelStatusFileWriteTime";
            this.labelStatusFileWriteTime.Size = new System.Drawing.Size(16, 17);
            this.labelStatusFileWriteTime.TabIndex = 58;
            this.labelStatusFileWriteTime.Text = "0";
            // 
            // label36
            // 
            this.label36.Location = new System.Drawing.Point(8, 111);
            this.label36.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label36.Name = "label36";
            this.label36.Size = new System.Drawing.Size(89, 16);
            this.label36.TabIndex = 57;
            this.label36.Text = "Delete Time:";
            this.label36.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label32
            // 
            this.label32.Location = new System.Drawing.Point(8, 90);
            this.label32.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label32.Name = "label32";
            this.label32.Size = new System.Drawing.Size(89, 16);
            this.label32.TabIndex = 56;
            this.label32.Text = "Write Time:";
            this.label32.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelStatusFileAlreadyExist
            // 
            this.labelStatusFileAlreadyExist.AutoSize = true;
            this.labelStatusFileAlreadyExist.Location = new System.Drawing.Point(100, 69);
            this.labelStatusFileAlreadyExist.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelStatusFileAlreadyExist.Name = "labelStatusFileAlreadyExist";
            this.labelStatusFileAlreadyExist.Size = new System.Drawing.Size(16, 17);
            this.labelStatusFileAlreadyExist.TabIndex = 55;
            this.labelStatusFileAlreadyExist.Text = "0";
            // 
            // labelStatusFilesFailed
            // 
            this.labelStatusFilesFailed.AutoSize = true;
            this.labelStatusFilesFailed.Location = new System.Drawing.Point(100, 48);
            this.labelStatusFilesFailed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelStatusFilesFailed.Name = "labelStatusFilesFailed";
            this.labelStatusFilesFailed.Size = new System.Drawing.Size(16, 17);
            this.labelStatusFilesFailed.TabIndex = 54;
            this.labelStatusFilesFailed.Text = "0";
            // 
            // label35
            // 
            this.label35.Location = new System.Drawing.Point(8, 69);
            this.label35.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label35.Name = "label35";
            this.label35.Size = new System.Drawing.Size(89, 16);
            this.label35.TabIndex = 53;
            this.label35.Text = "Existing:";
            this.label35.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label33
            // 
            this.label33.Location = new System.Drawing.Point(8, 48);
            this.label33.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label33.Name = "label33";
            this.label33.Size = new System.Drawing.Size(89, 16);
            this.label33.TabIndex = 52;
            this.label33.Text = "Failed:";
            this.label33.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelStatusFilesSucceeded
            // 
            this.labelStatusFilesSucceeded.AutoSize = true;
            this.labelStatusFilesSucceeded.Location = new System.Drawing.Point(100, 27);
            this.labelStatusFilesSucceeded.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelStatusFilesSucceeded.Name = "labelStatusFilesSucceeded";
            this.labelStatusFilesSucceeded.Size = new System.Drawing.Size(16, 17);
            this.labelStatusFilesSucceeded.TabIndex = 51;
            this.labelStatusFilesSucceeded.Text = "0";
            // 
            // label29
            // 
            this.label29.Location = new System.Drawing.Point(8, 27);
            this.label29.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label29.Name = "label29";
            this.label29.Size = new System.Drawing.Size(89, 16);
            this.label29.TabIndex = 50;
            this.label29.Text = "Successful:";
            this.label29.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupBox3
            // 
            this.groupBox3.AutoSize = true;
            this.groupBox3.Controls.Add(this.labelLogProcessingFileDeserializeTime);
            this.groupBox3.Controls.Add(this.labelLogProcessingFileParseXmlTime);
            this.groupBox3.Controls.Add(this.labelLogProcessingFileReadContentsTime);
            this.groupBox3.Controls.Add(this.label39);
            this.groupBox3.Controls.Add(this.label38);
            this.groupBox3.Controls.Add(this.label37);
            this.groupBox3.Controls.Add(this.labelLogProcessingCleanupTime);
            this.groupBox3.Controls.Add(this.label27);
            this.groupBox3.Controls.Add(this.labelLogProcessingWriteLogsTime);
            this.groupBox3.Controls.Add(this.label26);
            this.groupBox3.Controls.Add(this.labelLogProcessingGetStatusRecordsTime);
            this.groupBox3.Controls.Add(this.label1000);
            this.groupBox3.Controls.Add(this.labelLogProcessingFileReadTime);
            this.groupBox3.Controls.Add(this.label24);
            this.groupBox3.Controls.Add(this.labelLogProcessingHashTime);
            this.groupBox3.Controls.Add(this.label25);
            this.groupBox3.Controls.Add(this.labelLogProcessingHashesComputed);
            this.groupBox3.Controls.Add(this.label23);
            this.groupBox3.Location = new System.Drawing.Point(507, 4);
            this.groupBox3.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox3.MinimumSize = new System.Drawing.Size(0, 234);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox3.Size = new System.Drawing.Size(132, 234);
            this.groupBox3.TabIndex = 51;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Log Processing";
            // 
            // labelLogProcessingFileDeserializeTime
            // 
            this.labelLogProcessingFileDeserializeTime.AutoSize = true;
            this.labelLogProcessingFileDeserializeTime.Location = new System.Drawing.Point(108, 111);
            this.labelLogProcessingFileDeserializeTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingFileDeserializeTime.Name = "labelLogProcessingFileDeserializeTime";
            this.labelLogProcessingFileDeserializeTime.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingFileDeserializeTime.TabIndex = 60;
            this.labelLogProcessingFileDeserializeTime.Text = "0";
            // 
            // labelLogProcessingFileParseXmlTime
            // 
            this.labelLogProcessingFileParseXmlTime.AutoSize = true;
            this.labelLogProcessingFileParseXmlTime.Location = new System.Drawing.Point(108, 90);
            this.labelLogProcessingFileParseXmlTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingFileParseXmlTime.Name = "labelLogProcessingFileParseXmlTime";
            this.labelLogProcessingFileParseXmlTime.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingFileParseXmlTime.TabIndex = 59;
            this.labelLogProcessingFileParseXmlTime.Text = "0";
            // 
            // labelLogProcessingFileReadContentsTime
            // 
            this.labelLogProcessingFileReadContentsTime.AutoSize = true;
            this.labelLogProcessingFileReadContentsTime.Location = new System.Drawing.Point(108, 69);
            this.labelLogProcessingFileReadContentsTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingFileReadContentsTime.Name = "labelLogProcessingFileReadContentsTime";
            this.labelLogProcessingFileReadContentsTime.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingFileReadContentsTime.TabIndex = 58;
            this.labelLogProcessingFileReadContentsTime.Text = "0";
            // 
            // label39
            // 
            this.label39.Location = new System.Drawing.Point(4, 111);
            this.label39.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label39.Name = "label39";
            this.label39.Size = new System.Drawing.Size(105, 16);
            this.label39.TabIndex = 57;
            this.label39.Text = "Des. Time:";
            this.label39.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label38
            // 
            this.label38.Location = new System.Drawing.Point(8, 90);
            this.label38.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label38.Name = "label38";
            this.label38.Size = new System.Drawing.Size(101, 16);
            this.label38.TabIndex = 56;
            this.label38.Text = "Xml Time:";
            this.label38.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label37
            // 
            this.label37.Location = new System.Drawing.Point(8, 69);
            this.label37.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label37.Name = "label37";
            this.label37.Size = new System.Drawing.Size(101, 16);
            this.label37.TabIndex = 55;
            this.label37.Text = "Contents Time:";
            this.label37.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLogProcessingCleanupTime
            // 
            this.labelLogProcessingCleanupTime.AutoSize = true;
            this.labelLogProcessingCleanupTime.Location = new System.Drawing.Point(108, 194);
            this.labelLogProcessingCleanupTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingCleanupTime.Name = "labelLogProcessingCleanupTime";
            this.labelLogProcessingCleanupTime.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingCleanupTime.TabIndex = 54;
            this.labelLogProcessingCleanupTime.Text = "0";
            // 
            // label27
            // 
            this.label27.Location = new System.Drawing.Point(8, 194);
            this.label27.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label27.Name = "label27";
            this.label27.Size = new System.Drawing.Size(101, 16);
            this.label27.TabIndex = 53;
            this.label27.Text = "Cleanup Time:";
            this.label27.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLogProcessingWriteLogsTime
            // 
            this.labelLogProcessingWriteLogsTime.AutoSize = true;
            this.labelLogProcessingWriteLogsTime.Location = new System.Drawing.Point(108, 174);
            this.labelLogProcessingWriteLogsTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingWriteLogsTime.Name = "labelLogProcessingWriteLogsTime";
            this.labelLogProcessingWriteLogsTime.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingWriteLogsTime.TabIndex = 52;
            this.labelLogProcessingWriteLogsTime.Text = "0";
            // 
            // label26
            // 
            this.label26.Location = new System.Drawing.Point(8, 174);
            this.label26.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label26.Name = "label26";
            this.label26.Size = new System.Drawing.Size(101, 16);
            this.label26.TabIndex = 51;
            this.label26.Text = "Write Time:";
            this.label26.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLogProcessingGetStatusRecordsTime
            // 
            this.labelLogProcessingGetStatusRecordsTime.AutoSize = true;
            this.labelLogProcessingGetStatusRecordsTime.Location = new System.Drawing.Point(108, 27);
            this.labelLogProcessingGetStatusRecordsTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingGetStatusRecordsTime.Name = "labelLogProcessingGetStatusRecordsTime";
            this.labelLogProcessingGetStatusRecordsTime.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingGetStatusRecordsTime.TabIndex = 50;
            this.labelLogProcessingGetStatusRecordsTime.Text = "0";
            // 
            // label1000
            // 
            this.label1000.Location = new System.Drawing.Point(8, 27);
            this.label1000.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1000.Name = "label1000";
            this.label1000.Size = new System.Drawing.Size(101, 16);
            this.label1000.TabIndex = 49;
            this.label1000.Text = "Get Time:";
            this.label1000.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLogProcessingFileReadTime
            // 
            this.labelLogProcessingFileReadTime.AutoSize = true;
            this.labelLogProcessingFileReadTime.Location = new System.Drawing.Point(108, 48);
            this.labelLogProcessingFileReadTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingFileReadTime.Name = "labelLogProcessingFileReadTime";
            this.labelLogProcessingFileReadTime.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingFileReadTime.TabIndex = 47;
            this.labelLogProcessingFileReadTime.Text = "0";
            // 
            // label24
            // 
            this.label24.Location = new System.Drawing.Point(8, 48);
            this.label24.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label24.Name = "label24";
            this.label24.Size = new System.Drawing.Size(101, 16);
            this.label24.TabIndex = 46;
            this.label24.Text = "Read Time:";
            this.label24.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLogProcessingHashTime
            // 
            this.labelLogProcessingHashTime.AutoSize = true;
            this.labelLogProcessingHashTime.Location = new System.Drawing.Point(108, 153);
            this.labelLogProcessingHashTime.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingHashTime.Name = "labelLogProcessingHashTime";
            this.labelLogProcessingHashTime.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingHashTime.TabIndex = 45;
            this.labelLogProcessingHashTime.Text = "0";
            // 
            // label25
            // 
            this.label25.Location = new System.Drawing.Point(8, 153);
            this.label25.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label25.Name = "label25";
            this.label25.Size = new System.Drawing.Size(101, 16);
            this.label25.TabIndex = 43;
            this.label25.Text = "Hash Time:";
            this.label25.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelLogProcessingHashesComputed
            // 
            this.labelLogProcessingHashesComputed.AutoSize = true;
            this.labelLogProcessingHashesComputed.Location = new System.Drawing.Point(108, 132);
            this.labelLogProcessingHashesComputed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelLogProcessingHashesComputed.Name = "labelLogProcessingHashesComputed";
            this.labelLogProcessingHashesComputed.Size = new System.Drawing.Size(16, 17);
            this.labelLogProcessingHashesComputed.TabIndex = 42;
            this.labelLogProcessingHashesComputed.Text = "0";
            // 
            // label23
            // 
            this.label23.Location = new System.Drawing.Point(8, 132);
            this.label23.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label23.Name = "label23";
            this.label23.Size = new System.Drawing.Size(101, 16);
            this.label23.TabIndex = 41;
            this.label23.Text = "Hashes:";
            this.label23.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // groupBox4
            // 
            this.groupBox4.AutoSize = true;
            this.groupBox4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox4.Controls.Add(this.label15);
            this.groupBox4.Controls.Add(this.label1);
            this.groupBox4.Controls.Add(this.labelDatabaseLogsSuccessful);
            this.groupBox4.Controls.Add(this.labelDatabaseLogsFailed);
            this.groupBox4.Controls.Add(this.label11);
            this.groupBox4.Controls.Add(this.label18);
            this.groupBox4.Controls.Add(this.labelDatabaseProcessingCycles);
            this.groupBox4.Controls.Add(this.labelRecordsPerSecond);
            this.groupBox4.Controls.Add(this.label2);
            this.groupBox4.Controls.Add(this.label16);
            this.groupBox4.Controls.Add(this.labelDatabaseRecordsToProcess);
            this.groupBox4.Controls.Add(this.labelDatabaseProcessingTime);
            this.groupBox4.Location = new System.Drawing.Point(647, 4);
            this.groupBox4.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox4.MinimumSize = new System.Drawing.Size(0, 234);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox4.Size = new System.Drawing.Size(185, 234);
            this.groupBox4.TabIndex = 21;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Stage 1";
            // 
            // label15
            // 
            this.label15.Location = new System.Drawing.Point(11, 48);
            this.label15.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label15.Name = "label15";
            this.label15.Size = new System.Drawing.Size(151, 16);
            this.label15.TabIndex = 52;
            this.label15.Text = "Write failed:";
            this.label15.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(11, 27);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(151, 16);
            this.label1.TabIndex = 49;
            this.label1.Text = "Write successful:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDatabaseLogsSuccessful
            // 
            this.labelDatabaseLogsSuccessful.AutoSize = true;
            this.labelDatabaseLogsSuccessful.Location = new System.Drawing.Point(161, 27);
            this.labelDatabaseLogsSuccessful.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseLogsSuccessful.Name = "labelDatabaseLogsSuccessful";
            this.labelDatabaseLogsSuccessful.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseLogsSuccessful.TabIndex = 50;
            this.labelDatabaseLogsSuccessful.Text = "0";
            // 
            // labelDatabaseLogsFailed
            // 
            this.labelDatabaseLogsFailed.AutoSize = true;
            this.labelDatabaseLogsFailed.Location = new System.Drawing.Point(161, 48);
            this.labelDatabaseLogsFailed.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseLogsFailed.Name = "labelDatabaseLogsFailed";
            this.labelDatabaseLogsFailed.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseLogsFailed.TabIndex = 51;
            this.labelDatabaseLogsFailed.Text = "0";
            // 
            // groupBox2
            // 
            this.groupBox2.AutoSize = true;
            this.groupBox2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.groupBox2.Controls.Add(this.label9);
            this.groupBox2.Controls.Add(this.label14);
            this.groupBox2.Controls.Add(this.labelDatabaseProcessingCyclesRetry);
            this.groupBox2.Controls.Add(this.labelDatabaseRecordsToProcessRetry);
            this.groupBox2.Controls.Add(this.label12);
            this.groupBox2.Controls.Add(this.label17);
            this.groupBox2.Controls.Add(this.label20);
            this.groupBox2.Controls.Add(this.label21);
            this.groupBox2.Controls.Add(this.labelRecordsPerSecondRetry);
            this.groupBox2.Controls.Add(this.labelDatabaseProcessingTimeRetry);
            this.groupBox2.Controls.Add(this.labelDatabaseLogsFailedRetry);
            this.groupBox2.Controls.Add(this.labelDatabaseLogsSuccessfulRetry);
            this.groupBox2.Location = new System.Drawing.Point(840, 4);
            this.groupBox2.Margin = new System.Windows.Forms.Padding(4);
            this.groupBox2.MinimumSize = new System.Drawing.Size(0, 234);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Padding = new System.Windows.Forms.Padding(4);
            this.groupBox2.Size = new System.Drawing.Size(184, 234);
            this.groupBox2.TabIndex = 20;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Stage 1 (Failure Retries)";
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(9, 69);
            this.label9.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(149, 16);
            this.label9.TabIndex = 68;
            this.label9.Text = "Last processing cycle:";
            this.label9.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(9, 90);
            this.label14.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(149, 16);
            this.label14.TabIndex = 69;
            this.label14.Text = "Records attempted:";
            this.label14.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // labelDatabaseProcessingCyclesRetry
            // 
            this.labelDatabaseProcessingCyclesRetry.AutoSize = true;
            this.labelDatabaseProcessingCyclesRetry.Location = new System.Drawing.Point(160, 69);
            this.labelDatabaseProcessingCyclesRetry.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseProcessingCyclesRetry.Name = "labelDatabaseProcessingCyclesRetry";
            this.labelDatabaseProcessingCyclesRetry.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseProcessingCyclesRetry.TabIndex = 66;
            this.labelDatabaseProcessingCyclesRetry.Text = "0";
            // 
            // labelDatabaseRecordsToProcessRetry
            // 
            this.labelDatabaseRecordsToProcessRetry.AutoSize = true;
            this.labelDatabaseRecordsToProcessRetry.Location = new System.Drawing.Point(160, 90);
            this.labelDatabaseRecordsToProcessRetry.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.labelDatabaseRecordsToProcessRetry.Name = "labelDatabaseRecordsToProcessRetry";
            this.labelDatabaseRecordsToProcessRetry.Size = new System.Drawing.Size(16, 17);
            this.labelDatabaseRecordsToProcessRetry.TabIndex = 67;
            this.labelDatabaseRecordsToProcessRetry.Text = "0";
            // 
            // label12
            // 
            this.label12.Location = new System.Drawing.Point(9, 132);
            this.label12.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(149, 16);
            this.label12.TabIndex = 65;
            this.label12.Text = "Records per second:";
            this.label12.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label17
            // 
            this.label17.Location = new System.Drawing.Point(9, 111);
            this.label17.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label17.Name = "label17";
            this.label17.Size = new System.Drawing.Size(149, 16);
            this.label17.TabIndex = 64;
            this.label17.Text = "Processing time:";
            this.label17.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label20
            // 
            this.label20.Location = new System.Drawing.Point(9, 48);
            this.label20.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label20.Name = "label20";
            this.label20.Size = new System.Drawing.Size(149, 16);
            this.label20.TabIndex = 63;
            this.label20.Text = "Write failed:";
            this.label20.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label21
            // 
            this.label21.Location = new System.Drawing.Point(9, 27);
            this.label21.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label21.Name = "label21";
            this.label21.Size = new System.Drawing.Size(149, 16);
            this.label21.TabIndex = 62;
            this.label21.Text = "Write successful:";
            this.label21.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // statusConnected
            // 
            this.statusConnected.AutoSize = false;
            this.statusConnected.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.statusConnected.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.statusConnected.Name = "statusConnected";
            this.statusConnected.Size = new System.Drawing.Size(180, 20);
            this.statusConnected.Text = "Not Connected";
            this.statusConnected.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // statusUpTime
            // 
            this.statusUpTime.Name = "statusUpTime";
            this.statusUpTime.Size = new System.Drawing.Size(66, 20);
            this.statusUpTime.Text = "Running:";
            // 
            // statusStrip
            // 
            this.statusStrip.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusConnected,
            this.statusUpTime});
            this.statusStrip.Location = new System.Drawing.Point(0, 814);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Padding = new System.Windows.Forms.Padding(1, 0, 19, 0);
            this.statusStrip.Size = new System.Drawing.Size(1344, 25);
            this.statusStrip.TabIndex = 13;
            this.statusStrip.Text = "statusStrip1";
            // 
            // statusListBox
            // 
            this.statusListBox.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusListBox.FormattingEnabled = true;
            this.statusListBox.HorizontalScrollbar = true;
            this.statusListBox.IntegralHeight = false;
            this.statusListBox.ItemHeight = 16;
            this.statusListBox.Location = new System.Drawing.Point(0, 321);
            this.statusListBox.Margin = new System.Windows.Forms.Padding(4);
            this.statusListBox.Name = "statusListBox";
            this.statusListBox.ScrollAlwaysVisible = true;
            this.statusListBox.Size = new System.Drawing.Size(1343, 490);
            this.statusListBox.TabIndex = 14;
            // 
            // btnCopyLog
            // 
            this.btnCopyLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCopyLog.Location = new System.Drawing.Point(224, 279);
            this.btnCopyLog.Margin = new System.Windows.Forms.Padding(4);
            this.btnCopyLog.Name = "btnCopyLog";
            this.btnCopyLog.Size = new System.Drawing.Size(100, 28);
            this.btnCopyLog.TabIndex = 53;
            this.btnCopyLog.Text = "Copy Log";
            this.btnCopyLog.UseVisualStyleBackColor = true;
            this.btnCopyLog.Click += new System.EventHandler(this.button3_Click);
            // 
            // LogServerMonitorForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1344, 839);
            this.Controls.Add(this.statusListBox);
            this.Controls.Add(this.statusStrip);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MinimumSize = new System.Drawing.Size(1359, 875);
            this.Name = "LogServerMonitorForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Moxie Log Server Monitor";
            this.panel1.ResumeLayout(false);
            this.flowLayoutPanel1.ResumeLayout(false);
            this.flowLayoutPanel1.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private Timer timerRunningTime;
        private Panel panel2;
        private ListBox statusListBox;
        private Button button1;
        private Label label8;
        private Label labelLogCorrupt;
        private Label label2;
        private Label labelDatabaseRecordsToProcess;
        private Label label11;
        private Label labelDatabaseProcessingCycles;
        private Label label3;
        private Label labelContainersCorrupt;
        private Label label7;
        private Label labelContainersProcessed;
        private Label label5;
        private Label labelLogUnpacked;
        private Label label4;
        private Label labelContainersReceived;
        private Label labelConnectedState;
        private Button buttonViewConfig;
        private Panel panel1;
        private FlowLayoutPanel flowLayoutPanel1;
        private GroupBox groupBox5;
        private ToolStripStatusLabel statusConnected;
        private ToolStripStatusLabel statusUpTime;
        private StatusStrip statusStrip;
        private GroupBox groupBox4;
        private GroupBox groupBox2;
        private Label label16;
        private Label labelDatabaseProcessingTime;
        private Label label18;
        private Label labelRecordsPerSecond;

        private Label labelRecordsPerSecondRetry;
        private Label labelDatabaseProcessingTimeRetry;
        private Label labelDatabaseLogsFailedRetry;
        private Label labelDatabaseLogsSuccessfulRetry;
        private GroupBox groupBox1;
        private Label labelDatabaseConnectionStatusSuccess;
        private Label label19;
        private Label labelDatabaseConnectionStatusFailure;
        private Label label13;
        private Label labelDatabaseConnectionStage1Failure;
        private Label label10;
        private Label labelDatabaseConnectionStage1Success;
        private Label label6;
        private GroupBox groupBox6;
        private Label labelStatusFileAlreadyExist;
        private Label labelStatusFilesFailed;
        private Label label35;
        private Label label33;
        private Label labelStatusFilesSucceeded;
        private Label label29;
        private GroupBox groupBox3;
        private Label labelLogProcessingHashTime;
        private Label label25;
        private Label labelLogProcessingHashesComputed;
        private Label label23;
        private Label labelLogProcessingFileReadTime;
        private Label label24;
        private Label labelLogProcessingGetStatusRecordsTime;
        private Label label1000;
        private Label labelLogProcessingWriteLogsTime;
        private Label label26;
        private Label labelLogProcessingCleanupTime;
        private Label label27;
        private Label label22;
        private Label labelAverageLogsPerContainer;
        private Button button2;
        private Label label28;
        private Label labelContainerIOException;
        private Label labelDeadlockFailures;
        private Label label34;
        private Label labelDeadlockRetries;
        private Label label30;
        private Label label31;
        private Label labelDeadlocks;
        private Label labelStatusRecordDeleteTime;
        private Label labelStatusFileWriteTime;
        private Label label36;
        private Label label32;
        private Label labelLogProcessingFileDeserializeTime;
        private Label labelLogProcessingFileParseXmlTime;
        private Label labelLogProcessingFileReadContentsTime;
        private Label label39;
        private Label label38;
        private Label label37;
        private ToolTip toolTip1;
        private Label label15;
        private Label labelDatabaseLogsSuccessful;
        private Label label1;
        private Label labelDatabaseLogsFailed;
        private Label label9;
        private Label labelDatabaseProcessingCyclesRetry;
        private Label label14;
        private Label labelDatabaseRecordsToProcessRetry;
        private Label label12;
        private Label label17;
        private Label label20;
        private Label label21;
        private Button btnCopyLog;

    }
}
