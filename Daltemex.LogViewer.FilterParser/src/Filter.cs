/*
 * Describes one log-viewer filter condition and decides whether a log entry meets it. A Filter is
 * built either empty or from one XML element whose attributes give the field, table, value type,
 * restriction and bounds; choice-type filters read their bounds from child elements instead. At
 * match time the log overload gets the text to compare in one of two ways: it reads a field out of
 * the entry's event or player metadata XML through the converter classes, or it takes one of a
 * fixed set of entry properties. It then hands that text to the string overload. That overload
 * parses bound and value according to Type and applies Restriction, turning any exception into a
 * non-match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Text;
using Daltemex.Common;
using System.Xml;

namespace Daltemex.LogViewer.FilterParser
{
    /// <summary>
    /// How many bound strings a filter holds: Single uses one, Range a lower and upper pair,
    /// Multiple a list of choices. RANGE has the same underlying value as Range, so either name
    /// gives the same member.
    /// </summary>
    public enum BoundTypeEnum
    {
        Single,
        Range,
        Multiple,
        // The name 077's filter line gives Range.
        RANGE = Range
    }

    /// <summary>
    /// Comparison a filter applies. GetEnumFromString maps Restriction text to these members by
    /// name, ignoring case, so renaming a member changes which XML strings are recognised.
    /// FitsFilter handles only some members for each type; the rest make most types return false,
    /// while the choice types let every value pass.
    /// </summary>
    public enum FilterEvaluateEnum
    {
        IsEqual = 0,
        DoesNotEqual = 1,
        IsGreaterThan = 2,
        IsGreatThanOrEqual = 3,
        IsLessThan = 4,
        IsLessThanOrEqual = 5,
        Contains = 6,
        Is = 7,
        IsNot = 8,
        DoesNotContain = 9,
        StartsWith = 10,
        EndsWith = 11,
        IsInRange = 12,
        IsIn = 13,
    }


    public class Filter
    {
        public string Field { get; set; }
        public string Type { get; set; }
        public FilterEvaluateEnum Restriction { get; set; }
        public BoundTypeEnum BoundType { get; set; }
        /// <summary>
        /// Bound strings in order: index 0 is the lower or only bound, index 1 the upper bound for
        /// IsInRange, and for choice types each entry is one allowed item.
        /// </summary>
        public List<string> Bounds { get; set; }
        public string Table { get; set; }
        /// <summary>
        /// Holds FullName when present, otherwise Field; FitsFilter does not read it.
        /// </summary>
        public string FField { get; set; }//field from uploaded xml
        public String FullName { get; set; }

        /// <summary>
        /// Defaults describe a single-bound Is filter with an empty bound list; string properties
        /// start empty rather than null, so comparisons on them do not throw.
        /// </summary>
        public Filter()
        {
            this.Field = string.Empty;
            this.FField = string.Empty;
            this.Type = string.Empty;
            this.Table = string.Empty;
            this.FullName = string.Empty;
            this.Restriction = FilterEvaluateEnum.Is;
            this.BoundType = BoundTypeEnum.Single;
            this.Bounds = new List<string>();
        }

        /// <summary>
        /// Field, Restriction, Type and Table attributes must exist: a missing one makes the
        /// indexer return null and the .Value access throw, which FilterXMLParser.TryLoad catches.
        /// Restriction text goes through GetEnumFromString, so an unknown name becomes Is.
        /// </summary>
        public Filter(XmlNode node)
        {
            Bounds = new List<string>();
            // Only element nodes carry attributes; for a node without them, such as a comment,
            // only Bounds is set and the other properties stay null.
            if (node.Attributes != null)
            {
                Field = node.Attributes["Field"].Value;
                // FField is set from the FullName attribute, falling back to Field when it is
                // missing.
                FField = node.Attributes["FullName"] != null ? node.Attributes["FullName"].Value : Field;
                Restriction = GetEnumFromString(node.Attributes["Restriction"].Value, FilterEvaluateEnum.Is);
                Type = node.Attributes["Type"].Value;
                Table = node.Attributes["Table"].Value;
                // Reading FullName throws when the attribute is absent, and the catch falls back
                // to Field.
                try
                {
                    FullName = node.Attributes["FullName"].Value;
                }
                catch
                {
                    FullName = Field;
                }

                // BoundType follows the restriction here; the choice branch below overrides it
                // with Multiple.
                if (Restriction == FilterEvaluateEnum.IsInRange)
                {
                    BoundType = BoundTypeEnum.Range;
                }
                else
                {
                    BoundType = BoundTypeEnum.Single;
                }

                // Type is compared lower-cased, so the XML may use any casing. Each scalar type
                // reads LowerBounds and, only for IsInRange, UpperBounds, so a range filter
                // without UpperBounds fails to load.
                switch (Type.ToLower())
                {
                    case "date":
                    case "time":
                    case "datetime":
                        Bounds.Add(node.Attributes["LowerBounds"].Value);
                        if (Restriction == FilterEvaluateEnum.IsInRange)
                        {
                            Bounds.Add(node.Attributes["UpperBounds"].Value);
                        }
                        break;

                    case "timespan":
                        Bounds.Add(node.Attributes["LowerBounds"].Value);
                        if (Restriction == FilterEvaluateEnum.IsInRange)
                        {
                            Bounds.Add(node.Attributes["UpperBounds"].Value);
                        }
                        break;

                    case "double":
                    case "decimal":
                    case "integer":
                        Bounds.Add(node.Attributes["LowerBounds"].Value);
                        if (Restriction == FilterEvaluateEnum.IsInRange)
                        {
                            Bounds.Add(node.Attributes["UpperBounds"].Value);
                        }
                        break;

                    case "disksize":
                    case "long":
                        Bounds.Add(node.Attributes["LowerBounds"].Value);
                        if (Restriction == FilterEvaluateEnum.IsInRange)
                        {
                            Bounds.Add(node.Attributes["UpperBounds"].Value);
                        }
                        break;

                    // Boolean and enum filters never read UpperBounds, even for IsInRange, so they
                    // keep a single bound.
                    case "bool":
                    case "boolean":
                    case "enum":
                        Bounds.Add(node.Attributes["LowerBounds"].Value);
                        break;
                    case "chooser":
                    case "choice":
                        BoundType = BoundTypeEnum.Multiple;
                        // Each child node's InnerText becomes one allowed choice, in document
                        // order; duplicates are kept.
                        foreach (XmlNode childNode in node.ChildNodes)
                        {
                            Bounds.Add(childNode.InnerText);
                        }
                        break;

                    // Unknown types, including plain text, take a single LowerBounds even when the
                    // restriction is IsInRange.
                    default:
                        Bounds.Add(node.Attributes["LowerBounds"].Value);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the appropriate validation for filtering against the Sender objet
        /// </summary>
        /// <param name="log"></param>
        /// <returns></returns>
        public bool FitsFilter(LogListStructure log)
        {
            // Entries whose LogType is empty or Sender pass every filter without Field being read.
            if (log.LogType == "" || log.LogType == "Sender")
            {
                return true;
            }

            string value = string.Empty;
            // New converter instances are made per call, and each parses the entry's XML text
            // again for every filter checked.
            MetadataToString eventConverter = new MetadataToString();
            PlayerMetadataToString playerConverter = new PlayerMetadataToString();
            
            // Table selects the source: PlayerMetadata looks up a Metadata child whose Name
            // attribute equals Field, Event looks up a Log child element named Field, and any
            // other table reads an entry property.
            if (Table == "PlayerMetadata")
            {
                value = playerConverter.Convert(log.PlayerMetadataText, typeof(string), Field, null) as string;
                if (value == null)
                {
                    return false;
                }
            }
            else if (Table == "Event")
            {
                // MetadataToString returns null when the XML has no such element, so an absent
                // event field makes the filter fail rather than compare an empty string.
                value = eventConverter.Convert(log.EventText, typeof(string), Field, null) as string;
                if (value == null)
                {
                    return false;
                }
            }
            else
            {
                // Field names with and without the Sender. prefix map to the same property. An
                // unlisted Field leaves value empty, and that empty string is then compared.
                switch (Field)
                {
                    case "IncidentDateTime":
                        value = log.IncidentDateTime;
                        break;
                    case "LogType":
                        value = log.LogType;
                        break;
                    case "ReceivedIncidentDateTime":
                        value = log.ReceivedIncidentDateTime;
                        break;
                    case "Sender.LoggedUser":
                    case "LoggedUser":
                        value = log.Sender.LoggedUser;
                        break;
                    case "Sender.FriendlyName":
                    case "FriendlyName":
                        value = log.Sender.FriendlyName;
                        break;
                    case "Sender.Forest":
                    case "Forest":
                        value = log.Sender.Forest;
                        break;
                    case "Sender.Domain":
                    case "Domain":
                        value = log.Sender.Domain;
                        break;
                    case "Sender.ComputerAlias":
                    case "ComputerAlias":
                        value = log.Sender.ComputerAlias;
                        break;
                    case "Sender.ApplicationType":
                    case "ApplicationType":
                        value = log.Sender.ApplicationType;
                        break;
                }
            }
            return FitsFilter(value);
        }

        /// <summary>
        /// Returns whether or not the given value fits within this Filter.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public bool FitsFilter(string value)
        {
            DateTime t1, t2, tU;
            TimeSpan ts1, ts2, tsV;
            double d1, d2, dV;
            int i1, i2, iV;
            UInt64 l1, l2, lV;

            // Any exception, such as a missing Bounds[1], a null value reaching Split, or a
            // Substring past the end, is caught below and yields false.
            try
            {
                // For timespan, the numeric types and the choice types, a bound that does not
                // parse, or a restriction that only breaks out of its case, reaches the final
                // return true; the other types return from inside their case.
                switch (Type.ToLower())
                {
                    case "time":
                        // Bound and value must both match HH:mm:ss exactly, or the filter does not
                        // match. Comparisons keep the bound on the left, so IsGreaterThan means
                        // bound < value: bound 08:00:00 with value 09:30:00 matches.
                        if (DateTime.TryParseExact(this.Bounds[0], "HH:mm:ss", null, DateTimeStyles.None, out t1) && DateTime.TryParseExact(value, "HH:mm:ss", null, DateTimeStyles.None, out t2))
                        {
                            switch (this.Restriction)
                            {
                                case FilterEvaluateEnum.IsGreaterThan:
                                    return t1 < t2;
                                case FilterEvaluateEnum.IsLessThan:
                                    return t1 > t2;
                                case FilterEvaluateEnum.Is:
                                    return t1 == t2;
                                case FilterEvaluateEnum.IsNot:
                                    return t1 != t2;
                                // The range is inclusive at both ends, with Bounds[1] as the upper
                                // limit.
                                case FilterEvaluateEnum.IsInRange:
                                    if (DateTime.TryParseExact(this.Bounds[1], "HH:mm:ss", null, DateTimeStyles.None, out tU))
                                    {
                                        return (t2 >= t1 && t2 <= tU);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                default:
                                    return false;
                            }
                        }
                        return false;
                    case "date":
                        // Only the bound must be in yyyy-MM-dd form. The value may also be in any
                        // form DateTime.TryParse accepts under the current culture. Only date
                        // parts are compared, so a value with a time of day still equals its date.
                        if (DateTime.TryParseExact(this.Bounds[0], "yyyy-MM-dd", null, DateTimeStyles.None, out t1))
                        {
                            if (DateTime.TryParseExact(value, "yyyy-MM-dd", null, DateTimeStyles.None, out t2) || DateTime.TryParse(value, out t2))
                            {
                                switch (this.Restriction)
                                {
                                    case FilterEvaluateEnum.Is:
                                        return t1.Date == t2.Date;
                                    case FilterEvaluateEnum.IsNot:
                                        return t1.Date != t2.Date;
                                    case FilterEvaluateEnum.IsGreaterThan:
                                        return t1.Date < t2.Date;
                                    case FilterEvaluateEnum.IsLessThan:
                                        return t1.Date > t2.Date;
                                    case FilterEvaluateEnum.IsInRange:
                                        if (DateTime.TryParseExact(this.Bounds[1], "yyyy-MM-dd", null, DateTimeStyles.None, out tU))
                                        {
                                            return (t2.Date >= t1.Date && t2.Date <= tU.Date);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    default:
                                        return false;
                                }
                            }
                        }
                        return false;
                    case "datetime":
                        // Both strings must be in yyyy-MM-dd HH:mm:ss form and are compared to the
                        // second; a value in any other form does not match.
                        if (DateTime.TryParseExact(this.Bounds[0], "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out t1) && DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out t2))
                        {
                            switch (this.Restriction)
                            {
                                case FilterEvaluateEnum.Is:
                                    return t1 == t2;
                                case FilterEvaluateEnum.IsNot:
                                    return t1 != t2;
                                case FilterEvaluateEnum.IsGreaterThan:
                                    return t1 < t2;
                                case FilterEvaluateEnum.IsLessThan:
                                    return t1 > t2;
                                case FilterEvaluateEnum.IsInRange:
                                    if (DateTime.TryParseExact(this.Bounds[1], "yyyy-MM-dd HH:mm:ss", null, DateTimeStyles.None, out tU))
                                    {
                                        return (t2 >= t1 && t2 <= tU);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                default:
                                    return false;
                            }
                        }
                        return false;
                    case "timespan":
                        // A value that is not a TimeSpan counts as zero, so with Is and bound
                        // 00:00:00 an unparseable value matches.
                        if (!TimeSpan.TryParse(value, out ts1))
                        {
                            ts1 = new TimeSpan(0, 0, 0);
                        }
                        if (TimeSpan.TryParse(this.Bounds[0], out ts2))
                        {
                            switch (this.Restriction)
                            {
                                case FilterEvaluateEnum.Is:
                                    return ts2 == ts1;
                                case FilterEvaluateEnum.IsNot:
                                    return ts2 != ts1;
                                case FilterEvaluateEnum.IsGreaterThan:
                                    return ts2 < ts1;
                                case FilterEvaluateEnum.IsLessThan:
                                    return ts2 > ts1;
                                case FilterEvaluateEnum.IsInRange:
                                    if (TimeSpan.TryParse(this.Bounds[1], out tsV))
                                    {
                                        return (ts1 >= ts2 && ts1 <= tsV);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                default:
                                    return false;
                            }
                        }
                        break;
                    case "double":
                    case "decimal":
                        // Unparseable values count as 0, as for timespan. double.TryParse uses the
                        // current culture, so the decimal separator expected in both bound and
                        // value depends on it.
                        if (!double.TryParse(value, out d1))
                        {
                            d1 = 0;
                        }
                        if (double.TryParse(this.Bounds[0], out d2))
                        {
                            switch (this.Restriction)
                            {
                                case FilterEvaluateEnum.Is:
                                    return d2 == d1;
                                case FilterEvaluateEnum.IsNot:
                                    return d2 != d1;
                                case FilterEvaluateEnum.IsGreaterThan:
                                    return d2 < d1;
                                case FilterEvaluateEnum.IsLessThan:
                                    return d2 > d1;
                                case FilterEvaluateEnum.IsInRange:
                                    if (double.TryParse(this.Bounds[1], out dV))
                                    {
                                        return (d1 >= d2 && d1 <= dV);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                default:
                                    return false;
                            }
                        }
                        break;
                    case "integer":

                        // Unlike the other numeric types, these cases return false on failure and
                        // break on success, which reaches return true. For bound 10, value abc
                        // becomes 0; IsLessThan then checks 10 <= 0, which is false, so it breaks
                        // and the filter matches.
                        if (!int.TryParse(value, out i1))
                        {
                            i1 = 0;
                        }
                        if (int.TryParse(this.Bounds[0], out i2))
                        {
                            switch (this.Restriction)
                            {
                                case FilterEvaluateEnum.Is:
                                    return i2 == i1;
                                case FilterEvaluateEnum.IsNot:
                                    return i2 != i1;
                                case FilterEvaluateEnum.IsGreaterThan:
                                    if (i2 >= i1)
                                    {
                                        return false;
                                    }
                                    break;
                                case FilterEvaluateEnum.IsLessThan:
                                    if (i2 <= i1)
                                    {
                                        return false;
                                    }
                                    break;
                                case FilterEvaluateEnum.IsInRange:
                                    if (int.TryParse(this.Bounds[1], out iV))
                                    {
                                        if (!(i1 >= i2 && i1 <= iV))
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                    break;
                                default:
                                    return false;
                            }
                        }
                        break;
                    case "disksize":
                    case "long":
                        // ulong parsing rejects negative numbers and text, and such a value
                        // becomes 0; a negative bound fails to parse and so reaches return true.
                        if (!ulong.TryParse(value, out l1))
                        {
                            l1 = 0;
                        }
                        if (ulong.TryParse(this.Bounds[0], out l2))
                        {
                            switch (this.Restriction)
                            {
                                case FilterEvaluateEnum.Is:
                                    return l2 == l1;
                                case FilterEvaluateEnum.IsNot:
                                    return l2 != l1;
                                case FilterEvaluateEnum.IsGreaterThan:
                                    return l2 < l1;
                                case FilterEvaluateEnum.IsLessThan:
                                    return l2 > l1;
                                case FilterEvaluateEnum.IsInRange:
                                    if (ulong.TryParse(this.Bounds[1], out lV))
                                    {
                                        return (l1 >= l2 && l1 <= lV);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                default:
                                    return false;
                            }
                        }
                        break;
                    case "boolean":
                    case "bool":
                    case "enum":
                        // A bound of false matches any value other than true, including empty
                        // text, so Is false accepts a missing flag and IsNot false matches only
                        // true. Other bounds are compared ignoring case.
                        switch (this.Restriction)
                        {
                            case FilterEvaluateEnum.Is:
                                if (string.Compare(this.Bounds[0], "false", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    return (!(string.Compare("true", value, StringComparison.OrdinalIgnoreCase) == 0));
                                }
                                else
                                {
                                    return (string.Compare(value, this.Bounds[0], StringComparison.OrdinalIgnoreCase) == 0);
                                }
                            case FilterEvaluateEnum.IsNot:
                                if (string.Compare(this.Bounds[0], "false", StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    return (string.Compare("true", value, StringComparison.OrdinalIgnoreCase) == 0);
                                }
                                else
                                {
                                    return (string.Compare(value, this.Bounds[0], StringComparison.OrdinalIgnoreCase) != 0);
                                }
                            default:
                                return false;
                        }
                    case "choice":
                    case "chooser":
                        // The value is split on commas without trimming, so an item matches only
                        // when it equals a bound apart from case: with bounds A and B, the value
                        // c,b matches, but c, b does not because its second item keeps a leading
                        // space.
                        List<string> metaItems = this.Bounds.ToList();
                        string[] strarry = value.Split(',');
                        List<string> strList = strarry.ToList();
                        bool bfound = strList.Any(i => metaItems.Contains(i, StringComparer.OrdinalIgnoreCase));
                        // Only Contains and DoesNotContain decide here; any other restriction
                        // breaks and returns true.
                        if (this.Restriction == FilterEvaluateEnum.Contains)
                        {
                            return bfound;
                        }
                        else if (this.Restriction == FilterEvaluateEnum.DoesNotContain)
                        {
                            return !bfound;
                        }
                        break;
                    default:

                        // The value is lower-cased once here, so the Contains, prefix and suffix
                        // tests lower-case only the bound.
                        if (value == null)
                        {
                            value = string.Empty;
                        }
                        value = value.ToLower();
                        switch (this.Restriction)
                        {
                            case FilterEvaluateEnum.Contains:
                                if (!value.Contains(this.Bounds[0].ToLower()))
                                {
                                    return false;
                                }
                                break;
                            case FilterEvaluateEnum.DoesNotContain:
                                if (value.Contains(this.Bounds[0].ToLower()))
                                {
                                    return false;
                                }
                                break;
                            case FilterEvaluateEnum.Is:
                                if (string.Compare(value, this.Bounds[0], StringComparison.OrdinalIgnoreCase) != 0)
                                {
                                    return false;
                                }
                                break;
                            case FilterEvaluateEnum.IsIn:
                                // IsIn reverses Contains: the filter matches when the value is a
                                // substring of Bounds[0], so with bound error,warning the value
                                // warn matches. An empty value never matches.
                                if (String.IsNullOrEmpty(value) || !this.Bounds[0].ToLower().Contains(value))
                                {
                                    return false;
                                }
                                break;
                            case FilterEvaluateEnum.IsNot:
                                if (string.Compare(value, this.Bounds[0], StringComparison.OrdinalIgnoreCase) == 0)
                                {
                                    return false;
                                }
                                break;
                            case FilterEvaluateEnum.StartsWith:
                                // A value shorter than the bound makes Substring throw, which the
                                // catch turns into false.
                                if (!(value.Substring(0, this.Bounds[0].Length) == this.Bounds[0].ToLower()))
                                {
                                    return false;
                                }
                                break;
                            case FilterEvaluateEnum.EndsWith:
                                // i is the number of characters before the suffix; a negative i
                                // means the value is shorter than the bound, and the filter fails
                                // before Substring is called.
                                int i = value.Length - this.Bounds[0].Length;
                                if ((i < 0) || (i > value.Length) || !(value.Substring(value.Length - this.Bounds[0].Length) == this.Bounds[0].ToLower()))
                                {
                                    return false;
                                }
                                break;
                            default:
                                return false;


                        }
                        break;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Trims value and compares it with each member name ignoring case, returning the first
        /// hit; null, empty or unknown text gives defaultValue. Only names are compared, so numeric
        /// text such as 2 is not accepted.
        /// </summary>
        public static FilterEvaluateEnum GetEnumFromString(string value, FilterEvaluateEnum defaultValue)
        {
            if (string.IsNullOrEmpty(value))
            {
                return defaultValue;
            }
            else
            {
                foreach (FilterEvaluateEnum enumVal in Enum.GetValues(typeof(FilterEvaluateEnum)))
                {
                    if (enumVal.ToString().ToLower().Equals(value.Trim().ToLower()))
                    {
                        return enumVal;
                    }
                }
                return defaultValue;
            }
        }
    }


}
