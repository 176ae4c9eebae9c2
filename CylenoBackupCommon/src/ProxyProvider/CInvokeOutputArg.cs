/*
 * Parses the argument XML of a remote call and reads values by name, turning the stored strings
 * back into typed values. GetChildArg wraps a nested Arg element as another reader over the same
 * document.
 */
using System;
using System.Globalization;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.ProxyProvider
{
    /// <summary>
    /// Arguments received from a remote call, read from the XML that <see cref="CInvokeInputArg.Serialize"/> makes.
    /// A value or child that isn't there throws.
    /// </summary>
    public class CInvokeOutputArg
    {
        private readonly XmlElement _root;

        public CInvokeOutputArg(string xml)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xml);
            // The document element is the root Arg; malformed XML makes LoadXml throw.
            _root = doc.DocumentElement;
        }

        private CInvokeOutputArg(XmlElement root)
        {
            _root = root;
        }

        public string GetString(string name)
        {
            return CXmlHelper.GetAttrValue(Find(CInvokeInputArg.ValueNode, name), CInvokeInputArg.ValueAttr);
        }

        public Guid GetGuid(string name)
        {
            return new Guid(GetString(name));
        }

        public int GetInt32(string name)
        {
            // Invariant culture, matching how CInvokeInputArg.SetInt32 writes the number.
            return int.Parse(GetString(name), CultureInfo.InvariantCulture);
        }

        public bool GetBool(string name)
        {
            return bool.Parse(GetString(name));
        }

        public CInvokeOutputArg GetChildArg(string name)
        {
            return new CInvokeOutputArg(Find(CInvokeInputArg.ArgNode, name));
        }

        private XmlElement Find(string nodeName, string name)
        {
            // Only child elements with the node name are searched, and the first one whose Name
            // matches is returned; GetAttribute returns "" when Name is absent, so such an element
            // matches only an empty name.
            foreach (XmlNode node in CXmlHelper.FindChildNodesByName(_root, nodeName))
                if (((XmlElement)node).GetAttribute(CInvokeInputArg.NameAttr) == name)
                    return (XmlElement)node;
            // A missing name is an error, not a default value.
            throw ExceptionFactory.Create("Argument '{0}' was not found.", name);
        }
    }
}
