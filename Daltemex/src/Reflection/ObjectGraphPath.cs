/*
 * Validates and walks dotted property paths such as Order.Lines[2].Price over an object graph
 * using reflection. Each segment is a property name starting with a letter, optionally followed by
 * one bracketed integer index. The regex constants define that grammar, and each public parser
 * checks its input against them before reading the named groups. TryGetObjectAtPath splits the
 * path, reads each public instance property in turn and, for an indexed segment, applies an int
 * Item indexer to that property's value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;

namespace Daltemex.Reflection
{
    // ******** Public API ********
    public static class ObjectGraphPath
    {
        // Test for both properties and indexers '[\d+] but not the preceding '[.]' just the indexer part.
        public const string IndexerPatternPart = @"[[](?<Index>\d+)[]]";

        // PropertyName followed optionally by an indexer group. The group is optional so we can keep the same group names.
        public const string PropertyPatternPart = @"(?<PropertyName>[A-Za-z][A-Za-z0-9_]*)(?<Indexer>[[](?<Index>\d+)[]])?";

        // A property pattern begginging with the property name and either another indexer ('[\s+]'), a property name
        // followed by the indexer or just the property name.
        public const string PropertyPattern = @"^(?<PropertyName>[A-Za-z][A-Za-z0-9_]*)(?<Indexer>[[](?<Index>\d+)[]])?$";

        // Unlike the property pattern a path can be [empty].[PropertyName] or [empty].[Indexer].[Property].
        public const string PathPattern =
            @"^(?<PropertyName>[A-Za-z][A-Za-z0-9_]*)(?<Indexer>[[](?<Index>\d+)[]])?(?:[.](?<PropertyName>[A-Za-z][A-Za-z0-9_]*)(?<Indexer>[[](?<Index>\d+)[]])?)*$";

        /// <summary>
        /// Regex.IsMatch throws on a null path rather than returning false, and an empty string
        /// fails because the pattern needs at least one name.
        /// </summary>
        public static bool IsValidObjectGraphPath(string path)
        {
            return Regex.IsMatch(path, PathPattern);
        }

        public static bool IsValidProperty(string property)
        {
            return Regex.IsMatch(property, PropertyPattern);
        }

        /// <summary>
        /// The Indexer group is optional in the pattern, so Lines matches with an empty group and
        /// returns false, while Lines[2] returns true.
        /// </summary>
        public static bool HasIndexer(string property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            TestProperty(property);
            var match = Regex.Match(property, PropertyPattern);
            return match.Groups["Indexer"].Length > 0;
        }

        public static int GetIndexerIndex(string property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            TestProperty(property);
            if (!HasIndexer(property))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "The property '{0}' does not have an indexer.", property), "property");

            var match = Regex.Match(property, PropertyPattern);
            var valueString = match.Groups["Index"].Value;

            int value = 0;
            // The pattern accepts any run of digits, so an index too large for int, such as
            // Items[99999999999], passes validation but fails here.
            if (!int.TryParse(valueString, out value))
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "Could not parse index '{0}' from property '{1}'.", valueString, property), "property");

            return value;
        }

        public static string GetPropertyName(string property)
        {
            if (property == null)
                throw new ArgumentNullException("property");

            // Passing TestProperty means the pattern matched, so the name group holds at least one
            // letter.
            TestProperty(property);
            var match = Regex.Match(property, PropertyPattern);
            var propertyName = match.Groups["PropertyName"].Value;

            if (propertyName.Length == 0)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                    "Could not parse property name from property '{0}'.", property));

            return propertyName;
        }

        /// <summary>
        /// Splitting on dots is valid only after TestPath, since names and indexes contain no dots;
        /// Order.Lines[2].Price yields Order, Lines[2] and Price.
        /// </summary>
        public static string[] Split(string path)
        {
            if (path == null)
                throw new ArgumentNullException("path");

            TestPath(path);
            return path.Split('.');
        }

        /// <summary>
        /// Each element is validated but the joined result is not re-checked, and an empty sequence
        /// returns an empty string, which IsValidObjectGraphPath rejects.
        /// </summary>
        public static string Join(IEnumerable<string> properties)
        {
            if (properties == null)
                throw new ArgumentNullException("properties");

            var builder = new StringBuilder();
            var first = true;
            foreach (var property in properties)
            {
                if (!IsValidProperty(property))
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture,
                        "The property '{0}' is invalid.", property), "properties");

                if (!first)
                    builder.Append(".");
                else
                    first = false;

                builder.Append(property);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns false when an intermediate value is null, a named property is missing, or an
        /// indexed value has no int Item indexer. A null value reached at the last step still
        /// returns true with a null target. Exceptions thrown by a getter or by an out-of-range
        /// index are not caught.
        /// </summary>
        public static bool TryGetObjectAtPath(object parentObject, string path, out object target)
        {
            if (parentObject == null)
                throw new ArgumentNullException("parentObject");
            if (path == null)
                throw new ArgumentNullException("path");
            TestPath(path);

            var properties = Split(path);
            var current = parentObject;
            bool error = false;
            for (int index = 0; index < properties.Length; index++)
            {
                var fullPropertyName = properties[index];
                var propertyName = GetPropertyName(fullPropertyName);

                // Get the property info from our current object.
                if (current == null)
                {
                    error = true; break;
                }
                // The lookup uses the runtime type, so a property declared only on a derived type
                // is found even when the holder was declared as its base.
                var propertyInfo = current.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (propertyInfo == null)
                {
                    error = true; break;
                }

                // Set our current object to be this property info.
                current = propertyInfo.GetValue(current, null);

                // Test for an indexer so we can skip this step if there isn't one.
                if (HasIndexer(fullPropertyName))
                {
                    var parameters = (object[]) null;
                    // For Lines[2], Lines has already been read above, and the item at index 2 is
                    // now taken from the value it returned.
                    var indexerIndex = GetIndexerIndex(fullPropertyName);
                    parameters = new object[] {indexerIndex};

                    // We also need to use a different mechanism to determine the PropertyInfo in the
                    // case of an indexer.
                    propertyInfo = current == null ? null : GetInt32IndexerProperty(current);
                    if (propertyInfo == null)
                    {
                        error = true; break;
                    }

                    // Move our current object forward by getting the item at the index.
                    current = propertyInfo.GetValue(current, parameters);
                }
            }

            if (error)
            {
                target = null;
                return false;
            }

            target = current;
            return true;
        }        

        // ******** Private API ********

        private static PropertyInfo GetInt32IndexerProperty(object parent)
        {
            // Only a public instance property named Item with exactly one int parameter qualifies,
            // which is how C# indexers such as the one on List<T> appear to reflection; types
            // without one, such as arrays, make the walk fail.
            var property = parent.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(pi =>
                {
                    if (pi.Name != "Item") return false;
                    var parameters = pi.GetIndexParameters();
                    if (parameters.Length != 1) return false;
                    if (parameters[0].ParameterType != typeof (int)) return false;
                    return true;
                })
                .FirstOrDefault();

            return property;
        }

        /// <summary>
        /// TestPath and TestProperty throw ArgumentException without a parameter name, unlike the
        /// public methods' own null checks.
        /// </summary>
        private static void TestPath(string path)
        {
            if (!IsValidObjectGraphPath(path))
            {
                var message = string.Format("The path '{0}' is not valid.", path);
                throw new ArgumentException(message);
            }
        }

        private static void TestProperty(string property)
        {
            if (!IsValidProperty(property))
            {
                var message = string.Format("The property '{0}' is not valid.", property);
                throw new ArgumentException(message);
            }
        }
    }
}
