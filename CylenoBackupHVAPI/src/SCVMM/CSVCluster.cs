/*
 * Wraps a cluster object returned by a VMM server through PowerShell and exposes its name, ID,
 * member nodes, description and platform. The constructor runs Refresh at once, which copies the
 * name, ID and node lists out of the wrapped object and registers the cluster with the base class
 * through Init, keyed by the owning server's name and the cluster ID. Description and platform are
 * read lazily from the same wrapped object on first access. Clustered VMs are looked up through
 * the owning CSVServer by cluster ID.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    public class CSVCluster : CHVBase
    {
        /// <summary>
        /// Parallel to m_nodeNames: entry i of both arrays comes from the same node object, so the
        /// index positions must stay matched when either list is changed.
        /// </summary>
        private Guid[] m_nodeRefs;
        private string[] m_nodeNames;
        private PSObject _Object;
        private string _Name;
        private Guid _ID;
        private CSVServer _Server;
        private string _Description;
        private EVirtualizationPlatform? _VirtualizationPlatform;

        internal CSVCluster(CSVServer server, PSObject obj)
        {
            _Server = server;
            _Object = obj;
            // A failure to read any expected property propagates out of Refresh, so the
            // constructor throws rather than return a half-filled cluster.
            Refresh();
        }

        public void Refresh()
        {
            try
            {
                _Name = (string)_Object.Properties["Name"].Value;
                _ID = (Guid)_Object.Properties["ID"].Value;

                // Nodes is consumed as a non-generic sequence; each element is wrapped in a
                // PSObject so its ID and Name can be read through the PowerShell property adapter,
                // whatever the element's CLR type.
                System.Collections.IEnumerable nodes = (System.Collections.IEnumerable)_Object.Properties["Nodes"].Value;
                List<Guid> nodeRefs = new List<Guid>();
                List<string> nodeNames = new List<string>();

                foreach (object o in nodes)
                {
                    PSObject node = new PSObject(o);
                    nodeRefs.Add((Guid)node.Properties["ID"].Value);
                    nodeNames.Add((string)node.Properties["Name"].Value);
                }

                m_nodeRefs = nodeRefs.ToArray();
                m_nodeNames = nodeNames.ToArray();

                // Init must come after the fields are set, because the reference and info it
                // receives are built from _ID and _Name.
                Init(
                    new CHVRef(HvEntityTypes.ScVmmCluster, _Server.ServerName, _ID.ToString()),
                    new CHVBaseInfo(_ID.ToString(), _Name)
                    );
                Log.Message("Cluster name: {0}", _Name);
            }
            catch (Exception ex)
            {
                // The error is logged here and rethrown with throw, so callers still get the
                // original exception and stack trace.
                Log.Exception(ex);
                throw;
            }
        }

        public Guid[] NodeRefs
        {
            get
            {
                return m_nodeRefs;
            }
        }

        public string[] NodeNames
        {
            get
            {
                return m_nodeNames;
            }
        }

        /// <summary>
        /// Called from the Description getter only while the cached value is null, so a null
        /// description in the wrapped object is reread on every access.
        /// </summary>
        private void FillDescription()
        {
            _Description = (string)_Object.Properties["Description"].Value;
        }

        private void FillVirtualizationPlatform()
        {
            _VirtualizationPlatform = ConvertVirtualizationPlatform(_Object.Properties["VirtualizationPlatform"].Value.ToString());
        }

        /// <summary>
        /// Works on a raw PSObject so callers can test the platform before building a CSVCluster;
        /// it uses the same string mapping as the instance property.
        /// </summary>
        public static bool CheckIsHyperVCluster(PSObject obj)
        {
            EVirtualizationPlatform PlatformType = ConvertVirtualizationPlatform(obj.Properties["VirtualizationPlatform"].Value.ToString());
            if (EVirtualizationPlatform.EHyperV == PlatformType)
                return true;

            return false;
        }

        /// <summary>
        /// Matching is exact and case-sensitive; any string not listed, for example "hyperv" or
        /// "Other", falls to the default branch and yields EUnknown.
        /// </summary>
        private static EVirtualizationPlatform ConvertVirtualizationPlatform(string PlatString)
        {
            switch (PlatString)
            {
                default:
                case "Unknown": 
                    return EVirtualizationPlatform.EUnknown;
                case "HyperV": 
                    return EVirtualizationPlatform.EHyperV;
                case "VMWareESX": 
                    return EVirtualizationPlatform.EVMWareESX;
                case "VMWareVC3": 
                    return EVirtualizationPlatform.EVMWareVC3;
                case "VirtualServer": 
                    return EVirtualizationPlatform.EVirtualServer;

            }
        }

        public string Name
        {
            get { return _Name; }
        }

        public Guid ID
        {
            get { return _ID; }
        }

        public CSVServer Server
        {
            get { return _Server; }
        }

        public string Description
        {
            get
            {
                if (_Description == null)
                    FillDescription();

                return _Description;
            }
        }

        /// <summary>
        /// The nullable backing field records whether the platform has been read yet, so an
        /// EUnknown result is cached like any other value.
        /// </summary>
        public EVirtualizationPlatform VirtualizationPlatform
        {
            get
            {
                if (!_VirtualizationPlatform.HasValue)
                    FillVirtualizationPlatform();

                return _VirtualizationPlatform.Value;
            }
        }

        public bool IsHyperVCluster
        {
            get
            {
                if (VirtualizationPlatform == EVirtualizationPlatform.EHyperV)
                    return true;

                return false;
            }
        }

        public IEnumerable<CSVVM> GetAllClusteredVMs()
        {
            // Delegates to the owning server, passing this cluster's ID as the filter.
            return _Server.GetClusterVms(_ID);
        }
    }
}
