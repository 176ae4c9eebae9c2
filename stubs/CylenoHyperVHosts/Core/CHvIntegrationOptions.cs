// Stand-in: how the backup server reaches a host's Cyleno Hyper-V integration service.
namespace Cyleno.Backup.Core
{
    public class CHvIntegrationOptions
    {
        internal const int DefaultMgmtPort = 6170;

        public CHvIntegrationOptions(int mgmtPort)
        {
            MgmtPort = mgmtPort;
        }

        public int MgmtPort { get; private set; }
    }
}
