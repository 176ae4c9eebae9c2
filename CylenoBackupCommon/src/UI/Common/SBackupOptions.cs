namespace Cyleno.Backup.UI.Common
{
    /// <summary>
    /// Product-wide options of the user interface.
    /// </summary>
    public static class SBackupOptions
    {
        /// <summary>
        /// True for the full product, whose help is the standard one; the tools here ship with it.
        /// </summary>
        public static bool IsFullMode
        {
            get { return true; }
        }
    }
}
