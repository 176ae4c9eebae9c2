using System;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.Interaction.Management
{
    /// <summary>
    /// One management session on the server; its objects are reached through its remote caller.
    /// </summary>
    public interface ISession
    {
        Guid SessionUID { get; }

        IRemoteCaller GetRemoteCaller();
    }
}
