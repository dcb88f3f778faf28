/*
 * Holds an in-memory table whose rows are string-keyed dictionaries and whose allowed keys are the
 * column names given at construction. Rows are added by position, as key/value pairs, or as
 * ready-made dictionaries. Values are read and written either by row index or through the first
 * row whose key column equals a given value under object.Equals. Lookups by key go through Find,
 * and column checks go through IsColumnNameValid against the fixed name array. A row need not hold
 * every column: a missing cell reads as null, and setting it adds it when the column name is
 * valid.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Daltemex.Script.Collections
{
    public class DataList
    {
        /// <summary>
        /// Each row is its own dictionary; a dictionary passed to Add(Dictionary) is stored as
        /// passed in, without comparing its keys to ColumnNames.
        /// </summary>
        readonly List<Dictionary<string, object>> _Items = new List<Dictionary<string, object>>();

        /// <summary>
        /// Set only by the constructor. Position matters: Add(params object[]) pairs argument i
        /// with ColumnNames[i].
        /// </summary>
        private string[] _ColumnNames;

        public string[] ColumnNames
        {
            get
            {
                return _ColumnNames;
            }
            private set
            {
                _ColumnNames = value;
            }
        }

        public int Count
        {
            get
            {
                return _Items.Count;
            }
        }

        /// <summary>
        /// With no arguments ColumnNames is an empty array, so IsColumnNameValid returns false for
        /// every name.
        /// </summary>
        public DataList(params string[] columnNames)
        {
            ColumnNames = columnNames;
        }

        /// <summary>
        /// Returns the stored row dictionary, so edits made through it change the row directly and
        /// are not checked against ColumnNames.
        /// </summary>
        public Dictionary<string, object> this[int index]
        {
            get
            {
                return _Items[index];
            }
        }

        public object this[int index, string columnName]
        {
            get
            {
                return GetValue(index, columnName);
            }
            set
            {
                SetValue(index, columnName, value);
            }
        }

        /// <summary>
        /// Unlike Find, which returns null when no row matches, this throws
        /// ArgumentOutOfRangeException. An unknown column name still throws ArgumentException from
        /// Find.
        /// </summary>
        public Dictionary<string, object> this[string columnName, object value]
        {
            get
            {
                var dict = Find(columnName, value);

                if (dict == null)
                {
                    throw new ArgumentOutOfRangeException();
                }

                return dict;
            }
        }

        public object this[string keyColumnName, object keyValue, string findColumnName]
        {
            get
            {
                return GetValue(keyColumnName, keyValue, findColumnName);
            }
            // When no row matches, Find returns null and the next line throws
            // NullReferenceException. An existing key is overwritten without a name check, and a
            // new key is added only if it is a column name.
            set
            {
                var dict = Find(keyColumnName, keyValue);

                if (dict.ContainsKey(findColumnName))
                {
                    dict[findColumnName] = value;
                }
                else
                {
                    if (!IsColumnNameValid(findColumnName))
                    {
                        throw new ArgumentException("findColumnName");
                    }

                    dict.Add(findColumnName, value);
                }
            }
        }

        /// <summary>
        /// Pairs each argument with the column at the same position. For example, with columns
        /// ("Id", "Name"), Add(1, "A") builds {Id=1, Name="A"}. Fewer arguments leave the trailing
        /// columns absent, and more arguments than columns throw IndexOutOfRangeException.
        /// </summary>
        public void Add(params object[] args)
        {
            var kvpArgs = new List<KeyValuePair<string, object>>();

            for (var i = 0; i < args.Length; i++)
            {
                kvpArgs.Add(new KeyValuePair<string, object>(ColumnNames[i], args[i]));
            }

            Add(kvpArgs.ToArray());
        }

        public void Add(params KeyValuePair<string, object>[] args)
        {
            // FirstOrDefault on the KeyValuePair struct yields a pair with a null Key when every
            // name is valid, so a non-null Key marks the first invalid name.
            var arg = args.FirstOrDefault(x => !IsColumnNameValid(x.Key));

            if (arg.Key != null)
            {
                throw new ArgumentException("The Data List does not contain the column name " + arg.Key + ".");
            }

            var dict = new Dictionary<string, object>();

            // Dictionary.Add throws ArgumentException if the same column name appears twice in
            // args.
            foreach (var item in args)
            {
                dict.Add(item.Key, item.Value);
            }

            Add(dict);
        }

        public void Add(Dictionary<string, object> dict)
        {
            _Items.Add(dict);
        }


        /// <summary>
        /// Walks from the last index down so that RemoveAt does not shift rows still to be tested.
        /// Every matching row is removed, not just the first.
        /// </summary>
        public void Remove(Func<Dictionary<string, object>, bool> predicate)
        {
            for (var i = _Items.Count - 1; i >= 0; i--)
            {
                if (predicate(_Items[i]))
                {
                    _Items.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Unlike Find, the column name is not checked here; a name that no row holds simply
        /// removes nothing.
        /// </summary>
        public void Remove(string keyColumnName, object keyValue)
        {
            // Values are compared with object.Equals, so boxed value types and equal strings match.
            Remove(dict => dict.ContainsKey(keyColumnName) && Equals(dict[keyColumnName], keyValue));
        }

        /// <summary>
        /// Uses the array passed to the constructor with the default string equality, which is
        /// ordinal and case-sensitive.
        /// </summary>
        public bool IsColumnNameValid(string columnName)
        {
            return _ColumnNames.Contains(columnName);
        }

        public void RemoveAt(int index)
        {
            _Items.RemoveAt(index);
        }

        /// <summary>
        /// Like Find, this throws for an unknown column name rather than returning false.
        /// </summary>
        public bool Contains(string columnName, object value)
        {
            return Find(columnName, value) != null;
        }

        public Dictionary<string, object> Find(string columnName, object value)
        {
            if (!IsColumnNameValid(columnName))
            {
                throw new ArgumentException("The data set does not contain the column name " + columnName + ".");
            }

            // This uses the same value comparison, so the first row whose key holds an equal
            // value is the one returned.
            return _Items.FirstOrDefault(dict => dict.ContainsKey(columnName) && Equals(dict[columnName], value));
        }

        /// <summary>
        /// An unknown column throws ArgumentOutOfRangeException here, not ArgumentException, and a
        /// bad index throws from the list. A valid column that the row lacks gives null.
        /// </summary>
        private object GetValue(int index, string columnName)
        {
            if (!IsColumnNameValid(columnName))
            {
                throw new ArgumentOutOfRangeException("The Data List does not contain the column name " + columnName + ".");
            }

            var dict = _Items[index];

            return dict.ContainsKey(columnName) ? dict[columnName] : null;
        }

        /// <summary>
        /// Example: a stored int 5 passes with T=object but throws with T=long, because Int32 is
        /// not assignable to Int64. A stored null passes with T=int? and throws with T=int.
        /// </summary>
        public T GetValue<T>(int index, string columnName)
        {
            var val = GetValue(index, columnName);

            // A null stored value is accepted only when T can hold null.
            if (val == null ? default(T) != null : !typeof(T).IsAssignableFrom(val.GetType()))
            {
                throw new ArgumentException("The value for column " + columnName + " cannot be assigned to the type " + typeof(T).Name + ".");
            }

            return (T)val;
        }

        /// <summary>
        /// Both names are checked before the search, so an unknown findColumnName throws even when
        /// no row matches. No match, a missing cell and a stored null all return null, so they
        /// cannot be told apart.
        /// </summary>
        public object GetValue(string keyColumnName, object keyValue, string findColumnName)
        {
            if (!IsColumnNameValid(keyColumnName))
            {
                throw new ArgumentException("The data set does not contain the column name " + keyColumnName + ".");
            }

            if (!IsColumnNameValid(findColumnName))
            {
                throw new ArgumentException("The data set does not contain the column name " + findColumnName + ".");
            }

            var dict = Find(keyColumnName, keyValue);

            if (dict == null)
            {
                return null;
            }

            if (!dict.ContainsKey(findColumnName))
            {
                return null;
            }

            return dict[findColumnName];
        }

        public T GetValue<T>(string keyColumnName, object keyValue, string findColumnName)
        {
            // When no row or no value is found this returns null, which, like a null stored value,
            // is accepted only when T can hold null.
            var val = GetValue(keyColumnName, keyValue, findColumnName);

            if (val == null ? default(T) != null : !typeof(T).IsAssignableFrom(val.GetType()))
            {
                throw new ArgumentException("The value for column " + findColumnName + " cannot be assigned to the type " + typeof(T).Name + ".");
            }

            return (T)val;
        }

        /// <summary>
        /// The column name is checked only when the key is new to the row. An index out of range
        /// throws from the list before any check.
        /// </summary>
        private void SetValue(int index, string columnName, object value)
        {
            var dict = _Items[index];

            if (dict.ContainsKey(columnName))
            {
                dict[columnName] = value;
            }
            else
            {
                if (!IsColumnNameValid(columnName))
                {
                    throw new ArgumentOutOfRangeException("The Data List does not contain the column name " + columnName + ".");
                }

                dict.Add(columnName, value);
            }
        }

        /// <summary>
        /// Rows without the column are skipped rather than given a null, so the result can be
        /// shorter than Count and its positions need not match row indexes.
        /// </summary>
        public object[] GetValues(string columnName)
        {
            if (!IsColumnNameValid(columnName))
            {
                throw new ArgumentException("The data set does not contain the column name " + columnName + ".");
            }

            var vals = new List<object>();

            foreach (var dict in _Items)
            {
                if (dict.ContainsKey(columnName))
                {
                    vals.Add(dict[columnName]);
                }
            }

            return vals.ToArray();
        }
    }
}
