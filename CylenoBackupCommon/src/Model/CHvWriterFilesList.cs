namespace Cyleno.Backup.Model
{
    /// <summary>
    /// A folder of a VM's files, as the Hyper-V VSS writer lists it.
    /// </summary>
    public class CHvWriterFilesList
    {
        public CHvWriterFilesList(string folderPath)
        {
            FolderPath = folderPath;
        }

        public string FolderPath { get; private set; }
    }
}
