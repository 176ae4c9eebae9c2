// Stand-in: the database row of a host, as CHvDbHost is built from it.
namespace Cyleno.Backup.Core
{
    public class CHostInfo
    {
        public CHostInfo(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
