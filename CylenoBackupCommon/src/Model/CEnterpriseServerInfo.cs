/*
 * Immutable record of the enterprise server binding, with static methods that write it as one
 * unformatted XML element and read it back through the constructor.
 */
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// The enterprise server a backup server is bound to.
    /// </summary>
    public class CEnterpriseServerInfo
    {
        public CEnterpriseServerInfo(bool isConnected, string serverName, string url)
        {
            IsConnected = isConnected;
            ServerName = serverName;
            Url = url;
        }

        public bool IsConnected { get; private set; }

        public string ServerName { get; private set; }

        public string Url { get; private set; }

        public static string Serialize(CEnterpriseServerInfo info)
        {
            // info must not be null; a null ServerName or Url is written as an empty string, so a
            // round trip gives "" in its place.
            return new XElement("EnterpriseServer", new XAttribute("IsConnected", info.IsConnected),
                new XAttribute("ServerName", info.ServerName ?? ""), new XAttribute("Url", info.Url ?? "")).ToString(SaveOptions.DisableFormatting);
        }

        public static CEnterpriseServerInfo Deserialize(string text)
        {
            XElement element = XElement.Parse(text);
            // IsConnected must be present and hold an XML boolean ("true", "false", "1" or "0"); a
            // missing ServerName or Url yields null.
            return new CEnterpriseServerInfo((bool)element.Attribute("IsConnected"), (string)element.Attribute("ServerName"), (string)element.Attribute("Url"));
        }
    }
}
