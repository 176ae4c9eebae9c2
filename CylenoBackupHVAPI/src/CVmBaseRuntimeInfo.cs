using Cyleno.Backup.Model;

namespace Cyleno.Backup.HVAPI
{
    // base container for all runtime data which not be serialized 
    public class CVmBaseRuntimeInfo
    {
        /// <summary>
        /// Readonly fields are set once by the constructor and never change after.
        /// </summary>
        public readonly string VmName;
        public readonly CHvVmID VmId;

        public CVmBaseRuntimeInfo(string vmName, CHvVmID vmId)
        {
            VmName = vmName;
            VmId = vmId;
        }
    }
}
