// Stand-in for a part of the DevComponents WPF controls library (not served by any registry), written
// from the callers in this suite: the helper extension methods the collection views call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace DevComponents.WPF.Controls
{
    internal static class Extensions
    {
        /// <summary>True when the sequence yields at least one item.</summary>
        public static bool HasItems(this IEnumerable items)
        {
            var enumerator = items.GetEnumerator();
            try
            {
                return enumerator.MoveNext();
            }
            finally
            {
                var disposable = enumerator as IDisposable;
                if (disposable != null)
                    disposable.Dispose();
            }
        }

        /// <summary>The item type of a sequence: T of IEnumerable&lt;T&gt;, else the type of its first item; null if unknown.</summary>
        public static Type MemberType(this IEnumerable items)
        {
            var generic = items.GetType().GetInterfaces().Concat(new[] { items.GetType() })
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IEnumerable<>));
            if (generic != null)
                return generic.GetGenericArguments()[0];
            var first = items.Cast<object>().FirstOrDefault(i => i != null);
            return first != null ? first.GetType() : null;
        }

        /// <summary>Makes the list hold the items of master in master's order.</summary>
        public static void SynchronizeWith(this IList list, IList master)
        {
            if (master == null)
            {
                list.Clear();
                return;
            }
            if (list.Count == master.Count && list.Cast<object>().SequenceEqual(master.Cast<object>()))
                return;
            list.Clear();
            foreach (var item in master)
                list.Add(item);
        }

        /// <summary>The value of the named property of the item, or null when it has none.</summary>
        public static object GetPropertyValue(this object item, string propertyName)
        {
            if (item == null || string.IsNullOrEmpty(propertyName))
                return null;
            var property = TypeDescriptor.GetProperties(item)[propertyName];
            return property != null ? property.GetValue(item) : null;
        }

        /// <summary>Moves the item to the new index (one Move notice on an ObservableCollection).</summary>
        public static void Move(this IList<object> list, object item, int newIndex)
        {
            var oldIndex = list.IndexOf(item);
            var observable = list as ObservableCollection<object>;
            if (observable != null)
            {
                observable.Move(oldIndex, newIndex);
                return;
            }
            list.RemoveAt(oldIndex);
            list.Insert(newIndex, item);
        }

        public static int IndexOf(this IEnumerable<object> items, object item)
        {
            var index = 0;
            foreach (var candidate in items)
            {
                if (Equals(candidate, item))
                    return index;
                index++;
            }
            return -1;
        }

        public static object GetItemAt(this IEnumerable<object> items, int index)
        {
            return items.ElementAt(index);
        }

        /// <summary>
        /// True when the property has not been given a value on obj: with localOnly, when it has no local
        /// value; otherwise when its value comes from the property's default.
        /// </summary>
        public static bool IsUnsetValue(this DependencyProperty property, DependencyObject obj, bool localOnly)
        {
            if (localOnly)
                return obj.ReadLocalValue(property) == DependencyProperty.UnsetValue;
            return DependencyPropertyHelper.GetValueSource(obj, property).BaseValueSource == BaseValueSource.Default;
        }
    }
}
