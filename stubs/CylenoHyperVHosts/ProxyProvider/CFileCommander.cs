// Stand-in: file transfer to a host; the host's disk is a local folder (the temp folder's CylenoHvHosts/<host>).
using System.IO;

namespace Cyleno.Backup.ProxyProvider
{
    public class CFileCommander
    {
        private readonly string _hostDir;

        internal CFileCommander(string hostDir)
        {
            _hostDir = hostDir;
        }

        public string GetUploadDir()
        {
            return Path.Combine(_hostDir, "Upload");
        }

        public void UploadFile(string localPath, string remotePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(remotePath));
            File.Copy(localPath, remotePath, true);
        }

        public void DeleteFile(string remotePath)
        {
            File.Delete(remotePath);
        }
    }
}
