/*
 * Works out which host volumes can be test-snapshotted and with which VSS provider, and records a
 * status for each volume in the host validation result. GetSnapshotRequests first marks every
 * volume with an "n/a" warning. It continues only when the host has a hardware or fileshare
 * provider. In that case it groups the VMs by the local volumes and SMB shares that hold their
 * files, then turns each volume into a request paired with a compatible hardware provider.
 * Volumes, VMs, providers, disks and the compatibility matrix all come from the shared host
 * context. When no such provider exists, it adds vendor hints for the disks and returns no
 * requests.
 */
using System;
using System.Collections.Generic;
using System.Security;
using Cyleno.Backup.Core;
using Cyleno.Backup.ProxyProvider;
using Cyleno.Backup.Common;
using Cyleno.Backup.Model;

namespace OffhostValidationTools
{
   /// <summary>
   /// Holds read-only references to the host context, the task log and the host name used as a
   /// prefix in every message.
   /// </summary>
   internal class CHvHostVolumeChecker
   {
      CHvHostValidationCtx _hostCtx;
      CToolTaskLog         _toolTaskLog;
      string               _hostName;

      internal CHvHostVolumeChecker(CHvHostValidationCtx hostCtx, string hostName, CToolTaskLog toolTaskLog)
      {
         _hostCtx     = hostCtx;
         _toolTaskLog = toolTaskLog;
         _hostName    = hostName;
      }

      /// <summary>
      /// True when any provider known to the host reports itself as hardware; an empty provider
      /// array gives false.
      /// </summary>
      internal bool IsHwProviderExists { get { return Array.Exists<CVssProviderWmiInfo>( _hostCtx.VssProviders
                                                                                       , delegate( CVssProviderWmiInfo provider ) {
                                                                                            return provider.IsHardware(); } ); } }

      /// <summary>
      /// True when any known provider reports itself as a fileshare provider.
      /// </summary>
      internal bool IsSMBProviderExists{ get { return Array.Exists<CVssProviderWmiInfo>( _hostCtx.VssProviders
                                                                                       , delegate( CVssProviderWmiInfo provider ) {
                                                                                            return provider.IsFileshare(); } ); } }

      internal CVolumeSnapshotRequest[] GetSnapshotRequests(CHostValidationXmlResult hostResult)
      {
         ToolLog.Message("[{0}] Getting test snapshot request.", _hostName );
         using ( CTaskLogTrace tlog = new CTaskLogTrace( _toolTaskLog.TaskLog, "[TBD][{0}] Getting volumes for test snapshot.", _hostName ) )
         {
            try
            {
               // Every volume starts with an "n/a" warning, so a volume that later gets no other
               // status keeps this default in the result.
               DumpVolumes(hostResult, "n/a");
               if ( IsHwProviderExists )
               {
                  CVolumeSnapshotRequest[] requestList = GetSnapshotRequestsImpl(hostResult);
                  tlog.Ok();
                  return requestList;
               }
               else
               if ( IsSMBProviderExists )
               {
                  ToolLog.Warning("[{0}] Hardware provider on host was not found on host. But Fileshare provider exists.",_hostName);
                  tlog.Warning("[TBD] Hardware provider on host was not found on host. But Fileshare provider exists.");
                  CVolumeSnapshotRequest[] requestList = GetSnapshotRequestsImpl(hostResult);
                  tlog.Ok();
                  return requestList;
               }
               ToolLog.Warning("[{0}] Hardware provider on host was not found on host.", _hostName );
               DumpDisksHelp(hostResult);
               // Overwrites the earlier "n/a" status of every volume with the missing-provider
               // warning.
               DumpVolumes(hostResult,"[TBD] Hardware vss provider was not found on host.");
               tlog.Warning("[TBD] Hardware vss provider was not found on host.");
               // An empty array tells the caller there is nothing to test on this host.
               return new CVolumeSnapshotRequest[0];
            }
            catch( Exception ex)
            {
               tlog.Fail(ex);
               // The trace is marked failed before the rethrow, and the using block then closes
               // it.
               throw;
            }
         }
      }

      /// <summary>
      /// Returns the local-volume requests first, followed by any SMB requests.
      /// </summary>
      internal CVolumeSnapshotRequest[] GetSnapshotRequestsImpl(CHostValidationXmlResult hostResult)
      { 
         List<CVolumeSnapshotRequest> result = new List<CVolumeSnapshotRequest>();
         Dictionary<CVolumeInfo, List<string>> vmVolMap     = GroupVmsByVolumes(hostResult);
         Dictionary<CSmbV3FileShare, List<string>> vmSmbMap = GroupVmsBySmbShares(hostResult);

         result.AddRange(CreateVolumeSnapshotRequestForVolumes(hostResult, vmVolMap));
         result.AddRange(CreateVolumeSnapshotRequestForSMB(hostResult, vmSmbMap));

         return result.ToArray();
      }

      private CVolumeSnapshotRequest[] CreateVolumeSnapshotRequestForVolumes(CHostValidationXmlResult hostResult, Dictionary<CVolumeInfo, List<string>> volumeMap)
      {
         List<CVolumeSnapshotRequest> result = new List<CVolumeSnapshotRequest>();
         foreach( CVolumeInfo hvVol in _hostCtx.Volumes )
         {
            // Cluster shared volume paths skip the VM check, so they go on to provider selection
            // even when no VM was mapped to them.
            if (!CHvUtils.IsCsvPath(hvVol.MountPoint))
            {
               // Reference equality is enough for this lookup, because the map keys come from
               // FindVolumeByMountPoint, which returns the same objects from _hostCtx.Volumes that
               // this loop walks.
               if ( volumeMap.ContainsKey(hvVol) == false || volumeMap[hvVol].Count == 0)
               {
                  ToolLog.Message("[{0}] Volume '{1}' skipped, VM's on volume was not found.", _hostName, hvVol.MountPoint);
                  _toolTaskLog.AddSucceeded("[TBD][{0}] Volume '{1}' skipped.", _hostName, hvVol.MountPoint);
                  hostResult.SetVolumeSucceeded(hvVol.MountPoint, "[TBD] Volume skipped, VM's on volume was not found.");
                  continue;
               }
            }

            // A volume with no compatible hardware provider gets a warning and no request, so it
            // is never snapshotted.
            CVssProviderWmiInfo hwProvider = FindHwProvider(hvVol);

            if (hwProvider == null)
            {
               ToolLog.Warning("[TBD][{0}] Hardware vss provider for volume '{1}' was not found. But vm's are located on this volume.", _hostName, hvVol.MountPoint);
               _toolTaskLog.AddWarning("[TBD][{0}] Hardware provider for volume '{1}' was not found, but vm's are located on this volume.", _hostName, hvVol.MountPoint);
               hostResult.SetVolumeWarning(hvVol.MountPoint, "[TBD] Hardware vss provider was not found, but vm's are located on this volume.");
            }
            else
            {
               ToolLog.Message("[{0}] Vss provider '{1}'( id: '{2}' ) was selected for volume '{3}'.", _hostName, hwProvider.Name, hwProvider.Id, hvVol.MountPoint);
               // Each request pairs the volume mount point with the id of the provider that will
               // take the snapshot.
               result.Add(new CVolumeSnapshotRequest(hvVol.MountPoint, hwProvider.Id));
            }
         }

         return result.ToArray();
      }

      private CVolumeSnapshotRequest[] CreateVolumeSnapshotRequestForSMB(CHostValidationXmlResult hostResult, Dictionary<CSmbV3FileShare, List<string>> smbVolumeMap)
      {
         List<CVolumeSnapshotRequest> result = new List<CVolumeSnapshotRequest>();

         return result.ToArray();
      }

      /// <summary>
      /// Maps each local volume to the distinct VM component names with files on it, leaving out
      /// SMB paths. For example, VM A with files on volumes V1 and V2 and VM B with files on V2
      /// give {V1: [A], V2: [A, B]}.
      /// </summary>
      Dictionary<CVolumeInfo, List<string>> GroupVmsByVolumes(CHostValidationXmlResult hostResult)
      {
         Dictionary<CVolumeInfo, List<string>> result = new Dictionary<CVolumeInfo,List<string>>();
         foreach (CHvWriterVmFileGroup vm in _hostCtx.VmsFiles)
         {
            string[] vmMounts = GetVolMountPoints(vm);
            foreach (string volMountPoint in vmMounts)
            {
               if ( false == CSmbUtils.IsSmbPath(volMountPoint) )
               {
                  CVolumeInfo hvVol = FindVolumeByMountPoint(volMountPoint);
                  // A mount point that matches no known volume produces a warning in all three
                  // logs, and that VM is left out of the map for this path.
                  if (hvVol == null)
                  {
                     ToolLog.Error("[{0}] Volume by mount point '{1}' was not found. Vm '{2}' is located on this volume.", _hostName, volMountPoint, vm.ComponentName);
                     _toolTaskLog.AddWarning("[TBD][{0}] Volume by mount point '{1}' was not found. VmId: '{2}'.", _hostName, volMountPoint, vm.ComponentName);
                     hostResult.AddWarning("[TBD][{0}] Volume by mount point '{1}' was not found. VmId: '{2}'.", _hostName, volMountPoint, vm.ComponentName);
                  }
                  else
                  {
                     if (false == result.ContainsKey(hvVol))
                        result[hvVol] = new List<string>();

                     string vmId = vm.ComponentName;
                     // A VM with several file lists on the same volume is listed only once under
                     // it.
                     if (false == result[hvVol].Contains(vmId))
                        result[hvVol].Add(vmId);
                  }
               }
            }
         }
         return result;
      }

      /// <summary>
      /// Mirrors GroupVmsByVolumes for SMB paths, with shares resolved through a lookup cache
      /// against the host.
      /// </summary>
      private Dictionary<CSmbV3FileShare, List<string>> GroupVmsBySmbShares(CHostValidationXmlResult hostResult)
      {
         Dictionary<CSmbV3FileShare, List<string>> result = new Dictionary<CSmbV3FileShare, List<string>>();
         foreach (CHvWriterVmFileGroup vm in _hostCtx.VmsFiles)
         {
            string[] vmMounts = GetVolMountPoints(vm);
            foreach (string volMountPoint in vmMounts)
            {
               if (CSmbUtils.IsSmbPath(volMountPoint))
               {
                  CSmbLookupCache smbCache = new CSmbLookupCache();
                  CHvDbHost        hvHost  = new CHvDbHost(_hostCtx.Host.Info);
                  CSmbV3FileShare  share   = smbCache.LookupShare(hvHost, volMountPoint);
                  // Whether VMs on the same share end up under one key depends on how
                  // CSmbV3FileShare compares for equality.
                  if (false == result.ContainsKey(share))
                     result[share] = new List<string>();

                  string vmId = vm.ComponentName;
                  if (false == result[share].Contains(vmId))
                     result[share].Add(vmId);
               }
            }
         }
         return result;
      }

      /// <summary>
      /// Returns the distinct volume mount points of the folders in the VM's file lists, in
      /// first-seen order, with duplicates filtered through PathEx.Contains.
      /// </summary>
      public string[] GetVolMountPoints(CHvWriterVmFileGroup vmInfo)
      {
         List<string> result = new List<string>();
         foreach (CHvWriterFilesList list in vmInfo.FileLists)
         {
            string mountPoint = CHvUtils.GetVolMountPointByPath(list.FolderPath);
            if (false == PathEx.Contains(result, mountPoint))
               result.Add(mountPoint);
         }
         return result.ToArray();
      }

      /// <summary>
      /// Takes the provider ids the compatibility matrix allows for this volume and resolves them
      /// among the host's known providers. It returns the first of these that is hardware, or null
      /// if there is none.
      /// </summary>
      CVssProviderWmiInfo FindHwProvider( CVolumeInfo volumeInfo )
      {
         Guid[]               providerArr = CVolumeVssProviderCompatInfo.GetProviders4Volume(_hostCtx.ProviderCompatMatrix, volumeInfo.MountPoint);
         CVssProviderWmiInfo[] provInfoArr = CVssProviderWmiInfo.SelectByIDs(providerArr, _hostCtx.VssProviders);
         foreach (CVssProviderWmiInfo providerInfo in provInfoArr)
         if (providerInfo.IsHardware())
            return providerInfo;
         return null;
      }

      /// <summary>
      /// Matches mount points case-insensitively with invariant culture and returns null when no
      /// volume matches.
      /// </summary>
      CVolumeInfo FindVolumeByMountPoint( string mountPoint )
      {
         return Array.Find<CVolumeInfo>( _hostCtx.Volumes, delegate( CVolumeInfo checkingVol )
                                                           {
                                                              return String.Equals( checkingVol.MountPoint, mountPoint, StringComparison.InvariantCultureIgnoreCase);
                                                           } );
      }

      /// <summary>
      /// Sets the same warning text on every host volume, replacing whatever status each had.
      /// </summary>
      public void DumpVolumes(CHostValidationXmlResult hostResult, String msgResult)
      {
         foreach ( CVolumeInfo volInfo in _hostCtx.Volumes )
            hostResult.SetVolumeWarning(volInfo.MountPoint, msgResult);
      }

      /// <summary>
      /// For each disk whose controller inquiry maps to a known vendor, adds a hint warning to the
      /// task log and host result; a disk with an empty name is shown as "unknown".
      /// </summary>
      internal void DumpDisksHelp(CHostValidationXmlResult hostResult)
      {
         foreach (CDiskDescriptor disk in _hostCtx.Disks)
         {
            EInquiryVendor vendor = CInquiryUtils.GetVendor(disk.ControllerInquiry.ToString());
            if (vendor != EInquiryVendor.None)
            {
               _toolTaskLog.AddWarning("[TBD][{0}] To see supported vss providers for disk '{1}' go to http://www.vendor.example/deviceId={2}", _hostName, ((String.IsNullOrEmpty(disk.Name))?"unknown":disk.Name), disk.DeviceId);
               hostResult.AddWarning("[TBD][{0}] To see supported vss providers for disk '{1}' go to http://www.vendor.example", _hostName, ((String.IsNullOrEmpty(disk.Name)) ? "unknown" : disk.Name), disk.DeviceId);
            }
         }
      }
  }
}
