/*
 * Names an object a job backs up by id and display name, and moves lists of them through one XML
 * document made of Item elements.
 */
using System.Collections;
using System.Linq;
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// An object a job backs up.
    /// </summary>
    public class CJobItem
    {
        public string ObjectId { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// The items must be CJobItem.
        /// </summary>
        public static string SerialArray(IEnumerable items)
        {
            // Cast<CJobItem> throws on any element that isn't a CJobItem, so no XML is returned; a
            // null ObjectId or Name also throws.
            return new XElement("JobItems", items.Cast<CJobItem>().Select(item => new XElement("Item",
                new XAttribute("ObjectId", item.ObjectId), new XAttribute("Name", item.Name)))).ToString(SaveOptions.DisableFormatting);
        }

        public static CJobItem[] UnserialArray(string text)
        {
            // Items come back in document order; a JobItems element with no Item children gives an
            // empty array.
            return XElement.Parse(text).Elements("Item").Select(e => new CJobItem
            {
                ObjectId = (string)e.Attribute("ObjectId"),
                Name = (string)e.Attribute("Name"),
            }).ToArray();
        }
    }
}
