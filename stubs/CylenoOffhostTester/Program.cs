// Stand-in for the off-host tester tool that runs on a Hyper-V host. It takes one call a line on its input
// (<Arg> with ProcName and a ToolRequest child) and answers one line (<Arg Name="ToolResponse"> or an Error value).
// A snapshot of a volume succeeds when the host's inventory node lists the volume, a provider of it that
// supports the volume, and no SnapshotError on the volume. Arguments: host name, inventory file, log file.
// It stands alone on the host, so it uses the framework only.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CylenoOffhostTester
{
    internal static class Program
    {
        private static XmlElement _host;
        private static StreamWriter _log;
        private static readonly Dictionary<Guid, string[]> _snapshots = new Dictionary<Guid, string[]>();

        private static int Main(string[] args)
        {
            XmlDocument inventory = new XmlDocument();
            inventory.Load(args[1]);
            foreach (XmlElement node in inventory.DocumentElement.SelectNodes("Host"))
                if (string.Equals(node.GetAttribute("Name"), args[0], StringComparison.OrdinalIgnoreCase))
                    _host = node;
            using (_log = new StreamWriter(args[2], true))
            {
                Write("Started on host '{0}'.", args[0]);
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    XmlDocument answer = new XmlDocument();
                    try
                    {
                        XmlDocument call = new XmlDocument();
                        call.LoadXml(line.TrimStart('\uFEFF'));
                        string proc = Get(call.DocumentElement, "ProcName");
                        Write("Call '{0}'.", proc);
                        answer.AppendChild(answer.CreateElement("Arg")).Attributes.Append(answer.CreateAttribute("Name")).Value = "ToolResponse";
                        Handle(proc, (XmlElement)call.DocumentElement.SelectSingleNode("Arg[@Name='ToolRequest']"), answer.DocumentElement);
                    }
                    catch (Exception ex)
                    {
                        Write("Failed: {0}", ex.Message);
                        answer.LoadXml("<Value Name=\"Error\"/>");
                        answer.DocumentElement.SetAttribute("Value", ex.Message);
                    }
                    Console.Out.WriteLine(answer.OuterXml.Replace("\r", "&#xD;").Replace("\n", "&#xA;"));
                    Console.Out.Flush();
                }
                Write("Stopped.");
            }
            return 0;
        }

        private static void Handle(string proc, XmlElement request, XmlElement response)
        {
            switch (proc)
            {
                case "BeginSnapshot":
                    Guid id = Guid.NewGuid();
                    _snapshots[id] = Snapshot(Get(request, "VolumeMountPoint"), Get(request, "ProviderId"));
                    Set(response, "SnapshotId", id.ToString());
                    break;
                case "GetSnapshotState":
                    string[] snapshot = Find(request);
                    Set(response, "SnapshotState", snapshot[2] == null ? "2" : "3");
                    Set(response, "ErrMsg", snapshot[2] ?? string.Empty);
                    break;
                case "GetSnapshotResult":
                    string[] done = Find(request);
                    if (done[2] != null)
                        throw new InvalidOperationException("The snapshot failed: " + done[2]);
                    string setId = Guid.NewGuid().ToString();
                    Set(response, "BackupDoc", Element("BackupComponents", "SnapshotSetId", setId, "Host", _host.GetAttribute("Name"), "Volume", done[0]));
                    Set(response, "SnapshotSetXml", Element("SnapshotSet", "Id", setId, "ProviderId", done[1], "Host", _host.GetAttribute("Name"),
                        "Volume", done[0], "SnapshotId", Get(request, "SnapshotId")));
                    break;
                case "RemoveSnapshot":
                    Find(request);
                    _snapshots.Remove(new Guid(Get(request, "SnapshotId")));
                    break;
                default:
                    throw new NotSupportedException("Unknown call '" + proc + "'.");
            }
        }

        /// <summary>
        /// { volume, provider id, error or null }.
        /// </summary>
        private static string[] Snapshot(string volume, string providerId)
        {
            XmlElement node = null;
            foreach (XmlElement v in _host.SelectNodes("Volume"))
                if (string.Equals(v.GetAttribute("MountPoint"), volume, StringComparison.OrdinalIgnoreCase))
                    node = v;
            XmlElement provider = (XmlElement)_host.SelectSingleNode(string.Format("Provider[@Id='{0}']", providerId));
            string error = null;
            if (node == null)
                error = "Volume '" + volume + "' was not found.";
            else if (provider == null || (provider.GetAttribute("Volumes") != "*" && Array.IndexOf(provider.GetAttribute("Volumes").ToUpperInvariant().Split(';'), volume.ToUpperInvariant()) < 0))
                error = "VSS provider '" + providerId + "' does not support volume '" + volume + "'.";
            else if (node.GetAttribute("SnapshotError").Length > 0)
                error = node.GetAttribute("SnapshotError");
            Write("Snapshot of '{0}' by '{1}': {2}", volume, providerId, error ?? "done");
            return new[] { volume, providerId, error };
        }

        private static string[] Find(XmlElement request)
        {
            string[] snapshot;
            if (!_snapshots.TryGetValue(new Guid(Get(request, "SnapshotId")), out snapshot))
                throw new ArgumentException("Snapshot '" + Get(request, "SnapshotId") + "' was not found.");
            return snapshot;
        }

        private static string Element(string name, params string[] attrs)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement node = (XmlElement)doc.AppendChild(doc.CreateElement(name));
            for (int i = 0; i < attrs.Length; i += 2)
                node.SetAttribute(attrs[i], attrs[i + 1]);
            return doc.OuterXml;
        }

        private static string Get(XmlElement arg, string name)
        {
            XmlElement value = (XmlElement)arg.SelectSingleNode(string.Format("Value[@Name='{0}']", name));
            if (value == null)
                throw new ArgumentException("Argument '" + name + "' was not found.");
            return value.GetAttribute("Value");
        }

        private static void Set(XmlElement arg, string name, string value)
        {
            XmlElement node = (XmlElement)arg.AppendChild(arg.OwnerDocument.CreateElement("Value"));
            node.SetAttribute("Name", name);
            node.SetAttribute("Value", value);
        }

        private static void Write(string format, params object[] args)
        {
            _log.WriteLine("[{0:dd.MM.yyyy HH:mm:ss}] {1}", DateTime.Now, string.Format(format, args));
            _log.Flush();
        }
    }
}
