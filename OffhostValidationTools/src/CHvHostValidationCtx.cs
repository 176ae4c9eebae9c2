/*
 * Holds, for one host, the data a validation pass needs: VSS providers, disks, volumes, VM file
 * groups and a volume-to-provider compatibility matrix, all passed in once and exposed through
 * read-only properties.
 */
using Cyleno.Backup.Core;
using Cyleno.Backup.Model;
using Cyleno.Backup.ProxyProvider;

namespace OffhostValidationTools
{
    internal class CHvHostValidationCtx
    {
        private readonly CHost _host;
        private readonly CVssProviderWmiInfo[] _vssProviders;
        private readonly CDiskDescriptor[] _disks;
        private readonly CVolumeInfo[] _volumes;
        private readonly CHvWriterVmFileGroup[] _vmsFiles;
        private readonly CVolumeVssProviderCompatInfo[] _providerCompatMatrix;

        /// <summary>
        /// The arrays are kept as the caller's references, not copied, so later changes to their
        /// elements by the caller show through these properties; null arguments are stored as null.
        /// </summary>
        internal CHvHostValidationCtx(CHost hvHost, CVssProviderWmiInfo[] vssProviders, CDiskDescriptor[] disks, CVolumeInfo[] volumes, CHvWriterVmFileGroup[] vms, CVolumeVssProviderCompatInfo[] compatMatrix)
        {
            _host = hvHost;
            _vssProviders = vssProviders;
            _disks = disks;
            _volumes = volumes;
            _vmsFiles = vms;
            _providerCompatMatrix = compatMatrix;
        }

        public CHost Host
        {
            get { return _host; }
        }

        public CVssProviderWmiInfo[] VssProviders
        {
            get { return _vssProviders; }
        }

        public CDiskDescriptor[] Disks
        {
            get { return _disks; }
        }

        public CVolumeInfo[] Volumes
        {
            get { return _volumes; }
        }

        public CHvWriterVmFileGroup[] VmsFiles
        {
            get { return _vmsFiles; }
        }

        public CVolumeVssProviderCompatInfo[] ProviderCompatMatrix
        {
            get { return _providerCompatMatrix; }
        }
    }
}
