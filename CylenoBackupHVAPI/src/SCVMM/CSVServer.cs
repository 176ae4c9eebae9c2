using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Cyleno.Backup.Common;
using Cyleno.Backup.HVAPI.Wrappers;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    /// <summary>
    /// Encapsulates communitation with VMM server.
    /// </summary>
    public class CSVServer : CHVBase, IDisposable
    {
        /// <summary>
        /// VMM server name.
        /// </summary>
        private string _ServerName;

        /// <summary>
        /// Query wrapper.
        /// </summary>
        private CPSInvoker _Invoker;

        /// <summary>
        /// VMM server version.
        /// </summary>
        private string _Version;

        /// <summary>
        /// Constructs VMM server instance using server name.
        /// </summary>
        /// <param name="servername">Server name.</param>
        /// <param name="creds">Credentials.</param>
        public CSVServer(string servername, CCredentials creds)
        {
            _ServerName = servername;          
            // The invoker is created before Init and is disposed in Dispose; a failure in Init
            // leaves it open.
            _Invoker = CPSInvoker.Create(servername, creds);

            Init( new CHVRef( HvEntityTypes.ScVmmServer, servername ), new CHVBaseInfo( servername, servername ) );
        }

        /// <summary>
        /// Disposes resources.
        /// </summary>
        public void Dispose()
        {
            // Dispose logs failures and does not rethrow, so callers can run it from finally
            // blocks without hiding the first exception.
            try
            {
                if (_Invoker != null)
                {
                    _Invoker.Dispose();                    
                }
            }
            catch (Exception e)
            {
                Log.Exception(e);
            }
        }

        /// <summary>
        /// VMM server name.
        /// </summary>
        public string ServerName
        {
            get
            {
                return _ServerName;
            }
        }

        /// <summary>
        /// VMM server version.
        /// </summary>
        public string Version
        {
            get
            {
                // The version is read on first use and cached; a null ProductVersion causes the
                // server to be read again on every call.
                if (_Version == null)
                {
                    FillVersion();
                }
                return _Version;
            }
        }

        /// <summary>
        /// Gets root host group instance.
        /// </summary>
        /// <returns>Root host group.</returns>
        public CSVHostGroup GetRootGroup()
        {
            return new CSVHostGroup(this, GetRootGroupObject());
        }

        /// <summary>
        /// Returns identifiers of all clusters registered in VMM server.
        /// </summary>
        /// <returns>The array of clusters identifiers.</returns>
        public Guid[] GetAllClusterRefs()
        {
            CVmmQuery query = CVmmQuery.CreateCommand("Get-VmHostCluster");
            Collection<PSObject> Clusters = _Invoker.Invoke(query);

            List<Guid> retValue = new List<Guid>();

            foreach (PSObject Cluster in Clusters)
            {
                // Each result must have a Guid ID property; a missing property throws
                // NullReferenceException and a value of another type throws InvalidCastException.
                Guid clusterId = (Guid)Cluster.Properties["ID"].Value;
                retValue.Add(clusterId);
            }

            return retValue.ToArray();
        }

        /// <summary>
        /// Returns identifiers of all alone hosts registered in VMM server.
        /// </summary>
        /// <returns>The array of alone hosts identifiers.</returns>
        public Guid[] GetAllAloneHostsRefs()
        {
            // Keeps hosts with no HostCluster and VirtualizationPlatform equal to 2; the pipe to
            // Select ID reduces each result to its ID.
            CVmmQuery query = CVmmQuery.CreatePipeQuery( "Get-VmHost", 
                @"where {!($_.HostCluster)  -and ($_.VirtualizationPlatform -eq 2) } | Select ID" );
            Collection<PSObject> Hosts = _Invoker.Invoke(query);

            List<Guid> retValue = new List<Guid>();

            foreach (PSObject Host in Hosts)
            {
                Guid hostId = (Guid)Host.Properties["ID"].Value;
                retValue.Add(hostId);
            }

            return retValue.ToArray();
        }

        /// <summary>
        /// Gets array of CSVVM instances.
        /// </summary>
        /// <returns>Array of CSVVM instances.</returns>
        public CSVVM[] GetClusterVms( Guid clusterVmmID )
        {
            try
            {
                // $cluster is assigned in the first statement and used by the Get-VM filter, so
                // both must run in one merged script and in this order.
                var getClusterQuery =
                    CVmmQuery.CreatePipeQuery("$cluster = Get-VMHostCluster",
                        string.Format( "Where {{ $_.ID -eq \"{0}\" }}", clusterVmmID ));

                // Only highly available VMs on a cluster node are returned; VMs with status 102,
                // Missing, Deleting or HostNotResponding are skipped.
                var getVmQuery =
                    CVmmQuery.CreatePipeQuery("Get-VM",
                        string.Format( @"Where {{ ($_.Status -ne {0}) -and ($_.Status -ne ""Missing"") -and ($_.IsHighlyAvailable) -and ($_.Status -ne ""Deleting"") -and ($_.Status -ne ""HostNotResponding"") -and ($cluster.Nodes -contains $_.VMHost) }}", (Int32)VMComputerSystemState.Stored ));

                var vmQuery = CVmmQuery.Merge(getClusterQuery, getVmQuery);

                return RetrieveVmsByQuery(vmQuery);
            }
            catch (Exception e)
            {
                // The exception is traced with the cluster id and then rethrown, so callers still
                // get the original exception.
                CExceptionUtil.RegenTraceExc( e, "Failed to retrieve vms from cluster. ClusterID: [{0}]", clusterVmmID );
                throw;
            }
        }

        /// <summary>
        /// Gets array of CSVVM instances.
        /// </summary>
        /// <returns>Array of CSVVM instances.</returns>
        public CSVVM[] GetHostGroupVms( Guid hostGroupVmmId, bool recursive )
        {
            try
            {
                var getHostGroupQuery =
                    CVmmQuery.CreatePipeQuery( "$hg = Get-VMHostGroup",
                        string.Format( "Where {{ $_.ID -eq  \"{0}\" }}", hostGroupVmmId ) );

                CVmmQuery getVmQuery = null;
                // Recursive mode matches the group's own path or a path below it, so child groups are
                // included and a sibling group whose path merely starts with the same text is not.
                if( recursive )
                {
                    getVmQuery = CVmmQuery.CreatePipeQuery( "Get-Vm", "Where { ($_.HostGroupPath -eq $hg.Path) -or $_.HostGroupPath.StartsWith($hg.Path + \"\\\") }" );
                }
                else
                {
                    getVmQuery = CVmmQuery.CreatePipeQuery( "Get-Vm", "Where { $_.HostGroupPath -eq $hg.Path }" );
                }

                var vmQuery = CVmmQuery.Merge( getHostGroupQuery, getVmQuery );

                return RetrieveVmsByQuery( vmQuery );
            } 
            catch ( Exception e )
            {
                CExceptionUtil.RegenTraceExc( e, "Failed to retrieve vms from host group. HostGroupID: [{0}]", hostGroupVmmId );
                throw;
            }
        }

        /// <summary>
        /// Gets host group from vmm server.
        /// </summary>
        /// <param name="hvRef">Guid of host group.</param>
        /// <returns>Host group enlisted in vmm server.</returns>
        public CSVHostGroup GetHostGroup(Guid hvRef)
        {
            CVmmQuery query = CVmmQuery.CreatePipeQuery("Get-VMHostGroup",
                string.Format("where {{ $_.ID -eq \"{0}\"}}", hvRef));
            // RetrieveObject is used here, whereas FindCluster uses FindObject and returns null
            // when nothing matches.
            PSObject resObject = _Invoker.RetrieveObject(query);
            return new CSVHostGroup( this, resObject );
        }

        /// <summary>
        /// Gets cluster from vmm server.
        /// </summary>
        /// <param name="hvRef">Guid of cluster.</param>
        /// <returns>Cluster enlisted in vmm server.</returns>
        public CSVCluster GetCluster( Guid hvRef )
        {
            CVmmQuery query = CVmmQuery.CreatePipeQuery( "Get-VMHostCluster",
                string.Format( "where {{ $_.ID -eq \"{0}\"}} ", hvRef ) );
            PSObject resObject = _Invoker.RetrieveObject(query);
            return new CSVCluster( this, resObject );
        }

        /// <summary>
        /// Gets cluster by its identifier.
        /// </summary>
        /// <param name="hvRef">Cluster identifier.</param>
        /// <returns>CSVCluster instance.</returns>
        public CSVCluster FindCluster(Guid hvRef)
        {
            CVmmQuery query = CVmmQuery.CreatePipeQuery("Get-VMHostCluster",
                string.Format("where {{ $_.ID -eq \"{0}\"}} ", hvRef));
            PSObject resObject = _Invoker.FindObject(query);
            if (resObject == null)
            {
                return null;
            }
            return new CSVCluster( this, resObject );
        }

        /// <summary>
        /// Gets host from vmm server.
        /// </summary>
        /// <param name="hvRef">Guid of host.</param>
        /// <returns>Host enlisted in vmm server.</returns>
        public CSVHost GetHost(Guid hvRef)
        {
            CVmmQuery query = CVmmQuery.CreatePipeQuery("Get-VMHost",
                string.Format("where {{ $_.ID -eq \"{0}\"}}", hvRef));
            PSObject resObject = _Invoker.RetrieveObject(query);
            return new CSVHost( this, resObject );
        }

        /// <summary>
        /// Gets vm instance by its identifier.
        /// </summary>
        /// <param name="hvRef">Vm identifier.</param>
        /// <returns>CSVVM instance.</returns>
        public CSVVM GetVmByRef(Guid hvRef)
        {
            // Uses GetObjectByID, whereas FindVmByRef returns null when nothing is found.
            return new CSVVM( this, GetVMObjectByID(hvRef) );
        }

        public CSVVM[] FindVmsByName(string vmName, bool bCanEnumMissed)
        {
            try
            {
                List<CSVVM> retValue = new List<CSVVM>();

                PSObject[] values = EnumObjectsByAttr("VM", "Name", vmName);
                foreach (PSObject value in values)
                {
                    // VMs that are Missing or Deleting are skipped unless the caller passes
                    // bCanEnumMissed.
                    if (!bCanEnumMissed)
                    {
                        if (CSVVM.IsMissingOrDeleting(value))
                            continue;
                    }

                    retValue.Add(new CSVVM(this, value));
                }

                return retValue.ToArray();
            }
            catch (Exception e)
            {
                CExceptionUtil.RegenTraceExc(e, "Unable to enumerate VMs with name '{0}', vmm server '{1}'.", vmName, _Invoker.ServerName);
                throw;
            }
        }

        public CSVVM[] FindVmsByVmId( CHvVmID vmId )
        {
            try
            {
                // The VM id is quoted in single quotes, so PowerShell does not expand it; Missing,
                // Deleting and HostNotResponding VMs are left out.
                CVmmQuery query = CVmmQuery.CreatePipeQuery("Get-Vm",
                    string.Format(
                        "Where {{ ( $_.VmID -eq '{0}' ) -and ($_.Status -ne \"Missing\") -and ($_.Status -ne \"Deleting\") -and ($_.Status -ne \"HostNotResponding\") }}",
                        vmId.ToString()));

                return RetrieveVmsByQuery(query);
            }
            catch (Exception e)
            {
                CExceptionUtil.RegenTraceExc( e, "Unable to enumerate VMs with vmID '{0}', vmm server '{1}'.", vmId.ToString(), _Invoker.ServerName );
                throw;
            }
        }

        /// <summary>
        /// Gets vm instance by its identifier.
        /// </summary>
        /// <param name="hvRef">Vm identifier.</param>
        /// <returns>CSVVM instance.</returns>
        public CSVVM FindVmByRef(Guid hvRef)
        {
            PSObject obj = FindVMObjectByID(hvRef);
            if (obj == null)
            {
                return null;
            }

            return new CSVVM(this, obj);
        }

        /// <summary>
        /// Gets host group by its identifier.
        /// </summary>
        /// <param name="ID">Host group identifier.</param>
        /// <returns>CSVHostGroup instance.</returns>
        public CSVHostGroup GetHostGroupByID(Guid ID)
        {
            return new CSVHostGroup(this, GetHostGroupObjectByID(ID));
        }

        /// <summary>
        /// Gets host by its identifier.
        /// </summary>
        /// <param name="ID">Host identifier.</param>
        /// <returns>CSVHost instance.</returns>
        public CSVHost GetHostByID(Guid ID)
        {
            return new CSVHost(this, GetHostObjectByID(ID));
        }

        /// <summary>
        /// Gets root host group.
        /// </summary>
        /// <returns>Root host group object.</returns>
        internal PSObject GetRootGroupObject()
        {
            // Tries up to three times and reconnects after every attempt that fails or returns no
            // rows.
            int cRetryNum = 3;
            Exception exLastError = null;

            CVmmQuery query = CVmmQuery.CreatePipeQuery("Get-VMHostGroup", "where{$_.IsRoot -eq \"true\"};");

            for (; cRetryNum > 0; cRetryNum--)
            {
                try
                {
                    Collection<PSObject> objects = _Invoker.Invoke(query);
                    if (objects.Count > 0)
                    {
                        return _Invoker.GetObject(objects);
                    }
                }
                catch (Exception ex)
                {
                    exLastError = ex;
                }

                // Reconnect also runs after the third attempt, before the method throws.
                _Invoker.Reconnect();
            }

            // An empty result with no exception still gives an error, "Object not found".
            if(exLastError == null)
            {
                exLastError = new Exception("Object not found");
            }

            // Only the last error is thrown; errors from earlier attempts are discarded.
            throw exLastError;
        }

        /// <summary>
        /// Gets objects using query.
        /// </summary>
        /// <param name="query">Query string.</param>
        /// <returns>Collection of objects.</returns>
        internal Collection<PSObject> GetObjects(CVmmQuery query)
        {
            return _Invoker.Invoke(query);
        }

        /// <summary>
        /// Gets vm object by its identifier.
        /// </summary>
        /// <param name="ID">Vm identifier.</param>
        /// <returns>Vm object.</returns>
        internal PSObject GetVMObjectByID(Guid ID)
        {
            return GetObjectByID("VM", ID);
        }

        /// <summary>
        /// Finds vm object by its identifier.
        /// </summary>
        /// <param name="ID">Vm identifier.</param>
        /// <returns>Vm object.</returns>
        public PSObject FindVMObjectByID(Guid ID)
        {
            return FindObjectByID("VM", ID);
        }

        /// <summary>
        /// Gets host group object by its identifier.
        /// </summary>
        /// <param name="ID">Host group identifier.</param>
        /// <returns>Host group object.</returns>
        internal PSObject GetHostGroupObjectByID(Guid ID)
        {
            return GetObjectByID("VMHostGroup", ID);
        }

        /// <summary>
        /// Gets host object by its identifier.
        /// </summary>
        /// <param name="ID">Host group identifier.</param>
        /// <returns>Host object.</returns>
        internal PSObject GetHostObjectByID(Guid ID)
        {
            return GetObjectByID("VMHost", ID);
        }

        internal PSObject GetClusterObjectByID(Guid ID)
        {
            return GetObjectByID( "VMHostCluster", ID );
        }

        internal PSObject FindClusterObjectByID( Guid ID )
        {
            return FindObjectByID( "VMHostCluster", ID );
        }

        public void DeleteVm(CSVVM vmmVm)
        {
            // The VM is passed as its own object, so the command acts on the object loaded earlier
            // and does not look it up again by name.
            Command command = new Command("Remove-VM");

            command.Parameters.Add("-VM", vmmVm.RawObject);

            _Invoker.Invoke(command);
        }

        /// <summary>
        /// Loads every object of the type and compares the attribute case-insensitively in the
        /// client; returns the first match or null. A non-string attribute throws
        /// InvalidCastException.
        /// </summary>
        internal PSObject FilterObjectByAttr(string ObjectType, string Attr, string Value)
        {
            // We should regulary prepare query string because we need use correct 
            // synchronization state. Otherwise query may return spoiled data.
            string query = string.Format("Get-{0}", ObjectType);

            foreach (PSObject candidate in GetObjects(CVmmQuery.CreateCommand(query)))
            {
                string key = (string)candidate.Properties[Attr].Value;
                if (string.Compare(key, Value, true) == 0)
                    return candidate;
            }

            return null;
        }

        internal PSObject GetObjectByAttr( string ObjectType, string Attr, object Value )
        {
            // We should regulary prepare query string because we need use correct 
            // synchronization state. Otherwise query may return spoiled data.
            string query = string.Format( "Get-{0}", ObjectType );
            return _Invoker.GetObject( _Invoker.InvokeVmm( query, Attr, Value ) );
        }

        /// <summary>
        /// Returns an array copy; an empty array when nothing matches.
        /// </summary>
        internal PSObject[] EnumObjectsByAttr(string ObjectType, string Attr, object Value)
        {
            // We should regulary prepare query string because we need use correct 
            // synchronization state. Otherwise query may return spoiled data.
            string query = string.Format("Get-{0}", ObjectType);
            Collection<PSObject> values = _Invoker.InvokeVmm(query, Attr, Value);

            List<PSObject> retValue = new List<PSObject>();
            retValue.AddRange(values);
            return retValue.ToArray();
        }

        /// <summary>
        /// When several objects match, only the first one is returned.
        /// </summary>
        internal PSObject FindObjectByAttr(string ObjectType, string Attr, object Value)
        {
            // We should regulary prepare query string because we need use correct 
            // synchronization state. Otherwise query may return spoiled data.
            string query = string.Format("Get-{0}", ObjectType);
            Collection<PSObject> objects = _Invoker.InvokeVmm(query, Attr, Value);
            if (objects.Count == 0)
            {
                return null;
            }

            return objects[0];
        }

        private PSObject GetObjectByID(string ObjectType, Guid ID)
        {
            return GetObjectByAttr(ObjectType, "ID", ID);
        }

        private PSObject FindObjectByID(string objectType, Guid ID)
        {
            return FindObjectByAttr(objectType, "ID", ID);
        }

        private void FillVersion()
        {
            // The value must be a string; a value of another type throws InvalidCastException.
            _Version = (string)_Invoker.VMMServer.Properties["ProductVersion"].Value;
        }

        internal CPSInvoker Invoker
        {
            get { return _Invoker; }
        }

        private CSVVM[] RetrieveVmsByQuery( CVmmQuery query )
        {
            Collection<PSObject> vmObjectCollection = _Invoker.Invoke(query);

            List<CSVVM> vmList = new List<CSVVM>();

            foreach (PSObject vmObject in vmObjectCollection)
            {
                vmList.Add(new CSVVM(this, vmObject));
            }

            return vmList.ToArray();
        }
    }
}
