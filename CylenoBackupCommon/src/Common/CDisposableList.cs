using System;
using System.Collections.Generic;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Objects disposed together, the last added first. An error of one doesn't stop the others.
    /// </summary>
    public class CDisposableList : List<IDisposable>, IDisposable
    {
        public CDisposableList()
        {
        }

        public CDisposableList(int capacity)
            : base(capacity)
        {
        }

        public void Dispose()
        {
            for (int i = Count - 1; i >= 0; i--)
            {
                try
                {
                    this[i].Dispose();
                }
                catch (Exception ex)
                {
                    Log.Exception(ex, "Failed to dispose '{0}'.", this[i].GetType().Name);
                }
            }
            Clear();
        }
    }
}
