using System;
using System.Diagnostics;
using System.Text.RegularExpressions;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Versions read from files.
    /// </summary>
    public static class VersionHelper
    {
        /// <summary>
        /// The product version in the file's version resource, e.g. 3.2.7510.0; any text after the numbers is dropped.
        /// </summary>
        public static Version ProductVersion(string filePath)
        {
            string text = FileVersionInfo.GetVersionInfo(filePath).ProductVersion;
            Match match = Regex.Match(text ?? string.Empty, @"^\s*\d+(\.\d+){1,3}");
            if (!match.Success)
                throw ExceptionFactory.Create("File '{0}' has no product version.", filePath);
            return new Version(match.Value.Trim());
        }
    }
}
