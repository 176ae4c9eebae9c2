namespace Cyleno.Backup.Interaction.Management
{
    /// <summary>
    /// The records of a task log added or changed since a given update number, and the number to ask from next time.
    /// </summary>
    public class CTaskLogUpdates
    {
        public CTaskLogUpdates(CTaskLogRecord[] updatedRecords, ulong updateUsn)
        {
            UpdatedRecords = updatedRecords;
            UpdateUSN = updateUsn;
        }

        public CTaskLogRecord[] UpdatedRecords { get; private set; }

        public ulong UpdateUSN { get; private set; }
    }
}
