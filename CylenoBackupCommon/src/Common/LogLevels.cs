namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Detail level of a log line.
    /// </summary>
    public enum LogLevels
    {
        Standard = 0,
    }
}
