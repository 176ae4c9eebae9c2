/*
 * Wraps one VM object from VMM PowerShell output. Construction reads only Name and ID and
 * registers the typed reference. Every other property is read from the stored object on first
 * access through a Fill method and then cached. A few methods instead run a fresh scalar query
 * through the server's invoker, keyed by the VM ID, so their answers reflect VMM at call time
 * rather than the stored object. GetDiskInfos walks each disk's parent chain to total used and
 * provisioned sizes and to list base disk paths.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using Cyleno.Backup.HVAPI.Wrappers;
using Cyleno.Backup.Model;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HVAPI.SCVMM
{
   public class CSVVM : CHVBase
   {
      /// <summary>
      /// Set directly by the host constructor; otherwise resolved on demand from HostId through the
      /// server.
      /// </summary>
      private CSVHost _ParentHost;
      private PSObject _Object;
      private string _Name;
      private Guid _ID;
      private string _Description;
      private Guid _VMID;
      private string _ConfigPath;
      private string _ResourceGroup;
      private string _VMResourceName;
      private string _VMResourceConfigName;
      private CSVHostDisk[] _PassThrougthDisks;
      /// <summary>
      /// Nullable value fields use null to mean not loaded, and so do reference fields; a property
      /// whose value is actually null is therefore read again on every access.
      /// </summary>
      private EVMStatus? _Status;
      private bool? _IsBackupEnabled;
      private string _Tag;
      private UInt64? _TotalSize;
      private string _GuestComputerName;
      private CSVOperatingSystem _OperatingSystem;
      private bool? _IsVMAdditionsInstalled;
      private bool? _IsHighlyAvailable;
      private CSVServer _Server;
      private CSVVMDisk[] _Disks;
      private string _OwnerName;
      private string _OwnerSID;

      /// <summary>
      /// Used when the VM is listed from the server; ParentHost is looked up later.
      /// </summary>
      internal CSVVM(CSVServer server, PSObject obj)
      {
         _Server = server;
         _Object = obj;
         Refresh();
      }

      internal CSVVM(CSVHost parent, PSObject obj)
      {
         _ParentHost = parent;
         _Server = _ParentHost.Server;
         _Object = obj;
         Refresh();
      }

      /// <summary>
      /// Static, so callers can screen raw objects before building a CSVVM; Status is unboxed as
      /// int and then cast to EVMStatus.
      /// </summary>
      internal static bool IsMissingOrDeleting(PSObject obj)
      {
         EVMStatus stat = (EVMStatus)((int)obj.Properties["Status"].Value);
         if ((EVMStatus.Missing == stat) || (EVMStatus.Deleting == stat))
         {
            return true;
         }
         return false;
      }

      public PSObject RawObject
      {
         get { return _Object; }
      }

      /// <summary>
      /// Rereads only Name and ID from the same stored object and calls Init again; lazily cached
      /// values are kept.
      /// </summary>
      public void Refresh()
      {
         try
         {
            _Name = (string)_Object.Properties["Name"].Value;
            _ID = (Guid)_Object.Properties["ID"].Value;

            // The ref is keyed by server name and VMM ID; the separate VmID property is not used
            // here.
            Init(new CHVRef(HvEntityTypes.ScVmmVm, _Server.ServerName, _ID.ToString()), new CHVBaseInfo(_ID.ToString(), _Name));

            Log.Message("VM Name = {0}", _Name);
         }
         catch (Exception e)
         {
            Log.Exception(e);
            throw;
         }
      }

      private void FillVMID()
      {
         // VmID arrives as a string and is parsed; a value that is not a GUID throws a
         // FormatException.
         _VMID = new Guid((string)_Object.Properties["VmID"].Value);
      }

      private void FillConfigPath()
      {
         _ConfigPath = (string)_Object.Properties["VMCPath"].Value;
      }

      private void FillResourceGroup()
      {
         _ResourceGroup = (string)_Object.Properties["VMResourceGroup"].Value;
      }

      private void FillTotalSize()
      {
         // The property must hold a boxed Int64; it is unboxed as Int64 and then converted to
         // UInt64.
         _TotalSize = (UInt64)((Int64)_Object.Properties["TotalSize"].Value);
      }

      private void FillGuestComputerName()
      {
         _GuestComputerName = (string)_Object.Properties["ComputerName"].Value;
      }


      private void FillOperatingSystem()
      {
         // Builds a CSVOperatingSystem, whose constructor runs its own reflection-based Refresh.
         _OperatingSystem = new CSVOperatingSystem(_Object.Properties["OperatingSystem"].Value);
      }

      private void FillIsVMAdditionsInstalled()
      {
         _IsVMAdditionsInstalled = (bool)_Object.Properties["HASVMAdditions"].Value;
      }

      private void FillIsHighlyAvailable()
      {
         _IsHighlyAvailable = (bool)_Object.Properties["IsHighlyAvailable"].Value;
      }

      private void FillParentHost()
      {
         Guid id = (Guid)_Object.Properties["HostId"].Value;
         // Resolves the ID through the server's host lookup; the result becomes the cached parent.
         _ParentHost = _Server.GetHostByID(id);
      }

      private void FillDescription()
      {
         _Description = (string)_Object.Properties["Description"].Value;
      }

      private void FillResourceName()
      {
         _VMResourceName = (string)_Object.Properties["VMResource"].Value;
      }

      private void FillResourceConfigName()
      {
         _VMResourceConfigName = (string)_Object.Properties["VMConfigResource"].Value;
      }

      private void FillPassThrougthDisks()
      {
         var arr = new List<CSVHostDisk>();

         // Enumerated through IEnumerable, so any collection type works; a null value throws.
         foreach (var item in (System.Collections.IEnumerable)_Object.Properties["PassThroughDisks"].Value)
         {
            arr.Add(new CSVHostDisk(item));
         }

         _PassThrougthDisks = arr.ToArray();
      }

      private void FillStatus()
      {
         _Status = (EVMStatus)((int)_Object.Properties["Status"].Value);
      }

      private void FillIsBackupEnabled()
      {
         _IsBackupEnabled = (bool)_Object.Properties["BackupEnabled"].Value;
      }

      private void FillTag()
      {
         _Tag = (string)_Object.Properties["Tag"].Value;
      }

      private void FillDisks()
      {
         var arr = new List<CSVVMDisk>();

         // Here the value must be an object[] array, unlike the pass-through disk list above.
         foreach (var item in (object[])_Object.Properties["VirtualDiskDrives"].Value)
         {
            arr.Add(new CSVVMDisk(item));
         }

         _Disks = arr.ToArray();
      }

      private void FillOwnerName()
      {
         _OwnerName = (string)_Object.Properties["Owner"].Value;
      }

      private void FillOwnerSID()
      {
         _OwnerSID = (string)_Object.Properties["OwnerSid"].Value;
      }

      public CSVHost ParentHost
      {
         get{
            if (_ParentHost == null)
            {
               FillParentHost();
            }
            return _ParentHost; 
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

      public string Description
      {
         get 
         {
            if (_Description == null)
            {
               FillDescription();
            }

            return _Description;
         }
      }

      public Guid VMID
      {
         get 
         {
            // Guid.Empty marks not loaded, so an empty VmID is parsed again on every access.
            if (_VMID == Guid.Empty)
            {
               FillVMID();
            }
            return _VMID;
         }
      }

      public string ConfigPath
      {
         get
         {
            if (_ConfigPath == null)
            {
               FillConfigPath();
            }
            return _ConfigPath;
         }
      }

      public string ResourceGroup
      {
         get
         {
            if (_ResourceGroup == null)
            {
               FillResourceGroup();
            }
            return _ResourceGroup;
         }
      }

      private string VMResourceName
      {
         get
         {
            if (_VMResourceName == null)
            {
               FillResourceName();
            }
            return _VMResourceName;
         }
      }

      public string VMResourceConfigName
      {
         get
         {
            if (_VMResourceConfigName == null)
            {
               FillResourceConfigName();
            }
            return _VMResourceConfigName;
         }
      }

      public CSVHostDisk[] PassThrougthDisks
      {
         get
         {
            if (_PassThrougthDisks == null)
            {
               FillPassThrougthDisks();
            }
            return _PassThrougthDisks;
         }
      }

      public EVMStatus Status 
      {
         get
         {
            if (!_Status.HasValue)
            {
               FillStatus();
            }
            return _Status.Value;
         }
      }

      public bool IsBackupEnabled
      {
         get
         {
            if (!_IsBackupEnabled.HasValue)
            {
               FillIsBackupEnabled();
            }
            return _IsBackupEnabled.Value;
         }
      }

      public string Tag
      {
         get
         {
            if (_Tag == null)
            {
               FillTag();
            }
            return _Tag;
         }
      }

      public UInt64 TotalSize
      {
         get
         {
            if (_TotalSize == null)
            {
               FillTotalSize();
            }
            return _TotalSize.Value;
         }
      }

      public string GuestComputerName
      {
         get
         {
            if (_GuestComputerName == null)
            {
               FillGuestComputerName();
            }
            return _GuestComputerName;
         }

      }

      public CSVOperatingSystem OperatingSystem
      {
         get
         {
            if (_OperatingSystem == null)
            {
               FillOperatingSystem();
            }
            return _OperatingSystem;
         }
      }

      public bool IsVMAdditionsInstalled
      {
         get
         {
            if (_IsVMAdditionsInstalled == null)
            {
               FillIsVMAdditionsInstalled();
            }
            return _IsVMAdditionsInstalled.Value;
         }
      }

      public bool IsHighlyAvailable
      {
         get
         {
            if (_IsHighlyAvailable == null)
            {
               FillIsHighlyAvailable();
            }
            return _IsHighlyAvailable.Value;
         }
      }

      public CSVServer Server
      {
         get
         {
            return _Server;
         }
      }

      public CSVVMDisk[] Disks
      {
         get
         {
            if (_Disks == null)
            {
               FillDisks();
            }
            return _Disks;
         }
      }

      public string OwnerName
      {
         get
         {
            if (_OwnerName == null)
            {
               FillOwnerName();
            }
            return _OwnerName;
         }
      }

      public string OwnerSID
      {
         get
         {
            if (_OwnerSID == null)
            {
               FillOwnerSID();
            }
            return _OwnerSID;
         }
      }

      /// <summary>
      /// Only disks whose virtual disk can be found are counted; the rest are skipped.
      /// provisionedSize adds each top disk's MaxSize once, usedSize adds the Size of every disk in
      /// the parent chain, and the last disk in the chain adds its Location to vhds. Example: a
      /// differencing disk of Size 2 on a base of Size 10 adds 12 to used, the top disk's MaxSize
      /// to provisioned, and the base path to vhds.
      /// </summary>
      public void GetDiskInfos(List<string> vhds, out UInt64 usedSize, out UInt64 provisionedSize)
      {
         // The totals are reset, but vhds is only appended to, so the caller must clear it if
         // needed.
         usedSize = 0;
         provisionedSize = 0;

         foreach (var diskIt in Disks)
         {
            if (diskIt.FindVirtualDisk() != null)
            {
               provisionedSize += diskIt.VirtualDisk.MaxSize;

               // Walks from the attached disk up through ParentDisk until it reaches null.
               for (var itDisk = diskIt.VirtualDisk; itDisk != null; itDisk = itDisk.ParentDisk)
               {
                  if (itDisk.ParentDisk == null)
                  {
                     vhds.Add(itDisk.Location);
                  }

                  usedSize += (ulong)itDisk.Size;
               }
            }
         }
      }

      /// <summary>
      /// Queries VMM on every call instead of reading the stored object; the result is unboxed as
      /// Guid, so a null result throws.
      /// </summary>
      public Guid GetVmHostVmmId()
      {
         var qvm = CVmmQuery.GetVmPropQuery(_ID, "VmHost.ID");

         var objVmHostId = _Server.Invoker.InvokeScalar(qvm);

         return (Guid)objVmHostId;
      }

      /// <summary>
      /// Any query or cast failure returns "n/a" instead of throwing.
      /// </summary>
      public string SafeVmHostName()
      {
         try
         {
            var qvm = CVmmQuery.GetVmPropQuery(_ID, "VmHost.Name");

            var objHostname = _Server.Invoker.InvokeScalar(qvm);

            return (string)objHostname;
         }
         catch (Exception)
         {
            return "n/a";
         }
      }

      /// <summary>
      /// A null result means the VM's host has no cluster, so this returns false with
      /// parentClusterId left at Guid.Empty; query errors are not caught here.
      /// </summary>
      public bool FindParentClusterRef(out Guid parentClusterId)
      {
         parentClusterId = Guid.Empty;

         var qvm = CVmmQuery.GetVmPropQuery(_ID, "VmHost.HostCluster.ID");
         var objClusterId = _Server.Invoker.InvokeScalar(qvm);
         if (objClusterId == null)
         {
            return false;
         }

         parentClusterId = (Guid)objClusterId;
         return true;
      }

      /// <summary>
      /// Returns "n/a" when the host has no cluster and "n/a (exc)" when the query or cast fails,
      /// so callers can tell the two cases apart.
      /// </summary>
      public string SafeParentClusterName()
      {
         try
         {
            var qvm = CVmmQuery.GetVmPropQuery(_ID, "VmHost.HostCluster.Name");
            
            var objClusterName = _Server.Invoker.InvokeScalar(qvm);

            if (objClusterName == null)
            {
               return "n/a";
            }
            return (string)objClusterName;
         }
         catch (Exception)
         {
            return "n/a (exc)";
         }
      }

      public bool FindMemSize(ref Int64 vmMemSize)
      {
         return false;
      }
   }
}
