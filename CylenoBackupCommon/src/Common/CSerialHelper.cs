/*
 * Turns a dictionary from Guid to string into one-line XML (a Dict element with one Item per pair,
 * carrying Key and Value attributes) and reads such text back into a new dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Text forms of plain collections sent between client and server.
    /// </summary>
    public static class CSerialHelper
    {
        public static string SerialGuidStringDict(IDictionary<Guid, string> dict)
        {
            return new XElement("Dict", dict.Select(p => new XElement("Item", new XAttribute("Key", p.Key), new XAttribute("Value", p.Value))))
                .ToString(SaveOptions.DisableFormatting);
        }

        public static Dictionary<Guid, string> UnserialGuidStringDict(string text)
        {
            // A repeated Key makes ToDictionary throw, as does an Item with no Key through the
            // Guid cast; an Item with no Value gives a null value.
            return XElement.Parse(text).Elements("Item").ToDictionary(e => (Guid)e.Attribute("Key"), e => (string)e.Attribute("Value"));
        }
    }
}
