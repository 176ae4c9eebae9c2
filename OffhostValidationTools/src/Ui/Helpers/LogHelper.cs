/*
 * Starts a new file log for the program. The log name is made file-name-safe by replacing each
 * invalid file-name character and each space with an underscore. It is then joined to the
 * directory that LogOptions chooses for the given key path. NewDefaultLog names the log after the
 * executing assembly, so an assembly named Tool gives Tool.log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using Cyleno.Backup.Common;

namespace OffhostValidationTools.Ui.Helpers
{
    internal static class LogHelper
    {
        public static void NewFileLogByName(string logName)
        {
            string fullPath = GetPreferedLogPath(logName);
            Log.NewFileLog(fullPath);
        }

        public static void NewDefaultLog()
        {
            string defaultLog = Assembly.GetExecutingAssembly().GetName().Name + ".log";
            NewFileLogByName(defaultLog);
        }

        private static string GetPreferedLogPath(string logName)
        {
            List<char> chars = new List<char>(Path.GetInvalidFileNameChars());
            chars.Add(' ');
            // For example, "my log.txt" becomes "my_log.txt".
            logName = ReplaceAll(logName, "_", chars);
            string logDir = GetPreferedLogDir();
            return Path.Combine(logDir, logName);
        }

        private static String GetPreferedLogDir()
        {
            return LogOptions.GetPreferedLogDir("SOFTWARE\\CyleNo\\Cyleno Backup and Replication");
        }

        /// <summary>
        /// Each matching character is replaced by the whole newValue string. An empty input returns
        /// an empty string.
        /// </summary>
        private static String ReplaceAll(String str, String newValue, ICollection<char> oldValues)
        {
            StringBuilder sb = new StringBuilder(str.Length);
            for(int i = 0; i < str.Length; i++)
            {
                if(oldValues.Contains(str[i]))
                {
                    sb.Append(newValue);
                }
                else
                {
                    sb.Append(str[i]);
                }
            }
            return sb.ToString();
        }
    }
}
