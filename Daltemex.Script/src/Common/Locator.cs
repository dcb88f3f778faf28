/*
 * Wraps a path string in which '!' and '|' act as separators. Name is the part after the last
 * separator and ParentPath the part before it, with '!' taking precedence over '|'. Locators
 * convert implicitly to and from strings, and they compare, order and hash by their path text. The
 * pattern constants match cell references like "B12" and ranges like "A1:C3", with at most three
 * row digits.
 */
namespace Daltemex.Script.Common
{
    public class Locator
    {
        public const string CellPattern = @"[A-Z]{1,2}\d{1,3}";
        public const string CellPatternWithCapture = @"(?<Column>[A-Z]{1,2})(?<Row>\d{1,3})";
        public const string CellRangePattern = @"[A-Z]{1,2}\d{1,3}:[A-Z]{1,2}\d{1,3}";
        public const string CellRangePatternWithCapture = @"(?<StartCell>[A-Z]{1,2}\d{1,3}):(?<EndCell>[A-Z]{1,2}\d{1,3})";

        public Locator(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        /// <summary>
        /// Example: "a|b!C3" gives "a|b" because the last '!' is tried first, and "a|b" gives "a".
        /// A '!' at index 0 yields an empty parent. A '|' at index 0 is not treated as a separator,
        /// since the test is index &gt; 0. A path with no separator also gives an empty string.
        /// </summary>
        public string ParentPath
        {
            get
            {
                var index = Path.LastIndexOf('!');
                if (index > -1)
                {
                    return Path.Substring(0, index);
                }

                index = Path.LastIndexOf('|');
                if (index > 0)
                {
                    return Path.Substring(0, index);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Uses the implicit string-to-Locator conversion, so a path with no separator yields a
        /// Locator with an empty path rather than null.
        /// </summary>
        public Locator Parent
        {
            get
            {
                return ParentPath;
            }
        }

        /// <summary>
        /// Uses the same precedence as ParentPath: "a|b!C3" gives "C3" and "a|b" gives "b". A path
        /// with no separator, or whose only '|' is at index 0, gives an empty string.
        /// </summary>
        public string Name
        {
            get
            {
                var index = Path.LastIndexOf('!');
                if (index > -1)
                {
                    var offset = index + 1;
                    return Path.Substring(offset, Path.Length - offset);
                }

                index = Path.LastIndexOf('|');
                if (index > 0)
                {
                    var offset = index + 1;
                    return Path.Substring(offset, Path.Length - offset);
                }

                return string.Empty;
            }
        }

        /// <summary>
        /// Converting a null Locator throws NullReferenceException, because Path is read directly.
        /// </summary>
        public static implicit operator string(Locator location)
        {
            return location.Path;
        }

        /// <summary>
        /// A null string gives a Locator whose Path is null, not a null Locator.
        /// </summary>
        public static implicit operator Locator(string location)
        {
            return new Locator(location);
        }

        public override string ToString()
        {
            return Path;
        }

        public static bool operator <(Locator loc1, Locator loc2)
        {
            return Comparison(loc1, loc2) < 0;
        }

        public static bool operator >(Locator loc1, Locator loc2)
        {
            return Comparison(loc1, loc2) > 0;
        }

        /// <summary>
        /// Goes through Comparison, so two null references are equal and a non-null Locator never
        /// equals null.
        /// </summary>
        public static bool operator ==(Locator loc1, Locator loc2)
        {
            return Comparison(loc1, loc2) == 0;
        }

        public static bool operator !=(Locator loc1, Locator loc2)
        {
            return !(Comparison(loc1, loc2) == 0);
        }

        /// <summary>
        /// Hashes with the same culture-sensitive comparison that Equals uses, so equal Locators
        /// hash alike in dictionaries.
        /// </summary>
        public override int GetHashCode()
        {
            return Path == null ? 0 : System.StringComparer.CurrentCulture.GetHashCode(Path);
        }

        /// <summary>
        /// Only Locator objects can be equal; a plain string with the same path returns false, even
        /// though a string converts implicitly.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (!(obj is Locator))
            {
                return false;
            }
            return this == ((Locator)obj);
        }

        

        public static bool operator <=(Locator loc1, Locator loc2)
        {
            return Comparison(loc1, loc2) <= 0;
        }

        public static bool operator >=(Locator loc1, Locator loc2)
        {
            return Comparison(loc1, loc2) >= 0;
        }

        /// <summary>
        /// Orders null before any Locator, then compares paths with string.Compare. That comparison
        /// is culture-sensitive and case-sensitive, so two paths can be equal here without being
        /// equal ordinally.
        /// </summary>
        public static int Comparison(Locator loc1, Locator loc2)
        {
            if (ReferenceEquals(loc1, null) && ReferenceEquals(loc2, null))
            {
                return 0;
            }

            if (ReferenceEquals(loc1, null))
            {
                return -1;
            }

            if (ReferenceEquals(loc2, null))
            {
                return 1;
            }
            
            return string.Compare(loc1.Path, loc2.Path);
        }
    }
}
