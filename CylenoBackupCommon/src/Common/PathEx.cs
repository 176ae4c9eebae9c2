using System;
using System.Collections.Generic;
using System.IO;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Path helpers that work the same for local paths and for Windows paths of remote hosts.
    /// </summary>
    public static class PathEx
    {
        private static readonly char[] Separators = { '\\', '/' };

        /// <summary>
        /// True when the list holds the path, compared without case and trailing separator.
        /// </summary>
        public static bool Contains(List<string> paths, string path)
        {
            return paths.Exists(delegate(string p) { return string.Equals(p.TrimEnd(Separators), path.TrimEnd(Separators), StringComparison.OrdinalIgnoreCase); });
        }

        /// <summary>
        /// Joins the two with one separator, the kind the first path already uses.
        /// </summary>
        public static string CombineEx(string path1, string path2)
        {
            char separator = path1.IndexOf('\\') >= 0 && path1.IndexOf('/') < 0 ? '\\' : Path.DirectorySeparatorChar;
            return path1.TrimEnd(Separators) + separator + path2.TrimStart(Separators);
        }

        /// <summary>
        /// The file name with its extension, after the last separator of either kind.
        /// </summary>
        public static string GetBaseFileName(string path)
        {
            return path.Substring(path.LastIndexOfAny(Separators) + 1);
        }
    }
}
