namespace Daltemex.Schedule
{
    partial class frmSchedItem
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmSchedItem));
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            this.gbItemInfo = new System.Windows.Forms.GroupBox();
            this.edItemType = new DevExpress.XtraEditors.ImageComboBoxEdit();
            this.images = new System.Windows.Forms.ImageList(this.components);
            this.timeEnd = new DevExpress.XtraEditors.TimeEdit();
            this.edItemValue = new DevExpress.XtraEditors.ButtonEdit();
            this.edStatus = new DevExpress.XtraScheduler.UI.AppointmentStatusEdit();
            this.lblSubject = new System.Windows.Forms.Label();
            this.checkAllDay = new DevExpress.XtraEditors.CheckEdit();
            this.timeStart = new DevExpress.XtraEditors.TimeEdit();
            this.dtEnd = new DevExpress.XtraEditors.DateEdit();
            this.dtStart = new DevExpress.XtraEditors.DateEdit();
            this.lblEnd = new System.Windows.Forms.Label();
            this.lblStart = new System.Windows.Forms.Label();
            this.lblLabel = new System.Windows.Forms.Label();
            this.gbRecurrence = new System.Windows.Forms.GroupBox();
            this.recWeekly = new DevExpress.XtraScheduler.UI.WeeklyRecurrenceControl();
            this.recMonthly = new DevExpress.XtraScheduler.UI.MonthlyRecurrenceControl();
            this.recYearly = new DevExpress.XtraScheduler.UI.YearlyRecurrenceControl();
            this.edRecTypeGroup = new DevExpress.XtraEditors.RadioGroup();
            this.recDaily = new DevExpress.XtraScheduler.UI.DailyRecurrenceControl();
            this.gbRange = new System.Windows.Forms.GroupBox();
            this.lblStartRange = new DevExpress.XtraEditors.LabelControl();
            this.edRangeEndByDate = new DevExpress.XtraEditors.DateEdit();
            this.endAfterLbl = new DevExpress.XtraEditors.LabelControl();
            this.edRangeOccurrences = new DevExpress.XtraEditors.SpinEdit();
            this.edRangeTypeGroup = new DevExpress.XtraEditors.RadioGroup();
            this.edRangeStartDate = new DevExpress.XtraEditors.DateEdit();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.cbRecurring = new DevExpress.XtraEditors.CheckEdit();
            this.gbItemInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edItemType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edItemValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edStatus.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkAllDay.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeStart.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtEnd.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtEnd.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties)).BeginInit();
            this.gbRecurrence.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRecTypeGroup.Properties)).BeginInit();
            this.gbRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeEndByDate.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeEndByDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeOccurrences.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeTypeGroup.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeStartDate.Properties.VistaTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeStartDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbRecurring.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // gbItemInfo
            // 
            this.gbItemInfo.Controls.Add(this.edItemType);
            this.gbItemInfo.Controls.Add(this.timeEnd);
            this.gbItemInfo.Controls.Add(this.edItemValue);
            this.gbItemInfo.Controls.Add(this.edStatus);
            this.gbItemInfo.Controls.Add(this.lblSubject);
            this.gbItemInfo.Controls.Add(this.checkAllDay);
            this.gbItemInfo.Controls.Add(this.timeStart);
            this.gbItemInfo.Controls.Add(this.dtEnd);
            this.gbItemInfo.Controls.Add(this.dtStart);
            this.gbItemInfo.Controls.Add(this.lblEnd);
            this.gbItemInfo.Controls.Add(this.lblStart);
            this.gbItemInfo.Controls.Add(this.lblLabel);
            this.gbItemInfo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.gbItemInfo, "gbItemInfo");
            this.gbItemInfo.Name = "gbItemInfo";
            this.gbItemInfo.TabStop = false;
            // 
            // edItemType
            // 
            this.edItemType.AllowDrop = true;
            resources.ApplyResources(this.edItemType, "edItemType");
            this.edItemType.Name = "edItemType";
            this.edItemType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("edItemType.Properties.Buttons"))))});
            this.edItemType.Properties.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.edItemType.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.ImageComboBoxItem[] {
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem(resources.GetString("edItemType.Properties.Items"), resources.GetObject("edItemType.Properties.Items1"), ((int)(resources.GetObject("edItemType.Properties.Items2")))),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem(resources.GetString("edItemType.Properties.Items3"), resources.GetObject("edItemType.Properties.Items4"), ((int)(resources.GetObject("edItemType.Properties.Items5")))),
            new DevExpress.XtraEditors.Controls.ImageComboBoxItem(resources.GetString("edItemType.Properties.Items6"), resources.GetString("edItemType.Properties.Items7"), ((int)(resources.GetObject("edItemType.Properties.Items8"))))});
            this.edItemType.Properties.SmallImages = this.images;
            this.edItemType.ShowToolTips = false;
            this.edItemType.EditValueChanged += new System.EventHandler(this.edItemType_EditValueChanged);
            // 
            // images
            // 
            this.images.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("images.ImageStream")));
            this.images.TransparentColor = System.Drawing.Color.Transparent;
            this.images.Images.SetKeyName(0, "Designer16.png");
            this.images.Images.SetKeyName(1, "Playlist16.png");
            this.images.Images.SetKeyName(2, "MediaZone_Small_96.png");
            // 
            // timeEnd
            // 
            resources.ApplyResources(this.timeEnd, "timeEnd");
            this.timeEnd.Name = "timeEnd";
            this.timeEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.timeEnd.Properties.DisplayFormat.FormatString = "T";
            this.timeEnd.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.timeEnd.Properties.EditFormat.FormatString = "HH:MM";
            this.timeEnd.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.timeEnd.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
            this.timeEnd.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("timeEnd.Properties.Mask.AutoComplete")));
            this.timeEnd.Properties.Mask.EditMask = resources.GetString("timeEnd.Properties.Mask.EditMask");
            this.timeEnd.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("timeEnd.Properties.Mask.UseMaskAsDisplayFormat")));
            this.timeEnd.Leave += new System.EventHandler(this.timeEnd_EditValueChanged);
            // 
            // edItemValue
            // 
            resources.ApplyResources(this.edItemValue, "edItemValue");
            this.edItemValue.Name = "edItemValue";
            this.edItemValue.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("edItemValue.Properties.Buttons"))), resources.GetString("edItemValue.Properties.Buttons1"), ((int)(resources.GetObject("edItemValue.Properties.Buttons2"))), ((bool)(resources.GetObject("edItemValue.Properties.Buttons3"))), ((bool)(resources.GetObject("edItemValue.Properties.Buttons4"))), ((bool)(resources.GetObject("edItemValue.Properties.Buttons5"))), ((DevExpress.XtraEditors.ImageLocation)(resources.GetObject("edItemValue.Properties.Buttons6"))), ((System.Drawing.Image)(resources.GetObject("edItemValue.Properties.Buttons7"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, resources.GetString("edItemValue.Properties.Buttons8"), resources.GetObject("edItemValue.Properties.Buttons9"), ((DevExpress.Utils.SuperToolTip)(resources.GetObject("edItemValue.Properties.Buttons10"))), ((bool)(resources.GetObject("edItemValue.Properties.Buttons11"))))});
            this.edItemValue.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
            this.edItemValue.ButtonPressed += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.edItemValue_ButtonPressed);
            this.edItemValue.EditValueChanged += new System.EventHandler(this.edSubject_EditValueChanged);
            // 
            // edStatus
            // 
            resources.ApplyResources(this.edStatus, "edStatus");
            this.edStatus.Name = "edStatus";
            this.edStatus.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("edStatus.Properties.Buttons"))))});
            // 
            // lblSubject
            // 
            resources.ApplyResources(this.lblSubject, "lblSubject");
            this.lblSubject.Name = "lblSubject";
            // 
            // checkAllDay
            // 
            resources.ApplyResources(this.checkAllDay, "checkAllDay");
            this.checkAllDay.Name = "checkAllDay";
            this.checkAllDay.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("checkAllDay.Properties.Appearance.Font")));
            this.checkAllDay.Properties.Appearance.Options.UseFont = true;
            this.checkAllDay.Properties.Caption = resources.GetString("checkAllDay.Properties.Caption");
            this.checkAllDay.EditValueChanged += new System.EventHandler(this.checkAllDay_CheckedChanged);
            // 
            // timeStart
            // 
            resources.ApplyResources(this.timeStart, "timeStart");
            this.timeStart.Name = "timeStart";
            this.timeStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.timeStart.Properties.DisplayFormat.FormatString = "T";
            this.timeStart.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.timeStart.Properties.EditFormat.FormatString = "HH:MM";
            this.timeStart.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.timeStart.Properties.EditValueChangedFiringMode = DevExpress.XtraEditors.Controls.EditValueChangedFiringMode.Default;
            this.timeStart.Properties.Mask.AutoComplete = ((DevExpress.XtraEditors.Mask.AutoCompleteType)(resources.GetObject("timeStart.Properties.Mask.AutoComplete")));
            this.timeStart.Properties.Mask.EditMask = resources.GetString("timeStart.Properties.Mask.EditMask");
            this.timeStart.Properties.Mask.UseMaskAsDisplayFormat = ((bool)(resources.GetObject("timeStart.Properties.Mask.UseMaskAsDisplayFormat")));
            this.timeStart.Leave += new System.EventHandler(this.timeStart_EditValueChanged);
            // 
            // dtEnd
            // 
            resources.ApplyResources(this.dtEnd, "dtEnd");
            this.dtEnd.Name = "dtEnd";
            this.dtEnd.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.dtEnd.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("dtEnd.Properties.Buttons"))))});
            this.dtEnd.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.dtEnd.EditValueChanged += new System.EventHandler(this.dtEnd_EditValueChanged);
            // 
            // dtStart
            // 
            resources.ApplyResources(this.dtStart, "dtStart");
            this.dtStart.Name = "dtStart";
            this.dtStart.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.dtStart.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("dtStart.Properties.Buttons"))))});
            this.dtStart.Properties.LookAndFeel.SkinName = "Office 2007 Blue";
            this.dtStart.Properties.LookAndFeel.UseWindowsXPTheme = true;
            this.dtStart.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.dtStart.EditValueChanged += new System.EventHandler(this.dtStart_EditValueChanged);
            // 
            // lblEnd
            // 
            resources.ApplyResources(this.lblEnd, "lblEnd");
            this.lblEnd.Name = "lblEnd";
            // 
            // lblStart
            // 
            resources.ApplyResources(this.lblStart, "lblStart");
            this.lblStart.Name = "lblStart";
            // 
            // lblLabel
            // 
            resources.ApplyResources(this.lblLabel, "lblLabel");
            this.lblLabel.Name = "lblLabel";
            // 
            // gbRecurrence
            // 
            this.gbRecurrence.Controls.Add(this.edRecTypeGroup);
            this.gbRecurrence.Controls.Add(this.recWeekly);
            this.gbRecurrence.Controls.Add(this.recMonthly);
            this.gbRecurrence.Controls.Add(this.recYearly);
            this.gbRecurrence.Controls.Add(this.recDaily);
            this.gbRecurrence.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            resources.ApplyResources(this.gbRecurrence, "gbRecurrence");
            this.gbRecurrence.Name = "gbRecurrence";
            this.gbRecurrence.TabStop = false;
            // 
            // recWeekly
            // 
            this.recWeekly.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("recWeekly.Appearance.BackColor")));
            this.recWeekly.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("recWeekly.Appearance.Font")));
            this.recWeekly.Appearance.Options.UseBackColor = true;
            this.recWeekly.Appearance.Options.UseFont = true;
            this.recWeekly.Appearance.Options.UseTextOptions = true;
            this.recWeekly.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            resources.ApplyResources(this.recWeekly, "recWeekly");
            this.recWeekly.LookAndFeel.SkinName = "Office 2013";
            this.recWeekly.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.recWeekly.LookAndFeel.UseDefaultLookAndFeel = false;
            this.recWeekly.Name = "recWeekly";
            // 
            // recMonthly
            // 
            this.recMonthly.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("recMonthly.Appearance.BackColor")));
            this.recMonthly.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("recMonthly.Appearance.Font")));
            this.recMonthly.Appearance.Options.UseBackColor = true;
            this.recMonthly.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.recMonthly, "recMonthly");
            this.recMonthly.Name = "recMonthly";
            // 
            // recYearly
            // 
            this.recYearly.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("recYearly.Appearance.BackColor")));
            this.recYearly.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("recYearly.Appearance.Font")));
            this.recYearly.Appearance.Options.UseBackColor = true;
            this.recYearly.Appearance.Options.UseFont = true;
            resources.ApplyResources(this.recYearly, "recYearly");
            this.recYearly.Name = "recYearly";
            // 
            // edRecTypeGroup
            // 
            resources.ApplyResources(this.edRecTypeGroup, "edRecTypeGroup");
            this.edRecTypeGroup.Name = "edRecTypeGroup";
            this.edRecTypeGroup.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("edRecTypeGroup.Properties.Appearance.BackColor")));
            this.edRecTypeGroup.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("edRecTypeGroup.Properties.Appearance.Font")));
            this.edRecTypeGroup.Properties.Appearance.Options.UseBackColor = true;
            this.edRecTypeGroup.Properties.Appearance.Options.UseFont = true;
            this.edRecTypeGroup.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.edRecTypeGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("edRecTypeGroup.Properties.Items"), resources.GetString("edRecTypeGroup.Properties.Items1")),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("edRecTypeGroup.Properties.Items2"), resources.GetString("edRecTypeGroup.Properties.Items3")),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("edRecTypeGroup.Properties.Items4"), resources.GetString("edRecTypeGroup.Properties.Items5")),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("edRecTypeGroup.Properties.Items6"), resources.GetString("edRecTypeGroup.Properties.Items7"))});
            this.edRecTypeGroup.EditValueChanged += new System.EventHandler(this.edRecType_EditValueChanged);
            // 
            // recDaily
            // 
            this.recDaily.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("recDaily.Appearance.BackColor")));
            this.recDaily.Appearance.Options.UseBackColor = true;
            resources.ApplyResources(this.recDaily, "recDaily");
            this.recDaily.Name = "recDaily";
            // 
            // gbRange
            // 
            resources.ApplyResources(this.gbRange, "gbRange");
            this.gbRange.Controls.Add(this.lblStartRange);
            this.gbRange.Controls.Add(this.edRangeEndByDate);
            this.gbRange.Controls.Add(this.endAfterLbl);
            this.gbRange.Controls.Add(this.edRangeOccurrences);
            this.gbRange.Controls.Add(this.edRangeTypeGroup);
            this.gbRange.Controls.Add(this.edRangeStartDate);
            this.gbRange.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.gbRange.Name = "gbRange";
            this.gbRange.TabStop = false;
            // 
            // lblStartRange
            // 
            resources.ApplyResources(this.lblStartRange, "lblStartRange");
            this.lblStartRange.Name = "lblStartRange";
            // 
            // edRangeEndByDate
            // 
            resources.ApplyResources(this.edRangeEndByDate, "edRangeEndByDate");
            this.edRangeEndByDate.Name = "edRangeEndByDate";
            this.edRangeEndByDate.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.edRangeEndByDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("edRangeEndByDate.Properties.Buttons"))))});
            this.edRangeEndByDate.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            // 
            // endAfterLbl
            // 
            resources.ApplyResources(this.endAfterLbl, "endAfterLbl");
            this.endAfterLbl.Name = "endAfterLbl";
            // 
            // edRangeOccurrences
            // 
            resources.ApplyResources(this.edRangeOccurrences, "edRangeOccurrences");
            this.edRangeOccurrences.Name = "edRangeOccurrences";
            this.edRangeOccurrences.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.edRangeOccurrences.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.edRangeOccurrences.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.edRangeOccurrences.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.edRangeOccurrences.Properties.IsFloatValue = false;
            this.edRangeOccurrences.Properties.Mask.EditMask = resources.GetString("edRangeOccurrences.Properties.Mask.EditMask");
            this.edRangeOccurrences.Properties.MaxValue = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.edRangeOccurrences.Properties.MinValue = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.edRangeOccurrences.EditValueChanged += new System.EventHandler(this.edRangeOccurrences_EditValueChanged);
            // 
            // edRangeTypeGroup
            // 
            resources.ApplyResources(this.edRangeTypeGroup, "edRangeTypeGroup");
            this.edRangeTypeGroup.Name = "edRangeTypeGroup";
            this.edRangeTypeGroup.Properties.Appearance.BackColor = ((System.Drawing.Color)(resources.GetObject("edRangeTypeGroup.Properties.Appearance.BackColor")));
            this.edRangeTypeGroup.Properties.Appearance.Options.UseBackColor = true;
            this.edRangeTypeGroup.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.edRangeTypeGroup.Properties.Items.AddRange(new DevExpress.XtraEditors.Controls.RadioGroupItem[] {
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("edRangeTypeGroup.Properties.Items"), resources.GetString("edRangeTypeGroup.Properties.Items1")),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("edRangeTypeGroup.Properties.Items2"), resources.GetString("edRangeTypeGroup.Properties.Items3")),
            new DevExpress.XtraEditors.Controls.RadioGroupItem(resources.GetObject("edRangeTypeGroup.Properties.Items4"), resources.GetString("edRangeTypeGroup.Properties.Items5"))});
            this.edRangeTypeGroup.EditValueChanged += new System.EventHandler(this.rgRange_EditValueChanged);
            // 
            // edRangeStartDate
            // 
            resources.ApplyResources(this.edRangeStartDate, "edRangeStartDate");
            this.edRangeStartDate.Name = "edRangeStartDate";
            this.edRangeStartDate.Properties.AllowNullInput = DevExpress.Utils.DefaultBoolean.False;
            this.edRangeStartDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(((DevExpress.XtraEditors.Controls.ButtonPredefines)(resources.GetObject("edRangeStartDate.Properties.Buttons"))))});
            this.edRangeStartDate.Properties.VistaTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // cbRecurring
            // 
            this.cbRecurring.AutoSizeInLayoutControl = true;
            resources.ApplyResources(this.cbRecurring, "cbRecurring");
            this.cbRecurring.Name = "cbRecurring";
            this.cbRecurring.Properties.Appearance.Font = ((System.Drawing.Font)(resources.GetObject("cbRecurring.Properties.Appearance.Font")));
            this.cbRecurring.Properties.Appearance.Options.UseFont = true;
            this.cbRecurring.Properties.Caption = resources.GetString("cbRecurring.Properties.Caption");
            this.cbRecurring.EditValueChanged += new System.EventHandler(this.cbRecurring_CheckedChanged);
            // 
            // frmSchedItem
            // 
            this.AcceptButton = this.btnOK;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.gbRange);
            this.Controls.Add(this.cbRecurring);
            this.Controls.Add(this.gbRecurrence);
            this.Controls.Add(this.gbItemInfo);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.KeyPreview = true;
            this.LookAndFeel.SkinName = "Office 2013";
            this.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.LookAndFeel.UseDefaultLookAndFeel = false;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmSchedItem";
            this.ShowInTaskbar = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormAddAppointment_FormClosing);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormAddAppointment_KeyDown);
            this.gbItemInfo.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.edItemType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edItemValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edStatus.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkAllDay.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.timeStart.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtEnd.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtEnd.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dtStart.Properties)).EndInit();
            this.gbRecurrence.ResumeLayout(false);
            this.gbRecurrence.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRecTypeGroup.Properties)).EndInit();
            this.gbRange.ResumeLayout(false);
            this.gbRange.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeEndByDate.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeEndByDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeOccurrences.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeTypeGroup.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeStartDate.Properties.VistaTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.edRangeStartDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cbRecurring.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.GroupBox gbItemInfo;
        private DevExpress.XtraScheduler.UI.AppointmentStatusEdit edStatus;
        private System.Windows.Forms.Label lblSubject;
        private DevExpress.XtraEditors.CheckEdit checkAllDay;
        private DevExpress.XtraEditors.TimeEdit timeStart;
        private DevExpress.XtraEditors.DateEdit dtEnd;
        private DevExpress.XtraEditors.DateEdit dtStart;
        private System.Windows.Forms.Label lblEnd;
        private System.Windows.Forms.Label lblStart;
        private System.Windows.Forms.Label lblLabel;
        private System.Windows.Forms.GroupBox gbRecurrence;
        private DevExpress.XtraScheduler.UI.WeeklyRecurrenceControl recWeekly;
        private DevExpress.XtraScheduler.UI.MonthlyRecurrenceControl recMonthly;
        private DevExpress.XtraScheduler.UI.YearlyRecurrenceControl recYearly;
        private DevExpress.XtraEditors.RadioGroup edRecTypeGroup;
        private DevExpress.XtraScheduler.UI.DailyRecurrenceControl recDaily;
        private System.Windows.Forms.GroupBox gbRange;
        private DevExpress.XtraEditors.LabelControl lblStartRange;
        private DevExpress.XtraEditors.DateEdit edRangeEndByDate;
        private DevExpress.XtraEditors.LabelControl endAfterLbl;
        private DevExpress.XtraEditors.SpinEdit edRangeOccurrences;
        private DevExpress.XtraEditors.RadioGroup edRangeTypeGroup;
        private DevExpress.XtraEditors.DateEdit edRangeStartDate;
        private DevExpress.XtraEditors.ButtonEdit edItemValue;
        private DevExpress.XtraEditors.TimeEdit timeEnd;
        private DevExpress.XtraEditors.ImageComboBoxEdit edItemType;
        private System.Windows.Forms.ImageList images;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private DevExpress.XtraEditors.CheckEdit cbRecurring;
    }
}
