/*
 * Lookup helpers for dictionaries and LINQ to XML that tolerate missing data. Each XElement method
 * accepts a null element and returns null, false or an empty sequence, or does nothing, instead of
 * throwing, so callers can chain lookups through absent elements. The two selector-based methods
 * also swallow any exception from the conversion and fall back to the type's default.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Daltemex.ErrorHandling.IReport
{
    internal static class Extensions
    {
        internal static TOutput GetValueOrDefault<TKey, TVal, TOutput>(
            this IDictionary<TKey, TVal> dict, TKey key, Func<TVal, TOutput> selector)
        {
            TVal value;
            if (dict.TryGetValue(key, out value))
            {
                try
                {
                    // An exception from the selector is discarded, so a present but unconvertible
                    // value returns default(TOutput), the same as a missing key. For example,
                    // int.Parse on "abc" yields 0.
                    return selector(value);
                }
                catch { }
            }
            return default(TOutput);
        }

        internal static bool TryGetAttributeValue<TValue>(
            this XElement element, XName name, Func<string, TValue> selector, out TValue value)
        {
            if (element != null)
            {
                var att = element.Attribute(name);
                if (att != null)
                {
                    try
                    {
                        // The value comes from the selector only when it succeeds; a throw drops
                        // through to the default branch, which returns false.
                        value = selector(att.Value);
                        return true;
                    }
                    catch { }
                }
            }
            value = default(TValue);
            return false;
        }

        internal static XElement GetOrCreateElement(this XElement element, XName name)
        {
            if (element != null)
            {
                var found = element.Element(name);
                if (found == null)
                {
                    // A missing child is created and appended, so the result is non-null whenever
                    // element is non-null, and later calls find the same child.
                    found = new XElement(name);
                    element.Add(found);
                }
                return found;
            }
            return null;
        }

        internal static XElement GetElement(this XElement element, XName name)
        {
            if (element != null)
            {
                return element.Element(name);
            }
            return null;
        }

        internal static IEnumerable<XElement> GetElements(this XElement element, XName name)
        {
            if (element != null)
            {
                return element.Elements(name);
            }
            return Enumerable.Empty<XElement>();
        }

        internal static string GetAttributeValue(this XElement element, XName name)
        {
            if (element != null)
            {
                var attribute = element.Attribute(name);
                if (attribute != null)
                {
                    return attribute.Value;
                }
            }
            return null;
        }

        internal static void SetAttributeValueSafe(this XElement element, XName name, object value)
        {
            if (element != null)
            {
                var attribute = element.Attribute(name);
                if (attribute == null)
                {
                    // A new attribute receives the object and lets XAttribute format it, while an
                    // existing one is overwritten with value.ToString(). For a bool, the first
                    // write stores "true" and a later one stores "True".
                    element.Add(new XAttribute(name, value));
                }
                else
                {
                    attribute.Value = value.ToString();
                }
            }
        }
    }
}
