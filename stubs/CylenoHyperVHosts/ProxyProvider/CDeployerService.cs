// Stand-in: the deployer service of a host.
namespace Cyleno.Backup.ProxyProvider
{
    public class CDeployerService
    {
        private readonly string _hostName;

        internal CDeployerService(string hostName)
        {
            _hostName = hostName;
        }

        public CFileCommander CreateFileCommander()
        {
            return new CFileCommander(CInventory.HostDir(_hostName));
        }
    }
}
