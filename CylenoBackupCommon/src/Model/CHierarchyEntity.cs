/*
 * Describes an infrastructure object by id, name and kind, and moves arrays of them through one
 * XML document made of Entity children.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cyleno.Backup.Model
{
    /// <summary>
    /// One object of an infrastructure view.
    /// </summary>
    public class CHierarchyEntity
    {
        public string Id { get; set; }

        public string Name { get; set; }

        public HierarchyEntityTypes Type { get; set; }

        public static string SerialArray(IEnumerable<CHierarchyEntity> entities)
        {
            // Type is written by its enum name, e.g. Vm rather than 2; Id and Name must not be
            // null.
            return new XElement("Entities", entities.Select(e => new XElement("Entity",
                new XAttribute("Id", e.Id), new XAttribute("Name", e.Name), new XAttribute("Type", e.Type)))).ToString(SaveOptions.DisableFormatting);
        }

        public static CHierarchyEntity[] UnserialArray(string text)
        {
            // Enum.Parse reads the name back and also accepts a number such as "2"; a missing Type
            // or an unknown name throws, and children named other than Entity are skipped.
            return XElement.Parse(text).Elements("Entity").Select(e => new CHierarchyEntity
            {
                Id = (string)e.Attribute("Id"),
                Name = (string)e.Attribute("Name"),
                Type = (HierarchyEntityTypes)Enum.Parse(typeof(HierarchyEntityTypes), (string)e.Attribute("Type")),
            }).ToArray();
        }
    }
}
