// Stand-in for the layout engine's value converters (Daltemex.Presentation.Data.Converters): the look-up converter (a
// table of clauses turning a data value into another value, with a fallback) and the converter kept in a file of the
// data server or the disk that a zone links to. The look-up converter converts for real, clause by clause.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Markup;
using Daltemex.Data;
using Daltemex.Presentation.Markup;

namespace Daltemex.Presentation.Data.Converters
{
    /// <summary>How a clause compares the data value with its CompareTo text.</summary>
    public enum LookUpConverterClauseTypes
    {
        Is,
        IsNot,
        Contains,
        StartsWith,
        EndsWith,
        GreaterThan,
        LessThan
    }

    /// <summary>One row of a look-up table: when the value compares to CompareTo, the result is ToValue.</summary>
    public class LookUpConverterClause
    {
        public LookUpConverterClause()
        {
            IsEnabled = true;
            CompareTo = string.Empty;
            ToValue = string.Empty;
        }

        public LookUpConverterClauseTypes Type { get; set; }

        public string CompareTo { get; set; }

        public string ToValue { get; set; }

        public bool IsEnabled { get; set; }

        /// <summary>The clause's place in its table.</summary>
        public int Index
        {
            get { return Collection == null ? -1 : Collection.IndexOf(this); }
        }

        public LookUpConverterClauseCollection Collection { get; internal set; }

        public bool Matches(string value)
        {
            value = value ?? string.Empty;
            double left, right;
            bool numbers = double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out left)
                && double.TryParse(CompareTo, NumberStyles.Any, CultureInfo.InvariantCulture, out right);
            switch (Type)
            {
                case LookUpConverterClauseTypes.Is:
                    return string.Equals(value, CompareTo, StringComparison.OrdinalIgnoreCase);
                case LookUpConverterClauseTypes.IsNot:
                    return !string.Equals(value, CompareTo, StringComparison.OrdinalIgnoreCase);
                case LookUpConverterClauseTypes.Contains:
                    return value.IndexOf(CompareTo ?? string.Empty, StringComparison.OrdinalIgnoreCase) >= 0;
                case LookUpConverterClauseTypes.StartsWith:
                    return value.StartsWith(CompareTo ?? string.Empty, StringComparison.OrdinalIgnoreCase);
                case LookUpConverterClauseTypes.EndsWith:
                    return value.EndsWith(CompareTo ?? string.Empty, StringComparison.OrdinalIgnoreCase);
                case LookUpConverterClauseTypes.GreaterThan:
                    return numbers ? left > double.Parse(CompareTo, CultureInfo.InvariantCulture) : string.Compare(value, CompareTo, StringComparison.OrdinalIgnoreCase) > 0;
                case LookUpConverterClauseTypes.LessThan:
                    return numbers ? left < double.Parse(CompareTo, CultureInfo.InvariantCulture) : string.Compare(value, CompareTo, StringComparison.OrdinalIgnoreCase) < 0;
            }
            return false;
        }
    }

    public class LookUpConverterClauseCollection : ObservableCollection<LookUpConverterClause>
    {
        /// <summary>Adds a blank clause.</summary>
        public LookUpConverterClause Add()
        {
            var clause = new LookUpConverterClause();
            Add(clause);
            return clause;
        }

        public LookUpConverterClause Add(LookUpConverterClauseTypes type, string compareTo, string toValue)
        {
            var clause = new LookUpConverterClause { Type = type, CompareTo = compareTo, ToValue = toValue };
            Add(clause);
            return clause;
        }

        /// <summary>Adds a blank clause right after the given one (at the end when it is not in the table).</summary>
        public LookUpConverterClause AddAfter(LookUpConverterClause clause)
        {
            var added = new LookUpConverterClause();
            int index = IndexOf(clause);
            Insert(index < 0 ? Count : index + 1, added);
            return added;
        }

        /// <summary>Moves the clause one place up; false when it is first or not in the table.</summary>
        public bool MoveUp(LookUpConverterClause clause)
        {
            int index = IndexOf(clause);
            if (index <= 0)
                return false;
            Move(index, index - 1);
            return true;
        }

        public bool MoveDown(LookUpConverterClause clause)
        {
            int index = IndexOf(clause);
            if (index < 0 || index >= Count - 1)
                return false;
            Move(index, index + 1);
            return true;
        }

        /// <summary>Removes the clauses listed.</summary>
        public void Remove(System.Collections.IList clauses)
        {
            foreach (var clause in clauses.OfType<LookUpConverterClause>().ToArray())
                Remove(clause);
        }

        protected override void InsertItem(int index, LookUpConverterClause item)
        {
            item.Collection = this;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            this[index].Collection = null;
            base.RemoveItem(index);
        }
    }

    /// <summary>Turns a value into the ToValue of the first enabled clause it matches, else the fallback (or the value).</summary>
    [ContentProperty("Clauses")]
    public class LookUpConverter : IValueConverter
    {
        public LookUpConverter()
        {
            Clauses = new LookUpConverterClauseCollection();
        }

        public LookUpConverterClauseCollection Clauses { get; private set; }

        public string FallbackValue { get; set; }

        public bool UseFallbackValue { get; set; }

        public Type TargetType { get; set; }

        /// <summary>Whether the table's editor offers all its buttons (kept for the editor).</summary>
        public bool ShowAllButtons { get; set; }

        public LookUpConverter Clone()
        {
            var clone = new LookUpConverter { FallbackValue = FallbackValue, UseFallbackValue = UseFallbackValue, TargetType = TargetType };
            foreach (var clause in Clauses)
                clone.Clauses.Add(new LookUpConverterClause { Type = clause.Type, CompareTo = clause.CompareTo, ToValue = clause.ToValue, IsEnabled = clause.IsEnabled });
            return clone;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string text = value == null ? string.Empty : System.Convert.ToString(value, CultureInfo.InvariantCulture);
            var match = Clauses.FirstOrDefault(c => c.IsEnabled && c.Matches(text));
            if (match != null)
                return match.ToValue;
            return UseFallbackValue ? FallbackValue : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>A converter kept in a file (a data item or a file on disk), loaded from its XAML when used.</summary>
    public class ExternalFileConverter : IValueConverter
    {
        IValueConverter _LoadedConverter;

        public IDataReference ExternalFile { get; set; }

        /// <summary>The converter the file holds (null while the file cannot be read).</summary>
        public IValueConverter LoadedConverter
        {
            get
            {
                if (_LoadedConverter == null && ExternalFile != null)
                {
                    string xaml = null;
                    var item = ExternalFile.GetDataItem();
                    if (item != null && !(item.Value is Uri))
                        xaml = item.Value as string;
                    else if (ExternalFile.Pointer != null && File.Exists(ExternalFile.Pointer.FullPath))
                        xaml = File.ReadAllText(ExternalFile.Pointer.FullPath);
                    if (!string.IsNullOrEmpty(xaml))
                        _LoadedConverter = ZoneSerializer.Deserialize(xaml, null) as IValueConverter;
                }
                return _LoadedConverter;
            }
            set { _LoadedConverter = value; }
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var converter = LoadedConverter;
            return converter == null ? value : converter.Convert(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var converter = LoadedConverter;
            return converter == null ? value : converter.ConvertBack(value, targetType, parameter, culture);
        }
    }
}
