using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// The enterprise manager a backup server is registered with, as the server keeps it.
    /// </summary>
    public class CEnterpriseManagerInfo
    {
        public string ServerName { get; set; }

        public string Url { get; set; }

        public string Serial()
        {
            return new XElement("EMInfo", new XAttribute("ServerName", ServerName ?? ""), new XAttribute("Url", Url ?? ""))
                .ToString(SaveOptions.DisableFormatting);
        }

        public static CEnterpriseManagerInfo Unserial(string text)
        {
            XElement element = XElement.Parse(text);
            return new CEnterpriseManagerInfo { ServerName = (string)element.Attribute("ServerName"), Url = (string)element.Attribute("Url") };
        }
    }
}
