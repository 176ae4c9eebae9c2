// Stand-in: the Hyper-V VSS writer document of a host: one component a VM (<Vm Id=""><Files Path=""/></Vm>).
using System.Collections.Generic;
using System.Xml;
using Cyleno.Backup.Model;

namespace Cyleno.Backup.ProxyProvider
{
    public class CHvWriterDocument
    {
        private readonly XmlElement _doc;

        internal CHvWriterDocument(XmlElement doc)
        {
            _doc = doc;
        }

        public CHvWriterVmFileGroup[] GetVmInfos()
        {
            List<CHvWriterVmFileGroup> vms = new List<CHvWriterVmFileGroup>();
            foreach (XmlElement vm in _doc.SelectNodes("Vm"))
            {
                List<CHvWriterFilesList> files = new List<CHvWriterFilesList>();
                foreach (XmlElement folder in vm.SelectNodes("Files"))
                    files.Add(new CHvWriterFilesList(folder.GetAttribute("Path")));
                vms.Add(new CHvWriterVmFileGroup(vm.GetAttribute("Id"), files));
            }
            return vms.ToArray();
        }
    }
}
