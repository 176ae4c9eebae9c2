using System.Collections.Generic;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// A set of distinct values.
    /// </summary>
    public class Set<T>
    {
        private readonly Dictionary<T, bool> _items = new Dictionary<T, bool>();

        public bool Exist(T item)
        {
            return _items.ContainsKey(item);
        }

        public void Add(T item)
        {
            _items[item] = true;
        }
    }
}
