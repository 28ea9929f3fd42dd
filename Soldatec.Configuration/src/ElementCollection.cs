/*
 * Generic configuration collection whose entries are keyed by their IElement.Name and which also
 * exposes them as an IList<T>. The configuration system calls CreateNewElement and GetElementKey
 * while reading a section. The list members forward to the base class's Base* methods, so index
 * order and key uniqueness follow that class.
 */
using System.Collections;
using System.Collections.Generic;
using System.Configuration;

namespace Soldatec.Configuration
{
    public class ElementCollection<T> : ConfigurationElementCollection, IList<T> where T : ConfigurationElement, IElement, new()
    {
        /// <summary>
        /// The new() constraint lets each parsed entry start as an empty T for the reader to fill.
        /// </summary>
        protected override ConfigurationElement CreateNewElement()
        {
            return new T();
        }

        protected override object GetElementKey(ConfigurationElement element)
        {
            return ((IElement)element).Name;
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            foreach (T element in this as IEnumerable)
            {
                yield return element;
            }
        }

        public void Add(T configurationElement)
        {
            // Passing true makes adding an element whose key is already present throw instead of
            // replacing it.
            BaseAdd(configurationElement, true);
        }

        public void Clear()
        {
            BaseClear();
        }

        public bool Contains(T configurationElement)
        {
            return IndexOf(configurationElement) >= 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            // Array covariance lets the T[] stand in for a ConfigurationElement[], so the base
            // copy writes straight into the caller's array.
            ConfigurationElement[] elements = array;
            base.CopyTo(elements, arrayIndex);
        }

        public bool Remove(T configurationElement)
        {
            BaseRemove(GetElementKey(configurationElement));
            return true;
        }

        bool ICollection<T>.IsReadOnly
        {
            get
            {
                return IsReadOnly();
            }
        }

        public int IndexOf(T configurationElement)
        {
            return BaseIndexOf(configurationElement);
        }

        public void Insert(int index, T configurationElement)
        {
            BaseAdd(index, configurationElement);
        }

        public void RemoveAt(int index)
        {
            BaseRemoveAt(index);
        }

        public T this[int index]
        {
            get
            {
                return (T)BaseGet(index);
            }
            set
            {
                // Replaces by removing any entry at the index first, then adding the new one at
                // that same position.
                if (BaseGet(index) != null)
                    BaseRemoveAt(index);
                BaseAdd(index, value);
            }

        }
    }
}
