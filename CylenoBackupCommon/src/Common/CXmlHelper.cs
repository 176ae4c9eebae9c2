using System.Collections.Generic;
using System.Xml;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Reading and building of XML nodes.
    /// </summary>
    public static class CXmlHelper
    {
        /// <summary>
        /// The attribute's value; throws when the node has no such attribute.
        /// </summary>
        public static string GetAttrValue(XmlNode node, string attr)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[attr];
            if (attribute == null)
                throw ExceptionFactory.Create("XML node '{0}' has no attribute '{1}'.", node.Name, attr);
            return attribute.Value;
        }

        public static int GetIntAttrValue(XmlNode node, string attr)
        {
            return int.Parse(GetAttrValue(node, attr));
        }

        /// <summary>
        /// The first direct child element with this name, or null.
        /// </summary>
        public static XmlNode GetFirstChildNodeByName(XmlNode parent, string name)
        {
            foreach (XmlNode child in parent.ChildNodes)
                if (child.NodeType == XmlNodeType.Element && child.Name == name)
                    return child;
            return null;
        }

        /// <summary>
        /// All direct child elements with this name.
        /// </summary>
        public static XmlNode[] FindChildNodesByName(XmlNode parent, string name)
        {
            var nodes = new List<XmlNode>();
            foreach (XmlNode child in parent.ChildNodes)
                if (child.NodeType == XmlNodeType.Element && child.Name == name)
                    nodes.Add(child);
            return nodes.ToArray();
        }

        /// <summary>
        /// Puts <paramref name="newNode"/> in the place of <paramref name="oldNode"/> inside the old node's
        /// document and returns the node that now stands there.
        /// </summary>
        public static XmlNode ReplaceNode(XmlNode oldNode, XmlNode newNode)
        {
            XmlNode imported = oldNode.OwnerDocument.ImportNode(newNode, true);
            oldNode.ParentNode.ReplaceChild(imported, oldNode);
            return imported;
        }

        public static XmlNode AddElement(XmlNode parent, string name)
        {
            XmlDocument doc = parent as XmlDocument ?? parent.OwnerDocument;
            return parent.AppendChild(doc.CreateElement(name));
        }

        public static XmlNode AddChildNode(XmlNode parent, string name, string text)
        {
            XmlNode node = AddElement(parent, name);
            node.InnerText = text;
            return node;
        }

        public static void AddAttr(XmlNode node, string name, string value)
        {
            XmlAttribute attribute = node.OwnerDocument.CreateAttribute(name);
            attribute.Value = value;
            node.Attributes.Append(attribute);
        }

        /// <summary>
        /// Sets the attribute, adding it when the node has none.
        /// </summary>
        public static void SetAttr(XmlNode node, string name, string value)
        {
            ((XmlElement)node).SetAttribute(name, value);
        }
    }
}
