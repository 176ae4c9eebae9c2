namespace Cyleno.Backup.ProxyProvider
{
    public static class CSmbUtils
    {
        /// <summary>
        /// True for a UNC path of a share ("\\server\share\..."); device paths ("\\?\", "\\.\") are not shares.
        /// </summary>
        public static bool IsSmbPath(string path)
        {
            return path.StartsWith(@"\\") && !path.StartsWith(@"\\?\") && !path.StartsWith(@"\\.\");
        }
    }
}
