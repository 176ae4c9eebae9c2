// Stand-in for the backup server's infrastructure browser: each <View Type> of BackupServer.xml is a
// tree of <Entity Id Name Type> (servers, folders, VMs); InitView opens a view on one of them.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cyleno.Backup.Common;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ServerStub
{
    internal class CHierarchyObject : CServerObject
    {
        private readonly Dictionary<Guid, XElement> _views = new Dictionary<Guid, XElement>();

        public CHierarchyObject(CStubSession session) : base(session) { }

        public Guid InitView(long viewType)
        {
            XElement view = Data.Elements("View").FirstOrDefault(v => (long)v.Attribute("Type") == viewType);
            if (view == null)
                throw ExceptionFactory.Create("View type [{0}] is not known.", viewType);
            var viewId = Guid.NewGuid();
            _views.Add(viewId, view);
            return viewId;
        }

        public string GetServers(Guid viewId)
        {
            return Serial(View(viewId).Elements("Entity").Where(e => Type(e) == HierarchyEntityTypes.Server));
        }

        /// <summary>
        /// The children of the entity with this id; of the view's top when rootObjId is null.
        /// </summary>
        public string GetChildren(Guid viewId, string rootObjId)
        {
            XElement root = rootObjId == null ? View(viewId) : View(viewId).Descendants("Entity").FirstOrDefault(e => (string)e.Attribute("Id") == rootObjId);
            if (root == null)
                throw ExceptionFactory.Create("Object [{0}] is not found in view [{1}].", rootObjId, viewId);
            return Serial(root.Elements("Entity"));
        }

        /// <summary>
        /// The entities of the types given (any type when none is) whose name holds name (any when null).
        /// </summary>
        public string Filter(Guid viewId, int[] types, string name)
        {
            return Serial(View(viewId).Descendants("Entity").Where(e => (types.Length == 0 || types.Contains((int)Type(e)))
                && (name == null || ((string)e.Attribute("Name")).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0)));
        }

        private XElement View(Guid viewId)
        {
            XElement view;
            if (!_views.TryGetValue(viewId, out view))
                throw ExceptionFactory.Create("View [{0}] is not open.", viewId);
            return view;
        }

        private static HierarchyEntityTypes Type(XElement entity)
        {
            return (HierarchyEntityTypes)Enum.Parse(typeof(HierarchyEntityTypes), (string)entity.Attribute("Type"));
        }

        private static string Serial(IEnumerable<XElement> entities)
        {
            return CHierarchyEntity.SerialArray(entities.Select(e => new CHierarchyEntity { Id = (string)e.Attribute("Id"), Name = (string)e.Attribute("Name"), Type = Type(e) }));
        }
    }
}
