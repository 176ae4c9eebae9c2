/*
 * Wraps a HashSet. Exist tells whether a value was ever added, and adding a value a second time
 * keeps one copy.
 */
using System.Collections.Generic;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// A set of distinct values.
    /// </summary>
    public class Set<T>
    {
        private readonly HashSet<T> _items = new HashSet<T>();

        public bool Exist(T item)
        {
            return _items.Contains(item);
        }

        public void Add(T item)
        {
            _items.Add(item);
        }
    }
}
