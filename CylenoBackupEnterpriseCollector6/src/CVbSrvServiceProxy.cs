/*
 * Entry point that opens a management connection to a server and hands out sessions. Each session
 * gets its own invoker, built from the opened session and the server version that the proxy
 * reports.
 */
using Cyleno.Backup.EnterpriseCollector.Common;
using Cyleno.Backup.Interaction.Management;
using Cyleno.Backup.Interaction.Management.Client;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.EnterpriseCollector._65
{
    public class CVbSrvServiceProxy : IVbSrvService
    {
        private ICylenoBackupService _proxy;
        private CRemoteObjRef _objRef = new CRemoteObjRef("Management.ICylenoBackupService", System.Guid.Empty);

        /// <summary>
        /// The constructor is private, so instances come only from Create; a null vbSrvVersion
        /// leaves the connection's remote API version unset.
        /// </summary>
        private CVbSrvServiceProxy(string conName,
                                   string hostName,
                                   int hostPort,
                                   System.Net.NetworkCredential creds,
                                   System.Version vbSrvVersion)
        {
            CConnection conn = new CConnection(conName, hostName, hostPort, creds);
            if (vbSrvVersion != null)
                conn.SetRemoteApiVersion(vbSrvVersion);
            _proxy = new CCylenoBackupServiceProxy(conn);
        }

        #region IVbSrvService Members
        System.Version IVbSrvService.GetSrvVersion()
        {
            return _proxy.GetSrvVersion();
        }

        IVbSrvSession IVbSrvService.OpenSession()
        {
            // OpenSession runs before GetSrvVersion because arguments are evaluated left to right.
            // The session's invoker uses this reported version, not the one passed to Create.
            return new CVbSrvSession(_proxy.OpenSession(), _proxy.GetSrvVersion());
        }

        #endregion

        public static IVbSrvService Create(string conName,
                                           string hostName,
                                           int hostPort,
                                           System.Net.NetworkCredential creds,
                                           System.Version vbSrvVersion)
        {
            return new CVbSrvServiceProxy(conName, hostName, hostPort, creds, vbSrvVersion);
        }
    }
}
