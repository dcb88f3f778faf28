// Stand-in for the DevExpress Windows Forms editors that part 058's forms use (DevExpress.XtraEditors and
// its Controls, Mask, Repository and Calendar namespaces), each over the nearest Windows Forms control:
// date, time, number, check, radio group, image combo box, button and label editors, the form, and their
// settings objects. Written from that caller.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum ButtonPredefines
    {
        Glyph,
        Combo
    }

    public enum BorderStyles
    {
        Default,
        NoBorder,
        HotFlat
    }

    public enum TextEditStyles
    {
        Standard,
        HideTextEditor
    }

    public enum EditValueChangedFiringMode
    {
        Default
    }

    public class EditorButton
    {
        public EditorButton()
            : this(ButtonPredefines.Combo)
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
            Visible = true;
            Enabled = true;
        }

        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            ImageLocation imageLocation, Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip,
            object tag, SuperToolTip superTip, bool enableImageTransparency)
            : this(kind)
        {
            Caption = caption;
            Width = width;
            Enabled = enabled;
            Visible = visible;
            Image = image;
            Tag = tag;
        }

        public ButtonPredefines Kind { get; private set; }

        public string Caption { get; private set; }

        public int Width { get; private set; }

        public bool Enabled { get; private set; }

        public bool Visible { get; private set; }

        public Image Image { get; private set; }

        public object Tag { get; private set; }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        public void AddRange(EditorButton[] buttons)
        {
            foreach (EditorButton button in buttons)
                Add(button);
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; private set; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(string description, object value, int imageIndex)
        {
            Description = description;
            Value = value;
            ImageIndex = imageIndex;
        }

        public string Description { get; set; }

        public object Value { get; private set; }

        public int ImageIndex { get; private set; }

        public override string ToString()
        {
            return Description;
        }
    }

    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public object Value { get; private set; }

        public string Description { get; private set; }
    }

    /// <summary>A list of items that tells its owner when it changes.</summary>
    public class EditorItemCollection<T> : Collection<T>
    {
        internal event EventHandler Changed;

        public void AddRange(T[] items)
        {
            foreach (T item in items)
                Add(item);
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            OnChanged();
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            OnChanged();
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            OnChanged();
        }

        private void OnChanged()
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum AutoCompleteType
    {
        Default
    }

    public class MaskProperties
    {
        public string EditMask { get; set; }

        public AutoCompleteType AutoComplete { get; set; }

        public bool UseMaskAsDisplayFormat { get; set; }
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>The settings of an editor.</summary>
    public partial class RepositoryItem
    {
        public RepositoryItem()
        {
            Appearance = new AppearanceObject();
            Buttons = new EditorButtonCollection();
            DisplayFormat = new FormatInfo();
            EditFormat = new FormatInfo();
            Mask = new MaskProperties();
            LookAndFeel = new UserLookAndFeel();
            AllowNullInput = DefaultBoolean.Default;
        }

        public AppearanceObject Appearance { get; private set; }

        public EditorButtonCollection Buttons { get; private set; }

        public BorderStyles ButtonsStyle { get; set; }

        public BorderStyles BorderStyle { get; set; }

        public DefaultBoolean AllowNullInput { get; set; }

        public FormatInfo DisplayFormat { get; private set; }

        public FormatInfo EditFormat { get; private set; }

        public EditValueChangedFiringMode EditValueChangedFiringMode { get; set; }

        public MaskProperties Mask { get; private set; }

        public UserLookAndFeel LookAndFeel { get; private set; }

        public TextEditStyles TextEditStyle { get; set; }

        public string Caption { get; set; }
    }

    public class RepositoryItemDateEdit : RepositoryItem
    {
        public RepositoryItemDateEdit()
        {
            VistaTimeProperties = new RepositoryItem();
        }

        /// <summary>The settings of the time part of the drop-down calendar.</summary>
        public RepositoryItem VistaTimeProperties { get; private set; }
    }

    public class RepositoryItemSpinEdit : RepositoryItem
    {
        public decimal MinValue { get; set; }

        public decimal MaxValue { get; set; }

        public bool IsFloatValue { get; set; }
    }

    public class RepositoryItemImageComboBox : RepositoryItem
    {
        public RepositoryItemImageComboBox()
        {
            Items = new EditorItemCollection<ImageComboBoxItem>();
        }

        public EditorItemCollection<ImageComboBoxItem> Items { get; private set; }

        public object SmallImages { get; set; }
    }

    public class RepositoryItemRadioGroup : RepositoryItem
    {
        public RepositoryItemRadioGroup()
        {
            Items = new EditorItemCollection<RadioGroupItem>();
        }

        public EditorItemCollection<RadioGroupItem> Items { get; private set; }
    }
}

namespace DevExpress.XtraEditors
{
    public enum ImageLocation
    {
        Default
    }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            LookAndFeel = new UserLookAndFeel();
        }

        public UserLookAndFeel LookAndFeel { get; private set; }
    }

    public class LabelControl : Label
    {
        public LabelControl()
        {
            Appearance = new AppearanceObject();
        }

        public AppearanceObject Appearance { get; private set; }
    }

    public class DateEdit : DateTimePicker
    {
        public DateEdit()
        {
            Properties = new RepositoryItemDateEdit();
            ValueChanged += (s, e) => OnEditValueChanged();
        }

        public event EventHandler EditValueChanged;

        public RepositoryItemDateEdit Properties { get; private set; }

        public DateTime DateTime
        {
            get { return Value; }
            set { Value = value; }
        }

        public object EditValue
        {
            get { return Value; }
            set { Value = value is DateTime ? (DateTime)value : Convert.ToDateTime(value, CultureInfo.CurrentCulture); }
        }

        protected void OnEditValueChanged()
        {
            if (EditValueChanged != null)
                EditValueChanged(this, EventArgs.Empty);
        }
    }

    /// <summary>A time of day; the date part of <see cref="Time"/> is kept as set.</summary>
    public class TimeEdit : DateTimePicker
    {
        public TimeEdit()
        {
            Properties = new RepositoryItem();
            Format = DateTimePickerFormat.Time;
            ShowUpDown = true;
            ValueChanged += (s, e) => { if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty); };
        }

        public event EventHandler EditValueChanged;

        public RepositoryItem Properties { get; private set; }

        public DateTime Time
        {
            get { return Value; }
            set { Value = value < MinDateTime ? MinDateTime + value.TimeOfDay : value; }
        }

        /// <summary>The time, set from a DateTime, a TimeSpan or their text.</summary>
        public object EditValue
        {
            get { return Value; }
            set
            {
                TimeSpan time;
                if (value is DateTime)
                    Time = (DateTime)value;
                else if (value is TimeSpan)
                    Time = Value.Date + (TimeSpan)value;
                else if (TimeSpan.TryParse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, out time))
                    Time = Value.Date + time;
                else
                    Time = Convert.ToDateTime(value, CultureInfo.CurrentCulture);
            }
        }
    }

    public class SpinEdit : NumericUpDown
    {
        private readonly RepositoryItemSpinEdit _properties = new RepositoryItemSpinEdit { MaxValue = decimal.MaxValue, MinValue = decimal.MinValue };

        public SpinEdit()
        {
            Minimum = decimal.MinValue;
            Maximum = decimal.MaxValue;
            ValueChanged += (s, e) => { if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty); };
        }

        public event EventHandler EditValueChanged;

        public RepositoryItemSpinEdit Properties
        {
            get { return _properties; }
        }

        /// <summary>Takes the settings' bounds and places first; each is set only when it differs, since setting one
        /// updates the text again.</summary>
        protected override void UpdateEditText()
        {
            if (Minimum != _properties.MinValue)
                Minimum = _properties.MinValue;
            if (Maximum != _properties.MaxValue)
                Maximum = _properties.MaxValue;
            int places = _properties.IsFloatValue ? 2 : 0;
            if (DecimalPlaces != places)
                DecimalPlaces = places;
            base.UpdateEditText();
        }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties = new RepositoryItem();
            CheckedChanged += (s, e) => { if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty); };
        }

        public event EventHandler EditValueChanged;

        public RepositoryItem Properties { get; private set; }

        public bool AutoSizeInLayoutControl { get; set; }

        protected override void OnCreateControl()
        {
            if (Properties.Caption != null)
                Text = Properties.Caption;
            if (Properties.Appearance.Options.UseFont)
                Font = Properties.Appearance.Font;
            base.OnCreateControl();
        }
    }

    /// <summary>Radio buttons made from the items of its settings; the index of the checked one is selected.</summary>
    public class RadioGroup : Panel
    {
        private int _selectedIndex = -1;

        public RadioGroup()
        {
            Properties = new RepositoryItemRadioGroup();
            Properties.Items.Changed += (s, e) => Rebuild();
        }

        public event EventHandler EditValueChanged;

        public RepositoryItemRadioGroup Properties { get; private set; }

        public int SelectedIndex
        {
            get { return _selectedIndex; }
            set
            {
                if (_selectedIndex == value)
                    return;
                _selectedIndex = value;
                for (int i = 0; i < Controls.Count; i++)
                    ((RadioButton)Controls[i]).Checked = i == value;
                if (EditValueChanged != null)
                    EditValueChanged(this, EventArgs.Empty);
            }
        }

        private void Rebuild()
        {
            Controls.Clear();
            int top = 0;
            for (int i = 0; i < Properties.Items.Count; i++)
            {
                int index = i;
                RadioButton button = new RadioButton { Text = Properties.Items[i].Description, Top = top, Left = 2, AutoSize = true, Checked = i == _selectedIndex };
                button.CheckedChanged += (s, e) => { if (button.Checked) SelectedIndex = index; };
                Controls.Add(button);
                top += button.Height;
            }
        }
    }

    public class ImageComboBoxEdit : ComboBox
    {
        public ImageComboBoxEdit()
        {
            Properties = new RepositoryItemImageComboBox();
            DropDownStyle = ComboBoxStyle.DropDownList;
            Properties.Items.Changed += (s, e) =>
            {
                Items.Clear();
                foreach (ImageComboBoxItem item in Properties.Items)
                    Items.Add(item);
            };
            SelectedIndexChanged += (s, e) => { if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty); };
        }

        public event EventHandler EditValueChanged;

        public RepositoryItemImageComboBox Properties { get; private set; }

        public bool ShowToolTips { get; set; }
    }

    /// <summary>A text box with the buttons of its settings beside it.</summary>
    public class ButtonEdit : UserControl
    {
        private readonly TextBox _text = new TextBox { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel _buttons = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, WrapContents = false };

        public ButtonEdit()
        {
            Properties = new RepositoryItem();
            Controls.Add(_text);
            Controls.Add(_buttons);
            _text.TextChanged += (s, e) => { if (EditValueChanged != null) EditValueChanged(this, EventArgs.Empty); };
        }

        public event ButtonPressedEventHandler ButtonPressed;

        public event EventHandler EditValueChanged;

        public RepositoryItem Properties { get; private set; }

        /// <summary>The text of the text box.</summary>
        public override string Text
        {
            get { return _text.Text; }
            set { _text.Text = value; }
        }

        protected override void OnCreateControl()
        {
            _text.Visible = Properties.TextEditStyle != TextEditStyles.HideTextEditor;
            foreach (EditorButton definition in Properties.Buttons)
            {
                EditorButton pressed = definition;
                Button button = new Button { Text = definition.Caption ?? "...", Image = definition.Image, Enabled = definition.Enabled, Visible = definition.Visible, AutoSize = true };
                button.Click += (s, e) => { if (ButtonPressed != null) ButtonPressed(this, new ButtonPressedEventArgs(pressed)); };
                _buttons.Controls.Add(button);
            }
            base.OnCreateControl();
        }
    }
}

namespace DevExpress.XtraEditors.Calendar
{
    /// <summary>A day cell of a calendar about to be drawn; a handler that draws it sets Handled.</summary>
    public class CustomDrawDayNumberCellEventArgs : EventArgs
    {
        public CustomDrawDayNumberCellEventArgs(GraphicsCache cache, DateTime date, Rectangle bounds, bool selected, AppearanceObject style, ObjectInfoArgs backgroundElementInfo)
        {
            Cache = cache;
            Date = date;
            Bounds = bounds;
            Selected = selected;
            Style = style;
            BackgroundElementInfo = backgroundElementInfo;
        }

        public GraphicsCache Cache { get; private set; }

        public Graphics Graphics
        {
            get { return Cache.Graphics; }
        }

        public DateTime Date { get; private set; }

        public Rectangle Bounds { get; private set; }

        public bool Selected { get; private set; }

        public AppearanceObject Style { get; private set; }

        public ObjectInfoArgs BackgroundElementInfo { get; private set; }

        public bool Handled { get; set; }
    }
}
