/*
 * Gathers what is needed to validate one Hv host and bundles it into a CHvHostValidationCtx.
 * LoadCtx creates a loader bound to the host and task log, then runs five collection steps in
 * sequence: vss providers over WMI, disks, volumes, VM file groups from the host's writer
 * document, and finally a volume-to-provider compatibility matrix built from the volumes and
 * providers already collected. Every step has the same shape: a tool log line, a task log trace, a
 * dump of what was found, the trace marked Ok or Fail, and a rethrow, so the first failure aborts
 * the whole load.
 */
using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.Core;
using Cyleno.Backup.ProxyProvider;
using Cyleno.Backup.Core.Components.TasksFramework;
using Cyleno.Backup.Model;

namespace OffhostValidationTools
{
   internal class CHvHostValidationCtxLoader
   {
      private CHost _host;
      private CToolTaskLog _toolTaskLog;

      private CHvHostValidationCtxLoader (CHost host, CToolTaskLog toolTaskLog)
      {
         _host = host;
         _toolTaskLog = toolTaskLog;
      }

      private CVssProviderWmiInfo[] LoadVssProviders ()
      {
         ToolLog.Message("[{0}] Collecting vss providers.", _host.Name);
         // The trace is disposed on every path; Ok is reached only after the providers are
         // enumerated and logged, otherwise the catch marks the trace failed before the exception
         // leaves.
         using (CTaskLogTrace trace = new CTaskLogTrace(_toolTaskLog.TaskLog, "[TBD][{0}] Collecting vss providers.", _host.Name))
         {
            try
            {
               // The WMI helper is opened with the host's connection points and proxy service
               // credentials, and is disposed as soon as the providers are read or the enumeration
               // throws.
               using(CHostWmiUtils wmiUtils = new CHostWmiUtils(_host.Name, _host.GetConnPoints(), _host.ProxyServicesCreds))
               {
                  CVssProviderWmiInfo[] providers = wmiUtils.EnumVssProviders();
                  LogVssProviders(providers);
                  
                  trace.Ok();
                  return providers;
               }
            }
            catch (Exception e)
            {
               trace.Fail(e);
               // A bare throw keeps the original stack trace, so the caller decides how the
               // failure is reported.
               throw;
            }
         }
      }

      private void LogVssProviders(CVssProviderWmiInfo[] providers)
      {
         ToolLog.TabMessage(0, "[{0}] The following vss providers was found on host:", _host.Name);
         foreach (CVssProviderWmiInfo provider in providers)
         {
            ToolLog.TabMessage(1, "[{0}] Provider '{1}'. Id: '{2}'", _host.Name, provider.Name, provider.Id.ToString());
         }
      }

      private CDiskDescriptor[] LoadDisks()
      {
         ToolLog.Message("[{0}] Collecting disks information.", _host.Name);
         using (CTaskLogTrace trace = new CTaskLogTrace(_toolTaskLog.TaskLog, "[TBD][{0}] Collecting disks information.", _host.Name))
         {
            try
            {
               CWinDiskEnumerator enumerator = new CWinDiskEnumerator();
               CDiskDescriptor[] disks = enumerator.EnumDisks(_host);
               LogDisks(disks);
               
               trace.Ok();
               return disks;
            }
            catch (Exception e)
            {
               trace.Fail(e);
               throw;
            }
         }
      }

      private void LogDisks(CDiskDescriptor[] disks)
      {
         ToolLog.TabMessage(0, "[{0}] The following disks was found on host:", _host.Name);
         foreach (CDiskDescriptor disk in disks)
         {
            ToolLog.TabMessage(1, "[{0}] Disk id '{1}'.", _host.Name, disk.DeviceId);
         }
      }

      private CVolumeInfo[] LoadVolumes ()
      {
         ToolLog.Message("[{0}] Collecting volumes information.", _host.Name);
         using (CTaskLogTrace trace = new CTaskLogTrace(_toolTaskLog.TaskLog, "[TBD][{0}] Collecting volumes information.", _host.Name))
         {
            try
            {
               CWinVolumesEnumerator enumerator = new CWinVolumesEnumerator();
               CVolumeInfo[] volumes = enumerator.EnumVolumes(_host);
               LogVolumes(volumes);
               
               trace.Ok();
               return volumes;
            }
            catch (Exception e)
            {
               trace.Fail(e);
               throw;
            }
         }
      }

      private void LogVolumes(CVolumeInfo[] volumes)
      {
         ToolLog.TabMessage(0, "[{0}] The following volumes was found on host:", _host.Name);
         foreach (CVolumeInfo volume in volumes)
         {
            ToolLog.TabMessage(1, "[{0}] Volume mount point '{1}'.", _host.Name, volume.MountPoint);
         }
      }

      private CHvWriterVmFileGroup[] LoadVmsFiles ()
      {
         ToolLog.Message("[{0}] Collecting VMs information.", _host.Name);
         using (CTaskLogTrace trace = new CTaskLogTrace(_toolTaskLog.TaskLog, "[TBD][{0}] Collecting VMs information.", _host.Name))
         {
            try
            {
               // The writer document comes from a new docs cache for a CHvDbHost built from the
               // host's info; its VM infos give the file groups, which are logged by component
               // name.
               CHvWriterDocsCache cache = new CHvWriterDocsCache();
               CHvDbHost dbHost = new CHvDbHost(_host.Info);
               CHvWriterDocument writerDoc = cache.GetWriterDoc(dbHost);
               CHvWriterVmFileGroup[] vmsFiles = writerDoc.GetVmInfos();
               LogVms(vmsFiles);
               
               trace.Ok();
               return vmsFiles;
            }
            catch (Exception e)
            {
               trace.Fail(e);
               throw;
            }
         }
      }

      private void LogVms(CHvWriterVmFileGroup[] vmsFiles)
      {
         ToolLog.TabMessage(0, "[{0}] The following VMs was found on host:", _host.Name);
         foreach (CHvWriterVmFileGroup vmFile in vmsFiles)
         {
            ToolLog.TabMessage(1, "[{0}] VM id '{1}'.", _host.Name, vmFile.ComponentName);
         }
      }

      /// <summary>
      /// Depends on the volume and provider arrays from the earlier steps: their mount points and
      /// provider ids are passed to the integrator's vss info collector, which returns entries
      /// pairing a provider id with a volume path.
      /// </summary>
      private CVolumeVssProviderCompatInfo[] LoadProviderCompatMatrix (CVolumeInfo[] volumes, CVssProviderWmiInfo[] vssProviders)
      {
         ToolLog.Message("[{0}] Collecting vss compatibility matrix.", _host.Name);
         using (CTaskLogTrace trace = new CTaskLogTrace(_toolTaskLog.TaskLog, "[TBD][{0}] Collecting vss providers additional info.", _host.Name))
         {
            try
            {
               // The integrator is created for this host and disposed once the matrix is returned
               // or the call fails.
               using (CCylenoHvIntegrator integrator = CHvUtils.CreateHvIntegrator(_host))
               {
                  CCylenoHvVssInfoCollector vssCollector = integrator.CreateVssInfoCollector();
                  CVolumeVssProviderCompatInfo[]  compatMatrix = vssCollector.EnumSupportedVolumeProviders(CVolumeInfo.GetMountPoints(volumes),
                                                                               CVssProviderWmiInfo.GetIDs(vssProviders));
                  LogProviderCompatMatrix(compatMatrix);
                 
                  trace.Ok();
                  return compatMatrix;
               }
            }
            catch (Exception e)
            {
               trace.Fail(e);
               throw;
            }
         }
      }

      private void LogProviderCompatMatrix (CVolumeVssProviderCompatInfo[] compatMatrix)
      {
         ToolLog.TabMessage(0, "[{0}] Compatibility matrix:", _host.Name);
         // Writes one indented line per entry, so provider P listed for volumes C:\ and D:\ yields
         // two lines.
         foreach(CVolumeVssProviderCompatInfo item in compatMatrix)
         {
            ToolLog.TabMessage(1, "[{0}] Vss provider '{1}' supported volume '{2}'.", _host.Name, item.ProviderId.ToString(),
               item.VolumePath);
         }
      }

      /// <summary>
      /// Only the last step needs an earlier result, since it consumes the volume and provider
      /// arrays; any exception stops the load, so no partial context is built and the exception
      /// reaches the caller.
      /// </summary>
      internal static CHvHostValidationCtx LoadCtx (CHost hvHost, CToolTaskLog toolTaskLog, CHostValidationXmlResult hostResult)
      {
         CHvHostValidationCtxLoader loader = new CHvHostValidationCtxLoader(hvHost, toolTaskLog);
         ToolLog.Message("[{0}] Loading context for host.", hvHost.Name);
         CVssProviderWmiInfo[] vssProviders = loader.LoadVssProviders();
         CDiskDescriptor[] disks = loader.LoadDisks();
         CVolumeInfo[] volumes = loader.LoadVolumes();
         CHvWriterVmFileGroup[] vmsFiles = loader.LoadVmsFiles();
         CVolumeVssProviderCompatInfo[] compatMatrix = loader.LoadProviderCompatMatrix(volumes, vssProviders);

         // The context holds the host and the five collected arrays exactly as the steps returned
         // them.
         return new CHvHostValidationCtx(hvHost, vssProviders, disks, volumes, vmsFiles, compatMatrix);
      }
   }
}
