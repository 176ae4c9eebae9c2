namespace Cyleno.Backup.Model
{
    /// <summary>
    /// An SMB 3 file share that holds VM files, known by its UNC path ("\\server\share").
    /// </summary>
    public class CSmbV3FileShare
    {
        public CSmbV3FileShare(string uncPath)
        {
            UncPath = uncPath;
        }

        public string UncPath { get; private set; }
    }
}
