/*
 * Static wrappers over Log that put "[Validation] " before each message text so this tool's
 * entries can be told apart. The class is abstract and has only static members, so callers use it
 * without an instance.
 */
using System;
using Cyleno.Backup.Common;

namespace OffhostValidationTools
{
    internal abstract class ToolLog
    {
        private const string msgPrefix = "[Validation] ";

        public static void Message(string text, params object[] args)
        {
            Log.Message(msgPrefix + text, args);
        }

        public static void Trace(string text, params object[] args)
        {
            Log.Trace(msgPrefix + text, args);
        }

        /// <summary>
        /// Passes the exception on with no prefix, since no text is given.
        /// </summary>
        public static void Exception(Exception exc)
        {
            Log.Exception(exc);
        }

        public static void Exception(Exception exc, string text, params object[] args)
        {
            Log.Exception(exc, msgPrefix + text, args);
        }

        public static void Warning(string text, params object[] args)
        {
            Log.Warning(msgPrefix + text, args);
        }

        public static void Error(string text, params object[] args)
        {
            Log.Error(msgPrefix + text, args);
        }

        public static void TabMessage(int tabsNum, string text, params object[] args)
        {
            // Unlike the other methods, this one formats the prefixed text with args through
            // FormatSafeObjects and hands Log only the finished string.
            Log.TabMessage(tabsNum, (msgPrefix + text).FormatSafeObjects(args));
        }
    }
}
