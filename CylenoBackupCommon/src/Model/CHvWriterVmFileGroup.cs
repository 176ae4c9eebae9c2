using System.Collections.Generic;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// A VM's component in the Hyper-V VSS writer document: the VM id and the folders of its files.
    /// </summary>
    public class CHvWriterVmFileGroup
    {
        public CHvWriterVmFileGroup(string componentName, IEnumerable<CHvWriterFilesList> fileLists)
        {
            ComponentName = componentName;
            FileLists = fileLists;
        }

        public string ComponentName { get; private set; }

        public IEnumerable<CHvWriterFilesList> FileLists { get; private set; }
    }
}
