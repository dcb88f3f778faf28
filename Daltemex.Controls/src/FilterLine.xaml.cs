/*
 * Implements one row of a filter editor: the user picks a field from a grouped menu, picks an
 * operator from a combo box, and enters one or two values. The row can write itself out as an XML
 * fragment or be restored from a parsed Filter. The constructor builds the field menu, then
 * FieldUpdate fills the operator list for the field's type. Choosing an operator raises
 * SelectionChanged, which reaches ModifierUpdate, and that builds the value editors inside
 * _GridValue. GenerateXml reads those editors back using fixed date and time formats, and
 * LoadFilter does the reverse. The _field, _change and editor fields carry the state between these
 * steps.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Daltemex.Common.Core;
using Daltemex.Common;
using Daltemex.Controls.Converters;
using Daltemex.LogViewer.FilterParser;

namespace Daltemex.Controls
{
    /// <summary>
    /// Interaction logic for FilterLine.xaml
    /// </summary>
    public partial class FilterLine : UserControl
    {
        /// <summary>
        /// Raised with this row as the sender, so a container that holds several rows can tell
        /// which row's add button was pressed.
        /// </summary>
        public event RoutedEventHandler AddRowClicked;
        /// <summary>
        /// Raised at the end of every FieldUpdate, after the operator list has been refilled for
        /// the newly selected field.
        /// </summary>
        public event EventHandler FieldSelected;
        public event RoutedEventHandler RemoveRowClicked;
        /// <summary>
        /// Fixed, culture-neutral patterns. GenerateXml writes with them and LoadFilter parses with
        /// the same ones, so the two must stay in step.
        /// </summary>
        private const string DateFormat = "yyyy-MM-dd";
        private const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// The field passed to the constructor. FieldUpdate falls back to its DisplayString when
        /// the header text is empty.
        /// </summary>
        private readonly FilterField _default;
        /// <summary>
        /// Every field the user may filter on. The constructor turns each one into a menu entry,
        /// and LoadFilter searches this list by FieldName and Table.
        /// </summary>
        private readonly List<FilterField> _fields;
        private const string TimeFormat = "HH:mm:ss";
        /// <summary>
        /// When set, the next ModifierUpdate builds a fresh first editor instead of reusing the
        /// current one. FieldUpdate and LoadFilter set it, and ModifierUpdate clears it.
        /// </summary>
        private bool _change;
        /// <summary>
        /// The currently selected field. Its Type drives every type switch in this class, so it
        /// must not be null once the constructor has run.
        /// </summary>
        private FilterField _field;
        /// <summary>
        /// The field's Format string. For choice, chooser and enum fields it is read as a
        /// comma-separated list of options, for example "Low, High".
        /// </summary>
        private string _format = string.Empty;
        /// <summary>
        /// Created on the first ModifierUpdate and then emptied and reused. It holds the value
        /// editors and is the only child of _GridValue.
        /// </summary>
        private StackPanel _panel;
        /// <summary>
        /// FullName of the field last applied through _SBType_SelectionChanged. It starts empty, so
        /// the first call through that method always runs FieldUpdate.
        /// </summary>
        private string _previousValue = string.Empty;
        /// <summary>
        /// Copied from the field's FieldName in FieldUpdate and written out as the Field attribute
        /// of the XML.
        /// </summary>
        private string _tableField = string.Empty;
        /// <summary>
        /// Editor for the single value, or for the lower bound of a range. Its concrete type
        /// depends on the field type: TextBox, SpinEdit, DateTimeEditor, ComboBox or
        /// DropDownCheckBox.
        /// </summary>
        private Control _value1;
        /// <summary>
        /// Unit pickers for the disksize editors. They are only built in the disksize branch of
        /// ModifierUpdate and keep their last instance when the type changes.
        /// </summary>
        private ComboBox _value1Combo;
        /// <summary>
        /// Editor for the upper bound of a range. Every ModifierUpdate sets it to null before the
        /// type switch, and only range-capable types create it again.
        /// </summary>
        private Control _value2;
        private ComboBox _value2Combo;

        /// <summary>
        /// Shortcut for _field.Type. The comparisons that use it lower-case it first.
        /// </summary>
        private string _type
        {
            get { return _field.Type; }
        }

        /// <summary>
        /// Constructor for Filter line class.
        /// </summary>
        /// <param name="fields">List of column fields.</param>
        /// <param name="defaultField">Default column field.</param>
        public FilterLine(List<FilterField> fields, FilterField defaultField)
        {
            // InitializeComponent must run before anything else below, because _SBModifier,
            // _SplitType and _SplitTypeHeader come from the XAML.
            _default = defaultField;
            _fields = fields;
            InitializeComponent();
            // Subscribed before FieldUpdate runs. Setting SelectedIndex to 0 there then raises
            // SelectionChanged, and that builds the initial value editors.
            _SBModifier.SelectionChanged += _SBModifier_SelectionChanged;
            // Each field becomes a FilterMenuItem, either at the top of _SplitType or nested under
            // the folders named by its Group.
            foreach (var field in _fields)
            {
                NewType(field);
            }
            // ReSharper disable once PossibleNullReferenceException
            _field = defaultField;
            _SplitTypeHeader.Text = defaultField.DisplayString; 
            // FieldUpdate is called directly here rather than through _SBType_SelectionChanged, so
            // _previousValue stays empty.
            FieldUpdate(_field);

            // Reached when the default field has no DisplayString. The loop below follows the
            // first child at each level, so for a first group "A" whose first entry is field "B",
            // it ends on "B".
            if (string.IsNullOrEmpty(_SplitTypeHeader.Text))
            {
                // no default to show, so just grab the first one on the list.
                var menuItem = _SplitType.Items[0] as MenuItem;
                while (menuItem != null && menuItem.Items.Count > 0)
                {
                    menuItem = menuItem.Items[0] as MenuItem;
                }
                if (menuItem != null)
                {
                    _SplitTypeHeader.Text = menuItem.Header.ToString();
                    // Folder items created by FindParentMenuItem have no Field. Only a leaf
                    // carrying a field replaces _field.
                    var leaf = menuItem as FilterMenuItem;
                    if (leaf != null && leaf.Field != null)
                    {
                        _field = leaf.Field;
                    }
                }
                // Because _previousValue is still empty, this runs FieldUpdate for the chosen
                // field, unless that field's FullName is empty too.
                _SBType_SelectionChanged();
            }
        }

        /// <summary>
        /// Custom XML generation of the filter criteria.
        /// </summary>
        /// <returns>Facet of a larger xml document.</returns>
        public string GenerateXml()
        {
            string res = string.Empty;
            // Choice and chooser fields become an <Or> element holding one <Value> per checked
            // item. Every other type becomes a self-closing <Filter> with bound attributes.
            if (_type.ToLower() == "chooser" || _type.ToLower() == "choice")
            {
                res += "<Or ";
            }
            else
            {
                res += "<Filter ";
            }
            // Restriction is the enum name recovered from the operator combo's localized text, not
            // the text itself. FField and FullName both carry the field's FullName.
            res +=
                string.Format(
                    "Field='{0}' FField='{1}' FullName='{2}' Type='{3}' Restriction='{4}' Table='{5}'",
                    new object[] { _tableField, _field.FullName, _field.FullName, _field.Type, GetEvalEnumAsString(_SBModifier.Text), _field.Table });
            if (_type.ToLower() == "chooser" || _type.ToLower() == "choice")
            {
                res += ">\r\n";
                // The cast assumes ModifierUpdate built a DropDownCheckBox for this field. That
                // happens on the choice/chooser branch whenever the first editor is rebuilt.
                var items = (_value1 as DropDownCheckBox).CheckedItems;
                // Each checked item becomes its own line, for example "<Value>High</Value>". An
                // empty selection gives an <Or> element with no children.
                for (int i = 0; i < items.Count; i++)
                {
                    res += "<Value>" + items[i] + "</Value>\r\n";
                }
                res += "</Or>\r\n";
            }
            else
            {
                // Both bounds start empty. An editor of an unexpected type therefore yields an
                // empty bound instead of an exception.
                string lower = string.Empty;
                string upper = string.Empty;
                // Only IsInRange fills the upper bound. Every other operator repeats the lower
                // value into UpperBounds below.
                var localizedEnum = GetEvalEnumFromString(_SBModifier.Text);
                switch (_type.ToLower())
                {
                        #region Datetime
                    case "datetime":
                        if (_value1 is DateTimeEditor)
                        {
                            lower = (_value1 as DateTimeEditor).Value.ToString(DateTimeFormat);
                        }
                        if (localizedEnum == Localized.EvaluateEnum.IsInRange && (_value2 is DateTimeEditor))
                        {
                            upper = (_value2 as DateTimeEditor).Value.ToString(DateTimeFormat);
                        }
                        break;
                        #endregion
                        #region Date
                    case "date":
                        if (_value1 is DateTimeEditor)
                        {
                            lower = (_value1 as DateTimeEditor).Value.ToString(DateFormat);
                        }
                        if (localizedEnum == Localized.EvaluateEnum.IsInRange && (_value2 is DateTimeEditor))
                        {
                            upper = (_value2 as DateTimeEditor).Value.ToString(DateFormat);
                        }
                        break;
                        #endregion
                        #region Time
                    case "time":
                        if (_value1 is DateTimeEditor)
                        {
                            lower = (_value1 as DateTimeEditor).Value.ToString(TimeFormat);
                        }
                        if (localizedEnum == Localized.EvaluateEnum.IsInRange && (_value2 is DateTimeEditor))
                        {
                            upper = (_value2 as DateTimeEditor).Value.ToString(TimeFormat);
                        }
                        break;
                        #endregion
                        #region TimeSpan
                    // A timespan is held in a DateTimeEditor, and only its time of day is written.
                    // A default editor set to midnight gives "00:00:00".
                    case "timespan":
                        if (_value1 is DateTimeEditor)
                        {
                            lower = (_value1 as DateTimeEditor).Value.ToString(TimeFormat);
                        }
                        if (localizedEnum == Localized.EvaluateEnum.IsInRange && (_value2 is DateTimeEditor))
                        {
                            upper = (_value2 as DateTimeEditor).Value.ToString(TimeFormat);
                        }
                        break;
                        #endregion
                        #region Int/Long
                    // Each branch reads the value from the editor it expects, for example a
                    // SpinEdit. An int field gets a TextBox from ModifierUpdate's default branch,
                    // so its text is copied as typed.
                    case "int":
                    case "integer":
                    case "long":
                        if (_value1 is SpinEdit)
                        {
                            lower = (_value1 as SpinEdit).Value.ToString();
                        }
                        else if (_value1 is TextBox)
                        {
                            lower = (_value1 as TextBox).Text;
                        }
                        if (localizedEnum == Localized.EvaluateEnum.IsInRange && (_value2 is SpinEdit))
                        {
                            upper = (_value2 as SpinEdit).Value.ToString();
                        }
                        break;
                        #endregion
                        #region Disksize
                    // The spin value is in the unit chosen in the matching combo. DiskSizeHelper
                    // converts that pair back to a raw size before it is written, so the XML never
                    // carries the unit.
                    case "disksize":
                        if (_value1 is SpinEdit)
                        {
                            lower = Converters.DiskSizeHelper.ConvertHumanReadableBackToDiskSize((_value1 as SpinEdit).Value, _value1Combo.SelectedValue.ToString()).ToString();
                        }
                        if (localizedEnum == Localized.EvaluateEnum.IsInRange && (_value2 is SpinEdit))
                        {
                            upper = Converters.DiskSizeHelper.ConvertHumanReadableBackToDiskSize((_value2 as SpinEdit).Value, _value2Combo.SelectedValue.ToString()).ToString();
                        }
                        break;
                        #endregion
                        #region Decimal
                    // A SpinEdit value is written with the current culture's ToString. LoadFilter
                    // reads it back with double.Parse under the same culture.
                    case "decimal":
                    case "double":
                        if (_value1 is SpinEdit)
                        {
                            lower = (_value1 as SpinEdit).Value.ToString();
                        }
                        if (localizedEnum == Localized.EvaluateEnum.IsInRange && (_value2 is SpinEdit))
                        {
                            upper = (_value2 as SpinEdit).Value.ToString();
                        }
                        break;
                        #endregion
                        #region Bool
                    case "bool":
                    case "boolean":
                        // The localized Yes/No shown to the user is written as true/false; any
                        // other combo text leaves the bound empty.
                        if ((_value1 is ComboBox) && (_value1 as ComboBox).Text == Properties.Resources.YesNoEnum_Yes)
                        {
                            lower = "true";
                        }
                        else if ((_value1 is ComboBox) && (_value1 as ComboBox).Text == Properties.Resources.YesNoEnum_No)
                        {
                            lower = "false";
                        }
                        break;
                        #endregion
                        #region Enum
                    // The combo's Text is written as the bound. With an EnumConverter the
                    // displayed item is converted, but the stored list holds the raw strings from
                    // _format.
                    case "enum":
                        if (_value1 is ComboBox)
                        {
                            lower = (_value1 as ComboBox).Text;
                        }
                        break;
                        #endregion
                        #region Other (timestamps, strings, etc)
                    // String-like and unlisted types take the TextBox text unchanged. Escaping
                    // happens once, when the attributes are assembled below.
                    default:
                        if (_value1 is TextBox)
                        {
                            lower = (_value1 as TextBox).Text;
                        }
                        break;
                        #endregion
                }
                // For example, an integer range from 5 to 10 gives LowerBounds='5'
                // UpperBounds='10'. The operator Is with value 5 gives '5' for both.
                if (localizedEnum == Localized.EvaluateEnum.IsInRange)
                {
                    // SecurityElement.Escape turns quotes, apostrophes, ampersands and angle
                    // brackets into entities, so a value such as O'Neil cannot end the
                    // single-quoted attribute.
                    res += string.Format(
                        " LowerBounds='{0}' UpperBounds='{1}'/>\r\n",
                        SecurityElement.Escape(lower),
                        SecurityElement.Escape(upper));
                }
                else
                {
                    res +=
                        string.Format(
                            " LowerBounds='{0}' UpperBounds='{1}'/>\r\n",
                            SecurityElement.Escape(lower),
                            SecurityElement.Escape(lower));
                }
            }
            return res;
        }

        /// <summary>
        /// Load an existing filter.
        /// </summary>
        /// <param name="newFilter">Filter.</param>
        public void LoadFilter(Filter newFilter)
        {
            // A field matches only when both its FieldName and its Table equal the filter's. With
            // no match, the method returns and leaves the row unchanged.
            var found = false;
            string fieldName;

            foreach (FilterField field in _fields)
            {
                fieldName = field.FieldName;
                if (fieldName == newFilter.Field && field.Table == newFilter.Table)
                {
                    _field = field;
                    found = true;
                    break;
                }
            }

            if (found)
            {
                _SplitTypeHeader.Text = _field.DisplayString;
                // This runs FieldUpdate only when the found field differs from the last one
                // applied, compared by FullName.
                _SBType_SelectionChanged();
                // The restriction goes through its integer value into Localized.EvaluateEnum, so
                // the two enums' numbering must line up.
                var restriction = (int) newFilter.Restriction;
                var loc = (Localized.EvaluateEnum) restriction;
                // Selecting the localized operator text may already raise SelectionChanged and
                // rebuild the editors. Setting _change afterwards makes the explicit
                // ModifierUpdate below still create a fresh first editor.
                _SBModifier.SelectedValue = loc.GetStringFromEnum();
                _change = true;
                // The editors have to exist before the switch below writes the stored bounds into
                // them.
                ModifierUpdate(loc);

                // Bounds[0] is the lower or only value. Bounds[1] is read only when BoundType is
                // RANGE, so a single-value filter needs just one entry.
                switch (newFilter.Type.ToLower())
                {
                    case "datetime":
                        // ParseExact with a null provider uses the current culture, but the fixed
                        // pattern means the text must match "yyyy-MM-dd HH:mm:ss" exactly.
                        // Anything else throws.
                        if (_value1 is DateTimeEditor)
                        {
                            (_value1 as DateTimeEditor).Value = DateTime.ParseExact(
                                newFilter.Bounds[0],
                                DateTimeFormat,
                                null,
                                System.Globalization.DateTimeStyles.None);
                        }
                        if (newFilter.BoundType == BoundTypeEnum.RANGE && (_value2 is DateTimeEditor))
                        {
                            (_value2 as DateTimeEditor).Value = DateTime.ParseExact(
                                newFilter.Bounds[1],
                                DateTimeFormat,
                                null,
                                System.Globalization.DateTimeStyles.None);
                        }
                        break;
                    // Only the time branch swallows parse failures. A bad time string leaves the
                    // editor at its default, while the other branches let the exception reach the
                    // caller.
                    case "time":
                        try
                        {
                            if (_value1 is DateTimeEditor)
                            {
                                (_value1 as DateTimeEditor).Value = DateTime.ParseExact(
                                    newFilter.Bounds[0],
                                    TimeFormat,
                                    null,
                                    System.Globalization.DateTimeStyles.AssumeLocal);
                            }
                        }
                        catch (Exception)
                        {
                        }
                        if (newFilter.BoundType == BoundTypeEnum.RANGE)
                        {
                            try
                            {
                                if (_value2 is DateTimeEditor)
                                {
                                    (_value2 as DateTimeEditor).Value = DateTime.ParseExact(
                                        newFilter.Bounds[1],
                                        TimeFormat,
                                        null,
                                        System.Globalization.DateTimeStyles.AssumeLocal);
                                }
                            }
                            catch (Exception)
                            {
                            }
                        }
                        break;
                    case "date":
                        if (_value1 is DateTimeEditor)
                        {
                            (_value1 as DateTimeEditor).Value = DateTime.ParseExact(
                                newFilter.Bounds[0],
                                DateFormat,
                                null,
                                System.Globalization.DateTimeStyles.AssumeLocal);
                        }
                        if (newFilter.BoundType == BoundTypeEnum.RANGE && (_value2 is DateTimeEditor))
                        {
                            (_value2 as DateTimeEditor).Value = DateTime.ParseExact(
                                newFilter.Bounds[1],
                                DateFormat,
                                null,
                                System.Globalization.DateTimeStyles.AssumeLocal);
                        }
                        break;
                    case "timespan":
                        if (_value1 is DateTimeEditor)
                        {
                            (_value1 as DateTimeEditor).Value = DateTime.ParseExact(
                                newFilter.Bounds[0],
                                TimeFormat,
                                null,
                                System.Globalization.DateTimeStyles.AssumeLocal);
                        }
                        if (newFilter.BoundType == BoundTypeEnum.RANGE && (_value2 is DateTimeEditor))
                        {
                            (_value2 as DateTimeEditor).Value = DateTime.ParseExact(
                                newFilter.Bounds[1],
                                TimeFormat,
                                null,
                                System.Globalization.DateTimeStyles.AssumeLocal);
                        }
                        break;
                    // The value goes straight into the SpinEdit, which ModifierUpdate gives a
                    // minimum of -99999.
                    case "decimal":
                    case "double":
                        if (_value1 is SpinEdit)
                        {
                            (_value1 as SpinEdit).Value = double.Parse(newFilter.Bounds[0]);
                        }
                        if (newFilter.BoundType == BoundTypeEnum.RANGE && (_value2 is SpinEdit))
                        {
                            (_value2 as SpinEdit).Value = double.Parse(newFilter.Bounds[1]);
                        }
                        break;
                    // "int" is not listed here although GenerateXml writes it, so an int filter
                    // falls to the default branch, which fills the TextBox its editor is.
                    case "integer":
                    case "long":
                        if (_value1 is SpinEdit)
                        {
                            (_value1 as SpinEdit).Value = double.Parse(newFilter.Bounds[0]);
                        }
                        if (newFilter.BoundType == BoundTypeEnum.RANGE && (_value2 is SpinEdit))
                        {
                            (_value2 as SpinEdit).Value = double.Parse(newFilter.Bounds[1]);
                        }
                        break;
                    // The raw size is turned back into a spin value plus a unit name. The second
                    // unit combo copies the first, so a single-value filter leaves both showing
                    // the same unit.
                    case "disksize":
                        if (_value1 is SpinEdit)
                        {
                            (_value1 as SpinEdit).Value = (Converters.DiskSizeHelper.GetDiskSizeAsHumanReadable(double.Parse(newFilter.Bounds[0])));
                        }
                        // This line and the next assume the disksize editors and combos exist.
                        // ModifierUpdate builds them every time it runs for this type.
                        _value1Combo.SelectedValue = Converters.DiskSizeHelper.GetDiskSizeDesignation(double.Parse(newFilter.Bounds[0]));
                        _value2Combo.SelectedValue = _value1Combo.SelectedValue;
                        if (newFilter.BoundType == BoundTypeEnum.RANGE)
                        {
                            if (_value2 is SpinEdit)
                            {
                                (_value2 as SpinEdit).Value = (Converters.DiskSizeHelper.GetDiskSizeAsHumanReadable(double.Parse(newFilter.Bounds[1])));
                            }
                            _value2Combo.SelectedValue = Converters.DiskSizeHelper.GetDiskSizeDesignation(double.Parse(newFilter.Bounds[1]));
                        }
                        break;
                    case "bool":
                    case "boolean":
                    case "enum":
                        // The lower-cased text "true" or "false" maps to the localized Yes or No
                        // shown in the boolean combo. Any other text, such as an enum name, is put
                        // into the combo as it stands.
                        if (newFilter.Bounds[0].ToLower() == "true" || newFilter.Bounds[0].ToLower() == "false")
                        {
                            if (_value1 is ComboBox)
                            {
                                (_value1 as ComboBox).Text = newFilter.Bounds[0].ToLower() == "true" ? Properties.Resources.YesNoEnum_Yes : Properties.Resources.YesNoEnum_No;
                            }
                        }
                        else
                        {
                            if (_value1 is ComboBox)
                            {
                                (_value1 as ComboBox).Text = newFilter.Bounds[0];
                            }
                        }
                        break;
                    // Each bound becomes one checked entry. The DropDownCheckBox is left to match
                    // those strings against the options it built from _format.
                    case "chooser":
                    case "choice":
                        var items = _value1 as DropDownCheckBox;
                        var list = new List<string>();
                        foreach (var item in newFilter.Bounds)
                        {
                            list.Add(item);
                        }
                        if (items != null)
                        {
                            items.CheckedItems = list;
                        }
                        break;
                    // String-like types copy the first bound into the TextBox without unescaping.
                    default:
                        if (_value1 is TextBox)
                        {
                            (_value1 as TextBox).Text = newFilter.Bounds[0];
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns select Field.
        /// </summary>
        /// <returns>Selected field.</returns>
        public FilterField SelectedField()
        {
            // This is the field the row currently filters on. It may be the default, a menu choice
            // or the match found by LoadFilter.
            return _field;
        }

        /// <summary>
        /// Update the field ui.
        /// </summary>
        /// <param name="field">Field.</param>
        private void FieldUpdate(FilterField field)
        {
            // Setting _change forces the next ModifierUpdate to throw away the old first editor,
            // which was built for the previous field's type.
            _change = true;
            _field = field;

            // The header can be empty here when the default field has no DisplayString. The nested
            // _SBType_SelectionChanged then runs FieldUpdate once more and stops, because
            // _previousValue now matches.
            if (string.IsNullOrEmpty(_SplitTypeHeader.Text))
            {
                //on double click we just use the defaults that were passed in
                _SplitTypeHeader.Text = _default.DisplayString;
                _SBType_SelectionChanged();
            }

            _tableField = _field.FieldName;
            _format = _field.Format;
            // Clearing the items raises a SelectionChanged with nothing added, which the handler
            // ignores. The new first item selected below then rebuilds the editors.
            _SBModifier.Items.Clear();
            // The operator set depends on the type. Only the range-capable types offer IsInRange,
            // and each of those types creates a second editor in ModifierUpdate.
            switch (_type.ToLower())
            {
                case "bool":
                case "boolean":
                case "enum":
                    _SBModifier.Items.Add(Localized.EvaluateEnum.Is.GetStringFromEnum("is"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.IsNot.GetStringFromEnum("is not"));
                    break;
                case "metadatastring":
                case "choice":
                case "chooser":
                    _SBModifier.Items.Add(Localized.EvaluateEnum.Contains.GetStringFromEnum("contains"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.DoesNotContain.GetStringFromEnum("does not contain"));
                    break;
                case "datetime":
                case "date":
                case "time":
                case "timespan":
                case "integer":
                case "long":
                case "disksize":
                case "decimal":
                case "double":
                    _SBModifier.Items.Add(Localized.EvaluateEnum.Is.GetStringFromEnum("is"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.IsNot.GetStringFromEnum("is not"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.IsGreaterThan.GetStringFromEnum("is greater than"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.IsLessThan.GetStringFromEnum("is less than"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.IsInRange.GetStringFromEnum("is in range"));
                    break;
                // Strings and any unlisted type, including "int", get the text operators. Their
                // editor is a TextBox.
                default:
                    _SBModifier.Items.Add(Localized.EvaluateEnum.Contains.GetStringFromEnum("contains"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.DoesNotContain.GetStringFromEnum("does not contain"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.Is.GetStringFromEnum("is"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.IsIn.GetStringFromEnum("is in"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.IsNot.GetStringFromEnum("is not"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.StartsWith.GetStringFromEnum("starts with"));
                    _SBModifier.Items.Add(Localized.EvaluateEnum.EndsWith.GetStringFromEnum("ends with"));
                    break;
            }
            // Selecting index 0 raises SelectionChanged with the first operator, and
            // ModifierUpdate builds matching editors. For a numeric field, that first operator is
            // Is.
            _SBModifier.SelectedIndex = 0;

            if (FieldSelected != null)
            {
                FieldSelected(this, new EventArgs());
            }
        }

        /// <summary>
        /// Walks a '|'-separated group path, for example "Logs|Time". It finds or creates a "Logs"
        /// item at the top of the menu, then "Time" under it, and returns the deepest one. An empty
        /// path returns null.
        /// </summary>
        private FilterMenuItem FindParentMenuItem(string path)
        {
            var folder = path;
            var items = _SplitType.Items;
            FilterMenuItem parent = null;
            while (string.IsNullOrEmpty(folder) == false)
            {
                string currentFolder;
                if (folder.Contains('|'))
                {
                    currentFolder = folder.Substring(0, folder.IndexOf('|'));
                    folder = folder.Substring(folder.IndexOf('|') + 1);
                }
                else
                {
                    currentFolder = folder;
                    folder = string.Empty;
                }
                var found = false;
                // Every item at each level must be a FilterMenuItem, since the foreach casts each
                // entry. Headers are compared ignoring case, and the path segments are not
                // trimmed.
                foreach (FilterMenuItem item in items)
                {
                    if (item.Header.ToString().ToLower() == currentFolder.ToLower())
                    {
                        parent = item;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    // A missing folder is created without a Field. It is only a container for the
                    // leaves added under it.
                    parent = new FilterMenuItem() { Header = currentFolder };
                    items.Add(parent);
                }
                // ReSharper disable once PossibleNullReferenceException
                items = parent.Items;
            }
            return parent;
        }

        /// <summary>
        /// Returns an enum mapped to the localized input string.
        /// </summary>
        /// <param name="localizedText">Localized input string.</param>
        /// <returns>Enum string; never null or empty, defaults to Localized.EvaluateEnum.Is.</returns>
        private string GetEvalEnumAsString(string localizedText)
        {
            // Returns the enum member's name, for example "IsInRange". GenerateXml writes this
            // into the Restriction attribute.
            return GetEvalEnumFromString(localizedText).ToString();
        }

        /// <summary>
        /// Returns an enum mapped to the localized input string.
        /// </summary>
        /// <param name="localizedText">Localized input string.</param>
        /// <returns>Enum; never null or empty, defaults to Localized.EvaluateEnum.Is.</returns>
        private Localized.EvaluateEnum GetEvalEnumFromString(string localizedText)
        {
            // Looks up the enum for the localized text, with Is as the default. A miss and a real
            // Is therefore look the same here.
            var result = Localized.GetEnumFromString(localizedText, Localized.EvaluateEnum.Is);
            // When the first lookup yields Is and the text has spaces, the text is retried with
            // the spaces stripped, so "is in range" is tried again as "isinrange". A real Is with
            // no spaces skips the retry.
            if (result == Localized.EvaluateEnum.Is && localizedText.Contains(" "))
            {
                localizedText = localizedText.Replace(" ", "");
                result = Localized.GetEnumFromString(localizedText, Localized.EvaluateEnum.Is);
            }
            return result;
        }

        /// <summary>
        /// Returns the prefered width of the value field entry based on the field type.
        /// </summary>
        /// <param name="editortype">Field type.</param>
        /// <returns>Prefered width.</returns>
        private int GetPreferedSize(string editortype)
        {
            // The result is a width in device-independent pixels. Range mode uses it as a fixed
            // Width, and single-value mode uses it as a MinWidth.
            switch (editortype.ToLower())
            {
                case "integer":
                case "long":
                case "disksize":
                case "decimal":
                case "double":
                case "bool":
                case "boolean":
                case "enum":
                    return 80;
                case "date":
                case "time":
                    return 120;
                case "datetime":
                case "timespan":
                    return 176;
                case "choice":
                case "chooser":
                case "text":
                    return 200;
                // Unlisted types, including "int", get 120.
                default:
                    return 120;
            }
        }

        /// <summary>
        /// Updates the ui according to the modifier type.
        /// </summary>
        /// <param name="modifier">Either Is or Is In Range enums only.  Until more of these are added.</param>
        private void ModifierUpdate(Localized.EvaluateEnum modifier)
        {
            // The first editor is rebuilt when none exists yet or when a field change set _change.
            // Otherwise a switch between operators keeps the value already typed in it.
            var reset = (_value1 == null) || _change;
            _change = false;
            // The old editors are detached from both the grid and the reused panel, so they can be
            // placed again without an existing-parent error.
            _GridValue.Children.Clear();
            if (_panel != null)
            {
                _panel.Children.Clear();
            }
            else
            {
                _panel = new StackPanel();
            }
            // The second editor is always recreated for range-capable types. An upper bound is
            // therefore reset on every operator change.
            _value2 = null;
            switch (_type.ToLower())
            {
                    #region Choice
                case "choice":
                case "chooser":
                    if (reset)
                    {
                        _value1 = new DropDownCheckBox();
                        var content = _format;
                        // Splits _format on commas and trims each piece, so "Low, Medium,High"
                        // gives three unchecked items. A doubled comma yields an empty item.
                        while (!string.IsNullOrEmpty(content))
                        {
                            if (content.Contains(","))
                            {
                                (_value1 as DropDownCheckBox)
                                    .AddItem(new CheckListItem { Checked = false, Text = content.Substring(0, content.IndexOf(',')).Trim() });
                                content = content.Substring(content.IndexOf(',') + 1).Trim();
                            }
                            else
                            {
                                (_value1 as DropDownCheckBox)
                                    .AddItem(new CheckListItem { Checked = false, Text = content.Trim() });
                                content = string.Empty;
                            }
                        }
                    }
                    break;
                    #endregion
                    #region Datetime
                case "datetime":
                    if (reset)
                    {
                        _value1 = new DateTimeEditor();
                        (_value1 as DateTimeEditor).DateTimeType = DateTimeEditTypeEnum.DateTime;
                        (_value1 as DateTimeEditor).IsCalendarVisible = true;
                        (_value1 as DateTimeEditor).IsUpDownVisible = true;
                    }
                    _value2 = new DateTimeEditor();
                    (_value2 as DateTimeEditor).DateTimeType = DateTimeEditTypeEnum.DateTime;
                    (_value2 as DateTimeEditor).IsCalendarVisible = true;
                    (_value2 as DateTimeEditor).IsUpDownVisible = true;
                    break;
                    #endregion
                    #region Time
                case "time":
                    if (reset)
                    {
                        _value1 = new DateTimeEditor();
                        (_value1 as DateTimeEditor).DateTimeType = DateTimeEditTypeEnum.TimeHHMMSS;
                    }
                    _value2 = new DateTimeEditor();
                    (_value2 as DateTimeEditor).DateTimeType = DateTimeEditTypeEnum.TimeHHMMSS;
                    break;
                    #endregion
                    #region Date
                case "date":
                    if (reset)
                    {
                        _value1 = new DateTimeEditor();
                        (_value1 as DateTimeEditor).DateTimeType = DateTimeEditTypeEnum.Date;
                        (_value1 as DateTimeEditor).IsCalendarVisible = true;
                        (_value1 as DateTimeEditor).IsUpDownVisible = true;
                    }
                    _value2 = new DateTimeEditor();
                    (_value2 as DateTimeEditor).DateTimeType = DateTimeEditTypeEnum.Date;
                    (_value2 as DateTimeEditor).IsCalendarVisible = true;
                    (_value2 as DateTimeEditor).IsUpDownVisible = true;
                    break;
                    #endregion
                    #region Timespan
                case "timespan":
                    if (reset)
                    {
                        _value1 = new DateTimeEditor();
                        // Timespan editors start at midnight of the current day. Only the time
                        // part matters, so the default written out is "00:00:00".
                        var dt = DateTime.Now;
                        (_value1 as DateTimeEditor).DateTimeType = DateTimeEditTypeEnum.TimeHHMMSS;
                        (_value1 as DateTimeEditor).Value = new DateTime(dt.Year, dt.Month, dt.Day, 0, 0, 0);
                    }
                    _value2 = new DateTimeEditor();
                    (_value2 as DateTimeEditor).DateTimeType = DateTimeEditTypeEnum.TimeHHMMSS;
                    var dts = DateTime.Now;
                    (_value2 as DateTimeEditor).Value = new DateTime(dts.Year, dts.Month, dts.Day, 0, 0, 0);
                    break;
                    #endregion
                    #region Ints
                case "integer":
                case "long":
                    if (reset)
                    {
                        // Integer editors allow values down to -99999, and ForceInteger keeps them
                        // whole.
                        _value1 = new SpinEdit
                        {
                            Value = 0,
                            ForceInteger = true,
                            Minimum = -99999
                        };
                    }
                    _value2 = new SpinEdit
                    {
                        Value = 0,
                        ForceInteger = true,
                        Minimum = -99999
                    };
                    break;
                    #endregion
                    #region Disksize
                // Disksize ignores reset and always rebuilds both spin editors and both unit
                // combos. An operator change therefore resets the size and the units to 0 and
                // MegaBytes.
                case "disksize":
                    _value1 = new SpinEdit
                    {
                        Value = 0,
                        ForceInteger = true
                    };
                    _value1Combo = new ComboBox()
                    {
                        Items = { Properties.Resources.MoxieCommon_Bytes, Properties.Resources.MoxieCommon_MegaBytes, Properties.Resources.MoxieCommon_GigaBytes},
                        Width = Double.NaN,
                        Margin = new Thickness(8,0,8,0),
                        SelectedValue = Properties.Resources.MoxieCommon_MegaBytes,
                        IsEditable = false
                    };
                    _value2 = new SpinEdit
                    {
                        Value = 0,
                        ForceInteger = true
                    };
                    _value2Combo = new ComboBox()
                    {
                        Items = { Properties.Resources.MoxieCommon_Bytes, Properties.Resources.MoxieCommon_MegaBytes, Properties.Resources.MoxieCommon_GigaBytes },
                        Width = Double.NaN,
                        Margin = new Thickness(8, 0, 0, 0),
                        SelectedValue = Properties.Resources.MoxieCommon_MegaBytes,
                        IsEditable = false
                    };
                    break;
                    #endregion
                    #region Doubles
                case "decimal":
                case "double":
                    if (reset)
                    {
                        _value1 = new SpinEdit
                        {
                            Value = 0,
                            ForceInteger = false,
                            Minimum = -99999
                        };
                    }
                    _value2 = new SpinEdit
                    {
                        Value = 0,
                        ForceInteger = false,
                        Minimum = -99999
                    };
                    break;
                    #endregion
                    #region Bool
                case "bool":
                case "boolean":
                    if (reset)
                    {
                        // The combo holds the localized Yes and No. GenerateXml and LoadFilter
                        // compare its Text against these same resource strings.
                        _value1 = new ComboBox()
                        {
                            Items =
                            {
                                Properties.Resources.YesNoEnum_Yes, 
                                Properties.Resources.YesNoEnum_No
                            }
                        };
                        (_value1 as ComboBox).SelectedIndex = 0;
                    }
                    break;
                    #endregion
                    #region Enum
                case "enum":
                    if (reset)
                    {
                        _value1 = new ComboBox();
                        // The options come from _format, comma-separated and trimmed the same way
                        // as in the choice branch.
                        var enums = new StringCollection();
                        var content = _format;
                        while (!string.IsNullOrEmpty(content))
                        {
                            if (content.Contains(","))
                            {
                                enums.Add(content.Substring(0, content.IndexOf(',')).Trim());
                                content = content.Substring(content.IndexOf(',') + 1).Trim();
                            }
                            else
                            {
                                enums.Add(content.Trim());
                                content = string.Empty;
                            }
                        }
                        DataTemplate enumconvert = null;
                        // With an EnumConverter, each item is shown through a TextBlock whose text
                        // is the raw string passed through that converter. The combo's ItemsSource
                        // stays the raw strings.
                        if (_field.EnumConverter != null)
                        {
                            enumconvert = new DataTemplate();
                            enumconvert.VisualTree = new FrameworkElementFactory(typeof(TextBlock));
                            // ReSharper disable once PossibleNullReferenceException
                            enumconvert.VisualTree.SetValue(MarginProperty, new Thickness(2));
                            enumconvert.VisualTree.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);
                            enumconvert.VisualTree
                                .SetBinding(TextBlock.TextProperty,
                                            new Binding() {Mode = BindingMode.OneWay, Converter = _field.EnumConverter});
                        }
                        if (enumconvert != null)
                        {
                            (_value1 as ComboBox).ItemTemplate = enumconvert;
                        }
                        (_value1 as ComboBox).ItemsSource = enums;
                        // An empty format leaves the combo with no items and no selection, so
                        // GenerateXml writes an empty bound.
                        if ((_value1 as ComboBox).Items.Count > 0)
                        {
                            (_value1 as ComboBox).SelectedIndex = 0;
                        }
                    }
                    break;
                    #endregion
                    #region All others including string
                default:
                    if (reset)
                    {
                        // MinHeight keeps the TextBox as tall as the other editors while it is
                        // empty.
                        _value1 = new TextBox { MinHeight = 24 };
                    }
                    break;
                    #endregion
            }
            // IsInRange is offered only for types that build a second editor, so _value2 is set on
            // that path. The null check keeps the other types from failing.
            if (modifier == Localized.EvaluateEnum.IsInRange)
            {
                _panel.Orientation = Orientation.Horizontal;
                // In range mode both editors get the same fixed width, for example 176 each for
                // datetime.
                _value1.Width = GetPreferedSize(_type);
                if (_value2 != null)
                {
                    // ReSharper disable once PossibleNullReferenceException
                    _value2.Width = GetPreferedSize(_type);
                    // Compared against the lower-cased field type, like the switch above, so the
                    // unit combos are shown for any spelling of the type.
                    if (_type.ToLower() != "disksize")
                    {
                        _panel.Children.Add(_value1);
                        _panel.Children.Add(new TextBlock
                                                {
                                                    Text = Properties.Resources.MoxieCommon_To,
                                                    Width = Double.NaN, 
                                                    Margin = new Thickness(8, 0, 8, 0), 
                                                    VerticalAlignment = VerticalAlignment.Center
                                                });
                        _panel.Children.Add(_value2);
                    }
                    else
                    {
                        // Disksize places each spin editor next to its unit combo, in the order:
                        // first value, unit, "to", second value, unit.
                        _panel.Children.Add(_value1);
                        _panel.Children.Add(_value1Combo);
                        _value1Combo.Margin = new Thickness(8,0,0,0);
                        _value1Combo.MinWidth = GetPreferedSize(_type);
                        _panel.Children.Add(new TextBlock
                                                {
                                                    Text = Properties.Resources.MoxieCommon_To,
                                                    Width = Double.NaN,
                                                    Margin = new Thickness(8, 0, 8, 0),
                                                    VerticalAlignment = VerticalAlignment.Center
                                                });
                        _panel.Children.Add(_value2);
                        _value2Combo.MinWidth = GetPreferedSize(_type);
                        _panel.Children.Add(_value2Combo);
                        _value2Combo.Margin = new Thickness(8, 0, 0, 0);
                    }
                }
            }
            else
            {
                _panel.Orientation = Orientation.Horizontal;
                // A single editor sizes to its content but never narrower than the preferred
                // width, for example 80 for numbers or 200 for text.
                _value1.Width = Double.NaN;
                _value1.MinWidth = GetPreferedSize(_type.ToLower());
                if (_type.ToLower() != "disksize")
                {
                    _panel.Children.Add(_value1);
                }
                else
                {
                    _panel.Children.Add(_value1);
                    _value1Combo.Margin = new Thickness(8, 0, 0, 0);
                    _value1Combo.MinWidth = GetPreferedSize(_type);
                    _panel.Children.Add(_value1Combo);
                }
            }
            // The panel is attached last, so _GridValue shows only the editors built in this call.
            _GridValue.Children.Add(_panel);
        }

        /// <summary>
        /// Set up the menu items for the type of fields.
        /// </summary>
        /// <param name="field">Field to add.</param>
        private void NewType(FilterField field)
        {
            // Each menu entry keeps its field, so the click handler can switch to it without
            // searching _fields.
            FilterMenuItem temp = new FilterMenuItem() { Header = field.DisplayString, Field = field };
            temp.Click += temp_Click;
            if (string.IsNullOrEmpty(field.Group))
            {
                // ReSharper disable once PossibleNullReferenceException
                _SplitType.Items.Add(temp);
            }
            else
            {
                // The field goes under the deepest folder of its Group path, and missing folders
                // are created on the way.
                FindParentMenuItem(field.Group).Items.Add(temp);
            }
        }

        /// <summary>
        /// Displays the source fields as a pop-up context menu.
        /// </summary>
        private void PopUpSourceMenu()
        {
            // Opens the field menu as a context menu under the split button, slightly wider than
            // the button. Nothing opens when no ContextMenu is set.
            if (_SplitType.ContextMenu != null)
            {
                _SplitType.ContextMenu.MinWidth = _SplitType.ActualWidth + 4;
                _SplitType.ContextMenu.PlacementTarget = _SplitType;
                _SplitType.ContextMenu.IsOpen = true;
            }
        }

        /// <summary>
        /// Folder items have a null Field, so a click that reaches this handler from a folder
        /// passes a null field to the header line below.
        /// </summary>
        private void temp_Click(object sender, RoutedEventArgs e)
        {
            var temp = sender as FilterMenuItem;
            if (temp != null)
            {
                _field = temp.Field;
            }
            // FieldUpdate runs only when the new field's FullName differs from the last one
            // applied. Choosing the same field again keeps the current operator and values.
            _SBType_SelectionChanged();
            var tt = sender as FilterMenuItem;
            if (tt != null)
            {
                // The header is updated after FieldUpdate, so FieldUpdate still sees the old
                // header text and does not fall back to the default.
                _SplitTypeHeader.Text = tt.Field.DisplayString;
            }
        }

        private void _SBModifier_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections that only remove items, such as the Clear in FieldUpdate, add nothing and
            // are ignored.
            if (e.AddedItems.Count > 0)
            {
                // The combo item is the localized operator text. It is mapped back to the enum
                // before the editors are rebuilt.
                ModifierUpdate(GetEvalEnumFromString(e.AddedItems[0].ToString()));
            }
        }

        /// <summary>
        /// Applies _field only when its FullName differs from _previousValue and records the new
        /// name. This keeps repeated clicks and the nested call in FieldUpdate from running the
        /// update twice.
        /// </summary>
        private void _SBType_SelectionChanged()
        {
            if (_field != null && _previousValue != _field.FullName)
            {
                _previousValue = _field.FullName;
                FieldUpdate(_field);
            }
        }

        private void _SplitTypeClick(object sender, RoutedEventArgs e)
        {
            PopUpSourceMenu();
            // Marking the click handled stops it from bubbling to parent elements once the menu is
            // open.
            e.Handled = true;
        }

        private void _ButtonAddRow_Click(object sender, RoutedEventArgs e)
        {
            if (AddRowClicked != null)
            {
                AddRowClicked(this, e);
            }
        }

        /// <summary>
        /// Re-raised with this row as the sender, so the owner can remove exactly this row.
        /// </summary>
        private void _ButtonRemoveRow_Click(object sender, RoutedEventArgs e)
        {
            if (RemoveRowClicked != null)
            {
                RemoveRowClicked(this, e);
            }
        }
    }
}
