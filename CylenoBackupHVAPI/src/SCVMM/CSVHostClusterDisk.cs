/*
 * Snapshots three values of a cluster disk object at construction: resource name, online state and
 * owner node. They are read by late-bound reflection, so the object's type need not be known at
 * compile time, and they do not change afterwards.
 */
using System.Reflection;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    public class CSVHostClusterDisk
    {
        #region Fields

        private string _ResourceName;

        private bool _IsOnline;

        private string _Owner;

        #endregion

        internal CSVHostClusterDisk(object ClusterDiskObj)
        {
            _ResourceName = (string)GetProperty(ClusterDiskObj, "Name");
            // Online must hold a bool and Name a string, or the cast throws; OwnerNode may be any
            // type and is kept as its ToString text.
            _IsOnline = (bool)GetProperty(ClusterDiskObj, "Online");
            _Owner = GetProperty(ClusterDiskObj, "OwnerNode").ToString();  
        }

        /// <summary>
        /// Reads a public instance property by name through InvokeMember; a name the type lacks
        /// makes the call throw, which fails the constructor.
        /// </summary>
        private object GetProperty(object ClusterDiskObj, string PropName)
        {
            return ClusterDiskObj.GetType().InvokeMember(PropName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.GetProperty, null, ClusterDiskObj, null);
        }

        #region Properties

        public string ResourceName
        {
            get { return _ResourceName; }
        }

        public bool IsOnline
        {
            get { return _IsOnline; }
        }

        public string Owner
        {
            get { return _Owner; }
        }

        #endregion
    }
}
