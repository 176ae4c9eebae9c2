namespace Cyleno.Backup.Common
{
    public static class StringHelper
    {
        /// <summary>
        /// The text on one line: each line break becomes a space.
        /// </summary>
        public static string GetSingleLineStr(string text)
        {
            return text.Replace("\r\n", " ").Replace('\n', ' ').Replace('\r', ' ');
        }
    }
}
