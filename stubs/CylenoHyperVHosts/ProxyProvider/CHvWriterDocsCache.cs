// Stand-in: fetches the Hyper-V VSS writer document of a host; the document is made of the inventory host's Vm nodes.
using Cyleno.Backup.Core;

namespace Cyleno.Backup.ProxyProvider
{
    public class CHvWriterDocsCache
    {
        public CHvWriterDocument GetWriterDoc(CHvDbHost host)
        {
            return new CHvWriterDocument(CInventory.Connect(host.Name));
        }
    }
}
