using System;
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// What a file-level restore works on: a restore point (oib) and a path inside it.
    /// </summary>
    public class CFileLevelRestoreSpec
    {
        public Guid OibId { get; set; }

        public string Path { get; set; }

        public string Serial()
        {
            return new XElement("FlrSpec", new XAttribute("OibId", OibId), new XAttribute("Path", Path ?? "")).ToString(SaveOptions.DisableFormatting);
        }

        public static CFileLevelRestoreSpec Unserial(string text)
        {
            XElement element = XElement.Parse(text);
            return new CFileLevelRestoreSpec { OibId = (Guid)element.Attribute("OibId"), Path = (string)element.Attribute("Path") };
        }
    }
}
