/*
 * Presents two lists, Properties followed by Children, as a single read-only IList without copying
 * them. Each read goes to the underlying lists, so Count, indexing, searching and enumeration show
 * their current contents. Each mutating member throws NotSupportedException.
 */
using System.Collections;
using System.Collections.Generic;

namespace Daltemex.Presentation.Design
{
    public sealed class MergedList : IList
    {
        public IList Properties
        {
          get;
          private set;
        }

        public IList Children
        {
            get;
            private set;
        }

        /// <summary>
        /// A null argument is replaced with an empty list, so neither property is ever null and the
        /// members below need no null checks.
        /// </summary>
        public MergedList(IList properties, IList children)
        {
            if (properties == null)
            {
                Properties = new List<object>();
            }
            else
            {
                Properties = properties;
            }

            if (children == null)
            {
                this.Children = new List<object>();
                return;
            }

            this.Children = children;
        }

        public int Add(object value)
        {
            throw new System.NotSupportedException();
        }

        public void Clear()
        {
            throw new System.NotSupportedException();
        }

        public void Insert(int index, object value)
        {
            throw new System.NotSupportedException();
        }

        public void Remove(object value)
        {
            throw new System.NotSupportedException();
        }

        public void RemoveAt(int index)
        {
            throw new System.NotSupportedException();
        }

        public bool IsFixedSize
        {
            get 
            {
                return false;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return true;
            }
        }

        public int Count
        {
            get
            {
                return Properties.Count + Children.Count;
            }
        }

        public bool IsSynchronized
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return new object(); }
        }

        public bool Contains(object value)
        {
            return Properties.Contains(value) || Children.Contains(value);
        }

        /// <summary>
        /// Properties is searched first, so a value in both lists gets its Properties index; a
        /// Children hit is shifted by Properties.Count, e.g. with 2 properties a value at
        /// Children[1] gives 3.
        /// </summary>
        public int IndexOf(object value)
        {
            int index = Properties.IndexOf(value);
            if (index == -1)
            {
                index = Children.IndexOf(value);
                if (index != -1)
                {
                    index += Properties.Count;
                }
            }
            return index;
        }

        public object this[int index]
        {
            get
            {
                // Indices below Properties.Count map to Properties and the rest to Children: with
                // 2 properties, index 3 reads Children[1].
                if (index < Properties.Count)
                {
                    return Properties[index];
                }
                return Children[index - Properties.Count];
            }
            set
            {
                throw new System.NotSupportedException();
            }
        }

        /// <summary>
        /// Writes in indexer order starting at array[index], so the array needs Count free slots
        /// from that position.
        /// </summary>
        public void CopyTo(System.Array array, int index)
        {
            for (int i = 0; i < Properties.Count; i++)
            {
                array.SetValue(Properties[i], i + index);
            }
            for (int i = 0; i < Children.Count; i++)
            {
                array.SetValue(Children[i], i + index + Properties.Count);
            }
        }

        /// <summary>
        /// Yields Properties and then Children in indexer order; as an iterator it reads the lists
        /// only as enumeration proceeds.
        /// </summary>
        private IEnumerable GetEnumerable()
        {
            foreach (var item in Properties)
            {
                yield return item;
            }
            foreach (var item in Children)
            {
                yield return item;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return GetEnumerable().GetEnumerator();
        }
    }
}
