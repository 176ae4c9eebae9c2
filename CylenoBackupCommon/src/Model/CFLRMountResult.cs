/*
 * Holds the path where the server mounted a restore point's files, written to and read from one
 * XML element with a MountPoint attribute.
 */
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// Where the server mounted a restore point's files.
    /// </summary>
    public class CFLRMountResult
    {
        public string MountPoint { get; set; }

        public string Serial()
        {
            // MountPoint must be set, because XAttribute refuses a null value.
            return new XElement("MountResult", new XAttribute("MountPoint", MountPoint)).ToString(SaveOptions.DisableFormatting);
        }

        public static CFLRMountResult Unserial(string text)
        {
            // A missing attribute reads back as null.
            return new CFLRMountResult { MountPoint = (string)XElement.Parse(text).Attribute("MountPoint") };
        }
    }
}
