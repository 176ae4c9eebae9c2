// Stand-in for the HP SAN array behind the CLIQ shell: runs one CLIQ command on the array's state
// (san.xml shape: group with clusters, volumes, snapshots and storage nodes; servers; jobs).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Cyleno.Stubs.FakeCliq
{
    class CFakeArray
    {
        private readonly XmlDocument _state;
        private readonly Dictionary<string, string> _pars;

        public CFakeArray(XmlDocument state, Dictionary<string, string> pars)
        {
            _state = state;
            _pars = pars;
        }

        /// <summary>
        /// Runs the command; <paramref name="payload"/> gets the elements the reply carries. True when the state changed.
        /// </summary>
        public bool Execute(string verb, out List<XmlElement> payload)
        {
            payload = new List<XmlElement>();
            XmlElement group = (XmlElement)_state.SelectSingleNode("/san/group");
            switch (verb.ToLowerInvariant())
            {
                case "getgroupinfo":
                    payload.Add(group);
                    return false;
                case "getclusterinfo":
                    payload.Add(Find("cluster", Param("clusterName"), 146, "CliqObjectNotFound"));
                    return false;
                case "getvolumeinfo":
                    payload.Add(Volume(Param("volumeName")));
                    return false;
                case "getsnapshotinfo":
                    payload.Add(Snapshot(Param("snapshotName")));
                    return false;
                case "getnsminfo":
                    payload.Add((XmlElement)group.SelectSingleNode("nsm"));
                    return false;
                case "getserverinfo":
                    payload.AddRange(Elements("/san/server"));
                    return false;
                case "getserverjobinfo":
                    string ip = Param("serverIp");
                    payload.AddRange(Elements("/san/job").Where(j => j.GetAttribute("serverIp") == ip));
                    return false;
                case "createserver":
                    CreateServer();
                    return true;
                case "deleteserver":
                    XmlElement server = Find("server", Param("serverName"), 146, "CliqObjectNotFound");
                    server.ParentNode.RemoveChild(server);
                    return true;
                case "assignvolume":
                    XmlElement byIqn = Elements("/san/server").FirstOrDefault(s => s.GetAttribute("iqn") == Param("initiator"));
                    Assign(VolumeOrSnapshot(Param("volumeName")), byIqn == null ? Param("initiator") : byIqn.GetAttribute("authGroup"), Optional("accessRights") ?? "rw");
                    return true;
                case "assignvolumetoserver":
                    Assign(VolumeOrSnapshot(Param("volumeName")), ServerAuthGroup(), "rw");
                    return true;
                case "unassignvolumetoserver":
                    Unassign(VolumeOrSnapshot(Param("volumeName")), ServerAuthGroup());
                    return true;
                case "createsnapshot":
                    CreateSnapshot();
                    return true;
                case "clonesnapshot":
                    CloneSnapshot();
                    return true;
                case "deletesnapshot":
                    DeleteSnapshot(Snapshot(Param("snapshotName")));
                    return true;
                case "deletevolume":
                    XmlElement volume = Volume(Param("volumeName"));
                    volume.ParentNode.RemoveChild(volume);
                    return true;
                default:
                    throw new CCliqError(134, "CliqUnrecognizedCommand", "Unrecognized command '{0}'.", verb);
            }
        }

        private void CreateServer()
        {
            string name = Param("serverName");
            if (Elements("/san/server").Any(s => NameIs(s, name)))
                throw new CCliqError(143, "CliqOperationFailed", "Server '{0}' already exists.", name);
            XmlElement server = Add(_state.DocumentElement, "server", name);
            server.SetAttribute("iqn", Param("initiator"));
            server.SetAttribute("authGroup", name);
            server.SetAttribute("useChap", "1" == Param("useChap") ? "true" : "false");
            server.SetAttribute("controllingServer", "");
            server.SetAttribute("controllingServerEnabled", "false");
        }

        private void CreateSnapshot()
        {
            XmlElement volume = Volume(Param("volumeName"));
            string name = NewName(Param("snapshotName"));
            XmlElement snap = AddLun(volume, "snapshot", name);
            snap.SetAttribute("volumeSerial", volume.GetAttribute("serialNumber"));
            snap.SetAttribute("applicationManaged", "1" == Optional("managed") ? "true" : "false");
            snap.SetAttribute("availability", "online");
            snap.SetAttribute("description", Optional("description") ?? "");
        }

        /// <summary>
        /// A SmartClone: a new volume of the snapshot's cluster that shares the snapshot, which becomes its clone point.
        /// </summary>
        private void CloneSnapshot()
        {
            XmlElement snap = Snapshot(Param("snapshotName"));
            XmlElement clone = AddLun((XmlElement)snap.ParentNode.ParentNode, "volume", NewName(Param("volumeName")));
            clone.SetAttribute("smartClone", "true");
            clone.AppendChild(snap.CloneNode(true));
        }

        /// <summary>
        /// A clone point stays while a SmartClone shares it; its copies under the clones go with it.
        /// </summary>
        private void DeleteSnapshot(XmlElement snap)
        {
            XmlElement[] copies = Elements("//volume/snapshot").Where(s => s.GetAttribute("serialNumber") == snap.GetAttribute("serialNumber")).ToArray();
            if (copies.Length > 1)
                throw new CCliqError(140, "CliqVolumeInUse", "Snapshot '{0}' is the clone point of another volume.", snap.GetAttribute("name"));
            snap.ParentNode.RemoveChild(snap);
        }

        private static void Assign(XmlElement lun, string authGroup, string access)
        {
            if (lun.ChildNodes.OfType<XmlElement>().Any(p => p.Name == "permission" && p.GetAttribute("authGroup") == authGroup))
                return;
            XmlElement perm = (XmlElement)lun.AppendChild(lun.OwnerDocument.CreateElement("permission"));
            perm.SetAttribute("authGroup", authGroup);
            perm.SetAttribute("access", access);
        }

        private static void Unassign(XmlElement lun, string authGroup)
        {
            XmlElement perm = lun.ChildNodes.OfType<XmlElement>().FirstOrDefault(p => p.Name == "permission" && p.GetAttribute("authGroup") == authGroup);
            if (perm == null)
                throw new CCliqError(146, "CliqObjectNotFound", "'{0}' is not assigned to '{1}'.", lun.GetAttribute("name"), authGroup);
            lun.RemoveChild(perm);
        }

        private string ServerAuthGroup()
        {
            return Find("server", Param("serverName"), 146, "CliqObjectNotFound").GetAttribute("authGroup");
        }

        private XmlElement Volume(string name)
        {
            return Find("volume", name, 139, "CliqVolumeNotFound");
        }

        private XmlElement Snapshot(string name)
        {
            return Find("snapshot", name, 146, "CliqObjectNotFound");
        }

        private XmlElement VolumeOrSnapshot(string name)
        {
            return Elements("//volume").Concat(Elements("//snapshot")).FirstOrDefault(e => NameIs(e, name)) ?? Volume(name);
        }

        private XmlElement Find(string kind, string name, int code, string codeName)
        {
            XmlElement found = Elements("//" + kind).FirstOrDefault(e => NameIs(e, name));
            if (found == null)
                throw new CCliqError(code, codeName, "{0} '{1}' not found.", kind, name);
            return found;
        }

        private string NewName(string name)
        {
            if (Elements("//volume").Concat(Elements("//snapshot")).Any(e => NameIs(e, name)))
                throw new CCliqError(143, "CliqOperationFailed", "The name '{0}' is already in use.", name);
            return name;
        }

        /// <summary>
        /// A new volume or snapshot, with its own serial number, iSCSI target name and creation time.
        /// </summary>
        private XmlElement AddLun(XmlElement parent, string kind, string name)
        {
            XmlElement lun = Add(parent, kind, name);
            lun.SetAttribute("serialNumber", Guid.NewGuid().ToString("N"));
            lun.SetAttribute("iscsiIqn", string.Format("iqn.2003-10.com.lefthandnetworks:{0}:{1}:{2}",
                _state.SelectSingleNode("/san/group/@name").Value.ToLowerInvariant(), Elements("//volume|//snapshot").Count(), name.ToLowerInvariant()));
            lun.SetAttribute("created", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"));
            lun.SetAttribute("deleting", "false");
            return lun;
        }

        private static XmlElement Add(XmlElement parent, string kind, string name)
        {
            XmlElement e = (XmlElement)parent.AppendChild(parent.OwnerDocument.CreateElement(kind));
            e.SetAttribute("name", name);
            return e;
        }

        private IEnumerable<XmlElement> Elements(string xpath)
        {
            return _state.SelectNodes(xpath).OfType<XmlElement>();
        }

        private static bool NameIs(XmlElement e, string name)
        {
            return string.Equals(e.GetAttribute("name"), name, StringComparison.OrdinalIgnoreCase);
        }

        private string Param(string name)
        {
            string value = Optional(name);
            if (value == null)
                throw new CCliqError(133, "CliqMissingParameter", "Missing parameter '{0}'.", name);
            return value;
        }

        private string Optional(string name)
        {
            string value;
            return _pars.TryGetValue(name, out value) ? value : null;
        }
    }
}
