/*
 * Holds a connection flag, server name and URL, all set once by the constructor; the private
 * setters are used nowhere else in this class.
 */
namespace Cyleno.Backup.EnterpriseCollector.Common
{
    /// <summary>
    /// The enterprise server a backup server reports to.
    /// </summary>
    public class CVbSrvEntServerInfo
    {
        public CVbSrvEntServerInfo(bool isConnected, string serverName, string url)
        {
            IsConnected = isConnected;
            ServerName = serverName;
            Url = url;
        }

        public bool IsConnected { get; private set; }

        public string ServerName { get; private set; }

        public string Url { get; private set; }
    }
}
