using System;

namespace Cyleno.Backup.Interaction.Management
{
    /// <summary>
    /// The backup server's management service: the root that opens sessions.
    /// </summary>
    public interface ICylenoBackupService
    {
        Version GetSrvVersion();

        ISession OpenSession();
    }
}
