using System;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// Identity of a Hyper-V virtual machine: the VM's own id (its VmID), the same on every manager that sees the VM.
    /// </summary>
    public class CHvVmID
    {
        private readonly Guid _vmId;

        public CHvVmID(Guid vmId)
        {
            _vmId = vmId;
        }

        /// <summary>
        /// The id in the form Hyper-V and VMM show it, e.g. 6f3c0f3e-7b0e-4f0a-9d55-1a2b3c4d5e6f.
        /// </summary>
        public override string ToString()
        {
            return _vmId.ToString("D");
        }
    }
}
