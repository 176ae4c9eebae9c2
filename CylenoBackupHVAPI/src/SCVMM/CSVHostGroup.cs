/*
 * Wraps one host group object returned by a VMM PowerShell query; Refresh registers its typed
 * reference and collects the IDs of its direct children. Refresh runs three pipe queries through
 * the server's invoker, each filtered by this group's Path. They return child host groups, hosts
 * that are not in a cluster and report Hyper-V enabled, and clusters that pass the Hyper-V cluster
 * check. Both constructors store the server and object and then call Refresh, so constructing a
 * group runs these queries. IsRootGroup and Description are read lazily from the stored object.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Cyleno.Backup.HVAPI.Wrappers;
using System.Runtime.InteropServices;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HVAPI.SCVMM
{
   public class CSVHostGroup : CHVBase
   {
      private bool? _IsRootGroup;
      private CSVServer _Server;
      private PSObject _Object;
      private string _Name;
      private Guid _ID;
      private string _Description;
      private Guid[] m_childGroupRefs;
      private Guid[] m_childClusterRefs;
      private Guid[] m_childHostRefs;

      internal CSVHostGroup(CSVServer server, PSObject obj)
      {
         _Server = server;
         _Object = obj;
         Refresh();
      }

      /// <summary>
      /// Takes only the server from the parent; the parent itself is not stored.
      /// </summary>
      internal CSVHostGroup(CSVHostGroup Parent, PSObject obj)
      {
         _Server = Parent.Server;
         _Object = obj;
         Refresh();
      }

      public bool IsRootGroup
      {
         get {
            // An empty nullable means not yet read; after the first access the cached value is
            // returned.
            if (!_IsRootGroup.HasValue)
            {
               FillIsRootGroup();
            }
            return _IsRootGroup.Value; 
         }
      }

      public CSVServer Server
      {
         get { return _Server; }
      }

      public string Name
      {
         get { return _Name; }
      }

      public Guid ID
      {
         get { return _ID; }
      }

      public string Description
      {
         get
         {
            // null means not loaded; if the property itself is null, it is read again on every
            // access.
            if (_Description == null)
            {
               FillDescription();
            }

            return _Description;
         }
      }

      public Guid[] ChildGroupRefs
      {
         get { return m_childGroupRefs; }
      }

      public Guid[] ChildClusterRefs
      {
         get { return m_childClusterRefs; }
      }

      public Guid[] ChildHostRefs
      {
         get { return m_childHostRefs; }
      }


      public void Refresh()
      {
         try
         {
            _Name = (string)_Object.Properties["Name"].Value;
            string path = (string)_Object.Properties["Path"].Value;
            _ID = (Guid)_Object.Properties["ID"].Value;

            // Init runs before the child queries; the ref uses the server name as host and the
            // group ID as item.
            Init(new CHVRef(HvEntityTypes.ScVmmHostGroup, _Server.ServerName, _ID.ToString()), new CHVBaseInfo(_ID.ToString(), _Name));

            Log.Message("Host name: {0}", _Name);

            // One list is reused for all three child kinds, so each block copies it with ToArray
            // and clears it before the next block starts.
            var refs = new List<Guid>();

            // fill in group refs
            {
               // Path is quoted as a PowerShell single-quoted literal; the doubled braces in the
               // format string produce literal braces for the script block.
               var querygroup = CVmmQuery.CreatePipeQuery("Get-VMHostGroup", string.Format("where {{$_.ParentHostGroup.Path -eq {0}}}", QuotePsString(path)));
               foreach (var item in _Server.Invoker.Invoke(querygroup))
               {
                  refs.Add((Guid)item.Properties["ID"].Value);
               }

               m_childGroupRefs = refs.ToArray();
               refs.Clear();
            }

            // fill in host refs
            {
               var queryhost = CVmmQuery.CreatePipeQuery("Get-VMHost", string.Format("where {{ $_.VMHostGroup.Path -eq {0}}}", QuotePsString(path)));
               foreach (var item in _Server.Invoker.Invoke(queryhost))
               {
                  // A failure on one host, including one inside CSVHost construction, is logged
                  // and that host is skipped, so the remaining hosts are still collected.
                  try
                  {
                     // check clustered state
                     if (item.Properties["HostCluster"].Value == null)
                     {
                        // only if not clustered
                        CSVHost sh = new CSVHost(this, item);
                        // A CSVHost is built here only to read HyperVEnabled; hosts without
                        // Hyper-V are left out.
                        if (sh.HyperVEnabled)
                        {
                           refs.Add(sh.ID);
                        }
                     }
                  }
                  catch (Exception e)
                  {
                     Log.Exception(e);
                  }
               }

               m_childHostRefs = refs.ToArray();
               refs.Clear();
            }

            // fill in cluster refs
            {
               var querycluster = CVmmQuery.CreatePipeQuery("Get-VMHostCluster", string.Format("where {{ $_.HostGroup.Path -eq {0}}}", QuotePsString(path)));
               foreach (var item in _Server.Invoker.Invoke(querycluster))
               {
                  try
                  {
                     // Same per-item handling as for hosts: clusters that fail the check or throw
                     // are left out.
                     if (CSVCluster.CheckIsHyperVCluster(item))
                     {
                        refs.Add((Guid)item.Properties["ID"].Value);
                     }
                  }
                  catch (Exception e)
                  {
                     Log.Exception(e);
                  }
               }

               m_childClusterRefs = refs.ToArray();
               refs.Clear();
            }
         }
         catch (Exception e)
         {
            // Errors outside the per-item handlers, such as a failed child-group query, are logged
            // and rethrown; any child array not yet reassigned keeps its earlier value.
            Log.Exception(e);
            throw;
         }
      }

      /// <summary>
      /// Builds a single-quoted PowerShell literal by doubling embedded quotes. This includes
      /// U+2018 to U+201B, which PowerShell also treats as single quotes. For example, a'b becomes
      /// 'a''b', and null becomes an empty literal.
      /// </summary>
      private static string QuotePsString(string value)
      {
         if (value == null)
         {
            return "''";
         }
         return "'" + value.Replace("'", "''").Replace("\u2018", "\u2018\u2018").Replace("\u2019", "\u2019\u2019").Replace("\u201A", "\u201A\u201A").Replace("\u201B", "\u201B\u201B") + "'";
      }

      private void FillIsRootGroup()
      {
         // Unboxing throws if IsRoot is null or is not a bool.
         _IsRootGroup = (bool)_Object.Properties["IsRoot"].Value;
      }

      private void FillDescription()
      {
         _Description = (string)_Object.Properties["Description"].Value;
      }
   }
}
