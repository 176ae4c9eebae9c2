using System;
using System.IO;
using Microsoft.Win32;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Where the product's programs write their logs.
    /// </summary>
    public static class LogOptions
    {
        private const string LogDirValueName = "LogDirectory";

        /// <summary>
        /// The "LogDirectory" value under HKLM\<paramref name="regSubKey"/> when it is set; otherwise the
        /// product folder under the machine's program data (Windows) or the user's local data (elsewhere).
        /// </summary>
        public static string GetPreferedLogDir(string regSubKey)
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(regSubKey))
            {
                string dir = key == null ? null : key.GetValue(LogDirValueName) as string;
                if (!string.IsNullOrEmpty(dir))
                    return dir;
            }
            Environment.SpecialFolder root = Path.DirectorySeparatorChar == '\\'
                ? Environment.SpecialFolder.CommonApplicationData
                : Environment.SpecialFolder.LocalApplicationData;
            return Path.Combine(Path.Combine(Environment.GetFolderPath(root), "CyleNo"), "Backup");
        }
    }
}
