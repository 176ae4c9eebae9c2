namespace Cyleno.Backup.Interaction.Management
{
    /// <summary>
    /// State of a task log record.
    /// </summary>
    public enum ETaskLogRecordStatus
    {
        EInProgress = 0,
        ESuccess,
        EWarning,
        EFailed,
    }
}
