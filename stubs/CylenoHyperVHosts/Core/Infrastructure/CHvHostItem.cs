// Stand-in: a Hyper-V host item of the infrastructure tree.
namespace Cyleno.Backup.Core.Infrastructure
{
    public class CHvHostItem : IHvItem
    {
        private readonly CHost _host;

        public CHvHostItem(string id, CHost host)
        {
            Id = id;
            _host = host;
        }

        public string Id { get; private set; }

        public string Name { get { return _host.Name; } }

        public IHost ConnHost { get { return _host; } }
    }
}
