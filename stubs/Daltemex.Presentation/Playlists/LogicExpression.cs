// Stand-in for the layout engine's playback rules (Daltemex.Presentation.Playlists.LogicExpression): one condition of
// an item's or playlist's rules ("Weather:Temp > 5", joined to the next by And or Or, with brackets), its copy, its
// text, its XML (how rules are saved and copied) and the filter string the player evaluates.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Daltemex.Presentation.Playlists
{
    public class LogicExpression : INotifyPropertyChanged
    {
        string _VariableA = string.Empty;
        string _VariableB = string.Empty;
        string _Evaluator = "=";
        string _ContinuationANDOR = string.Empty;
        string _VariableADataServerPath = string.Empty;
        string _VariableBDataServerPath = string.Empty;
        Guid _VariableADataServerGuid;
        Guid _VariableBDataServerGuid;
        int _OpenBrackets;
        int _ClosedBrackets;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The value tested: a metadata path ("Group:Field") or a data-server locator.</summary>
        public string VariableA { get { return _VariableA; } set { Set(ref _VariableA, value ?? string.Empty, "VariableA"); } }

        /// <summary>The value compared with: a literal ('text', a number, True/False) or a data-server locator.</summary>
        public string VariableB { get { return _VariableB; } set { Set(ref _VariableB, value ?? string.Empty, "VariableB"); } }

        /// <summary>The comparison: = != &gt; &gt;= &lt; &lt;= .. (contains) !.. (does not contain).</summary>
        public string Evaluator { get { return _Evaluator; } set { Set(ref _Evaluator, value ?? string.Empty, "Evaluator"); } }

        /// <summary>How this condition joins the next one: And, Or or nothing (the last one).</summary>
        public string ContinuationANDOR { get { return _ContinuationANDOR; } set { Set(ref _ContinuationANDOR, value ?? string.Empty, "ContinuationANDOR"); } }

        public string VariableADataServerPath { get { return _VariableADataServerPath; } set { Set(ref _VariableADataServerPath, value ?? string.Empty, "VariableADataServerPath"); } }

        public string VariableBDataServerPath { get { return _VariableBDataServerPath; } set { Set(ref _VariableBDataServerPath, value ?? string.Empty, "VariableBDataServerPath"); } }

        public Guid VariableADataServerGuid { get { return _VariableADataServerGuid; } set { Set(ref _VariableADataServerGuid, value, "VariableADataServerGuid"); } }

        public Guid VariableBDataServerGuid { get { return _VariableBDataServerGuid; } set { Set(ref _VariableBDataServerGuid, value, "VariableBDataServerGuid"); } }

        public int OpenBrackets { get { return _OpenBrackets; } set { Set(ref _OpenBrackets, value, "OpenBrackets"); } }

        public int ClosedBrackets { get { return _ClosedBrackets; } set { Set(ref _ClosedBrackets, value, "ClosedBrackets"); } }

        public LogicExpression GetCopy()
        {
            return (LogicExpression)MemberwiseClone();
        }

        /// <summary>The condition as the builder shows it ("( Weather:Temp &gt; 5 ) And"); empty for a blank row.</summary>
        public override string ToString()
        {
            if (string.IsNullOrEmpty(VariableA) && OpenBrackets == 0 && ClosedBrackets == 0)
                return string.Empty;
            var parts = new List<string>();
            if (OpenBrackets > 0)
                parts.Add(new string('(', OpenBrackets));
            parts.Add(VariableA);
            if (!string.IsNullOrEmpty(Evaluator))
                parts.Add(Evaluator);
            if (!string.IsNullOrEmpty(VariableB))
                parts.Add(VariableB);
            if (ClosedBrackets > 0)
                parts.Add(new string(')', ClosedBrackets));
            if (!string.IsNullOrEmpty(ContinuationANDOR))
                parts.Add(ContinuationANDOR);
            return string.Join(" ", parts.Where(p => !string.IsNullOrEmpty(p)));
        }

        void Set<T>(ref T field, T value, string name)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return;
            field = value;
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>Rules as text, as XML and as the filter the player evaluates.</summary>
    public static class LogicExpressionHelper
    {
        const string ExpressionElementName = "Expression";

        static readonly Dictionary<string, string> _Comparers = new Dictionary<string, string>
        {
            { "=", "Equals" },
            { "!=", "Does Not Equal" },
            { ">", "Greater Than" },
            { ">=", "Greater Than Or Equal To" },
            { "<", "Less Than" },
            { "<=", "Less Than Or Equal To" },
            { "..", "Contains" },
            { "!..", "Does Not Contain" },
        };

        /// <summary>The name of a comparison shown to the user ("&gt;=": Greater Than Or Equal To); unknown ones as they are.</summary>
        public static string ComparerString(string comparer)
        {
            string text;
            return comparer != null && _Comparers.TryGetValue(comparer, out text) ? text : comparer;
        }

        /// <summary>The rules as one line of text (empty when there are none, or only blank rows).</summary>
        public static string ToString(IEnumerable<LogicExpression> expressions)
        {
            if (expressions == null)
                return string.Empty;
            return string.Join(" ", expressions.Select(e => e.ToString()).Where(s => s.Length > 0));
        }

        /// <summary>The rules as an element named rootName holding one Expression element per rule.</summary>
        public static XElement ToXML(string rootName, IEnumerable<LogicExpression> expressions)
        {
            var root = new XElement(rootName);
            if (expressions == null)
                return root;
            foreach (var expression in expressions)
            {
                var element = new XElement(ExpressionElementName,
                    new XAttribute("VariableA", expression.VariableA),
                    new XAttribute("Evaluator", expression.Evaluator),
                    new XAttribute("VariableB", expression.VariableB),
                    new XAttribute("Continuation", expression.ContinuationANDOR),
                    new XAttribute("OpenBrackets", expression.OpenBrackets),
                    new XAttribute("ClosedBrackets", expression.ClosedBrackets));
                if (!string.IsNullOrEmpty(expression.VariableADataServerPath))
                    element.Add(new XAttribute("VariableADataServerPath", expression.VariableADataServerPath),
                        new XAttribute("VariableADataServerGuid", expression.VariableADataServerGuid));
                if (!string.IsNullOrEmpty(expression.VariableBDataServerPath))
                    element.Add(new XAttribute("VariableBDataServerPath", expression.VariableBDataServerPath),
                        new XAttribute("VariableBDataServerGuid", expression.VariableBDataServerGuid));
                root.Add(element);
            }
            return root;
        }

        /// <summary>Reads what ToXML wrote (the root's name does not matter); null for no text. Malformed XML throws.</summary>
        public static ObservableCollection<LogicExpression> FromXML(string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return null;
            return FromXML(XElement.Parse(xml));
        }

        public static ObservableCollection<LogicExpression> FromXML(XElement root)
        {
            var expressions = new ObservableCollection<LogicExpression>();
            if (root == null)
                return expressions;
            foreach (var element in root.Elements(ExpressionElementName))
            {
                expressions.Add(new LogicExpression
                {
                    VariableA = (string)element.Attribute("VariableA"),
                    Evaluator = (string)element.Attribute("Evaluator") ?? "=",
                    VariableB = (string)element.Attribute("VariableB"),
                    ContinuationANDOR = (string)element.Attribute("Continuation"),
                    OpenBrackets = (int?)element.Attribute("OpenBrackets") ?? 0,
                    ClosedBrackets = (int?)element.Attribute("ClosedBrackets") ?? 0,
                    VariableADataServerPath = (string)element.Attribute("VariableADataServerPath"),
                    VariableADataServerGuid = (Guid?)element.Attribute("VariableADataServerGuid") ?? Guid.Empty,
                    VariableBDataServerPath = (string)element.Attribute("VariableBDataServerPath"),
                    VariableBDataServerGuid = (Guid?)element.Attribute("VariableBDataServerGuid") ?? Guid.Empty,
                });
            }
            return expressions;
        }

        /// <summary>
        /// The rules as the filter the player evaluates: values tested in square brackets ([Weather:Temp]), literals as
        /// they are, data-server values in square brackets, And/Or (in any case) as AND/OR, e.g.
        /// "([Weather:Temp] &gt; 5) AND [DayOfTheWeek] = 1". Blank rows are left out.
        /// </summary>
        public static string AsLogicFilter(this IEnumerable<LogicExpression> expressions)
        {
            if (expressions == null)
                return string.Empty;
            var filter = new StringBuilder();
            string pendingJoin = null;
            foreach (var expression in expressions)
            {
                if (expression.ToString().Length == 0)
                    continue;
                if (filter.Length > 0)
                    filter.Append(' ').Append(pendingJoin == null ? string.Empty : pendingJoin + " ");
                filter.Append('(', expression.OpenBrackets);
                if (!string.IsNullOrEmpty(expression.VariableA))
                {
                    filter.Append('[').Append(expression.VariableA).Append(']');
                    if (!string.IsNullOrEmpty(expression.Evaluator))
                        filter.Append(' ').Append(expression.Evaluator).Append(' ').Append(Operand(expression));
                }
                filter.Append(')', expression.ClosedBrackets);
                pendingJoin = Join(expression.ContinuationANDOR);
            }
            return filter.ToString();
        }

        static string Operand(LogicExpression expression)
        {
            var value = expression.VariableB;
            if (!string.IsNullOrEmpty(expression.VariableBDataServerPath))
                return "[" + value + "]";
            double number;
            if (value.StartsWith("'", StringComparison.Ordinal) || value.StartsWith("\"", StringComparison.Ordinal)
                || double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
                || string.Equals(value, "True", StringComparison.OrdinalIgnoreCase) || string.Equals(value, "False", StringComparison.OrdinalIgnoreCase))
                return value;
            // Another metadata field chosen as the value.
            return value.Length == 0 ? value : "[" + value + "]";
        }

        static string Join(string continuation)
        {
            if (string.Equals(continuation, "and", StringComparison.OrdinalIgnoreCase))
                return "AND";
            if (string.Equals(continuation, "or", StringComparison.OrdinalIgnoreCase))
                return "OR";
            return null;
        }
    }
}
