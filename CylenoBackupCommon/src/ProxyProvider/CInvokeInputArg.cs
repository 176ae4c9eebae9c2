/*
 * Builds the XML argument tree for a remote call inside a private XmlDocument. Typed setters turn
 * each value into a string and add it as a Value element under the root, and child arguments are
 * copied in as nested Arg elements. Serialize returns the root's markup for CInvokeOutputArg to
 * parse.
 */
using System;
using System.Globalization;
using System.Xml;

namespace Cyleno.Backup.ProxyProvider
{
    /// <summary>
    /// Arguments of a remote call: values by name and named child arguments, sent as XML
    /// (&lt;Arg&gt;&lt;Value Name="" Value=""/&gt;&lt;Arg Name=""&gt;...&lt;/Arg&gt;&lt;/Arg&gt;), which <see cref="CInvokeOutputArg"/> reads.
    /// </summary>
    public class CInvokeInputArg
    {
        internal const string ArgNode = "Arg";
        internal const string ValueNode = "Value";
        internal const string NameAttr = "Name";
        internal const string ValueAttr = "Value";

        private readonly XmlElement _root;

        public CInvokeInputArg()
        {
            XmlDocument doc = new XmlDocument();
            // The root carries no Name; SetChildArg puts one on the copy it makes.
            _root = doc.CreateElement(ArgNode);
            doc.AppendChild(_root);
        }

        public void SetString(string name, string value)
        {
            XmlElement node = _root.OwnerDocument.CreateElement(ValueNode);
            node.SetAttribute(NameAttr, name);
            // Null is stored as an empty string, so the reader gets "" back; setting the same name
            // twice adds a second element instead of replacing the first.
            node.SetAttribute(ValueAttr, value ?? string.Empty);
            _root.AppendChild(node);
        }

        public void SetGuid(string name, Guid value)
        {
            // The default "D" format, which new Guid(string) parses on the reading side.
            SetString(name, value.ToString());
        }

        public void SetInt32(string name, int value)
        {
            // Invariant culture, to match the reader's invariant int.Parse.
            SetString(name, value.ToString(CultureInfo.InvariantCulture));
        }

        public void SetBool(string name, bool value)
        {
            // Gives "True" or "False", which bool.Parse accepts.
            SetString(name, value.ToString());
        }

        public void SetChildArg(string name, CInvokeInputArg child)
        {
            // ImportNode deep-copies the child's tree into this document, so later changes to the
            // child don't show here; the Name goes on the copy.
            XmlElement node = (XmlElement)_root.AppendChild(_root.OwnerDocument.ImportNode(child._root, true));
            node.SetAttribute(NameAttr, name);
        }

        /// <summary>
        /// The arguments as one line of XML.
        /// </summary>
        public string Serialize()
        {
            return _root.OuterXml;
        }
    }
}
