/*
 * Builds an in-memory XML report of an offhost validation. The constructor creates a root element
 * holding a hosts element. AddOffhost adds an offhost element with a name attribute under the
 * root. AddHost adds one host element per call under the hosts element and wraps it in a
 * CHostValidationXmlResult that callers fill in. Serial returns the whole document as XML text,
 * and AddOffhost must run before OffhostName is read.
 */
using System.Collections.Generic;
using System.Xml;

using Cyleno.Backup.Common;
using Cyleno.Backup.Core;

namespace OffhostValidationTools
{
    /// <summary>
    /// XmlDocument of the offhost validation results.
    /// </summary>
    public class COffhostValidationXmlReport
    {
        #region -= Variables =-

        // Variables
        private readonly XmlDocument _doc;

        private readonly XmlNode _rootNode;

        private readonly XmlNode _hostsNode;

        /// <summary>
        /// Keeps the wrappers returned by AddHost in insertion order, the same order as the host
        /// elements under the hosts node.
        /// </summary>
        private readonly List<CHostValidationXmlResult> _hosts;

        #endregion

        #region -= Constructors =-

        // Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="COffhostValidationXmlReport"/> class.
        /// </summary>
        public COffhostValidationXmlReport()
        {
            _doc = new XmlDocument();
            _rootNode = CXmlHelper.AddElement(_doc, COffhostValidationXmlTags.XML_ROOT_NODE);
            _hostsNode = CXmlHelper.AddElement(_rootNode, COffhostValidationXmlTags.XML_HOSTS_NODE);
            _hosts = new List<CHostValidationXmlResult>();
        }

        #endregion

        #region -= Public methods =-

        public void AddOffhost(CHost offhost)
        {
            var node = CXmlHelper.AddElement(_rootNode, COffhostValidationXmlTags.XML_OFFHOST_NODE);
            CXmlHelper.AddAttr(node, COffhostValidationXmlTags.XML_OFFHOST_NAME_ATTR, offhost.Name);
        }

        public CHostValidationXmlResult AddHost(CHost host)
        {
            var node = CXmlHelper.AddElement(_hostsNode, COffhostValidationXmlTags.XML_HOST_NODE);
            var xmlResult = new CHostValidationXmlResult(node, host);
            _hosts.Add(xmlResult);

            return xmlResult;
        }

        /// <summary>
        /// Returns a new array on each read, so callers cannot add to or remove from the internal
        /// list.
        /// </summary>
        public CHostValidationXmlResult[] Hosts
        {
            get
            {
                return _hosts.ToArray();
            }
        }

        public string OffhostName
        {
            get
            {
                // If AddOffhost ran more than once, several offhost elements exist and only the
                // first one's name is returned.
                var node = CXmlHelper.FindChildNodesByName(_rootNode, COffhostValidationXmlTags.XML_OFFHOST_NODE);

                if (node.Length == 0)
                {
                    throw ExceptionFactory.Create("Offhost node was not found.");
                }

                return CXmlHelper.GetAttrValue(node[0], COffhostValidationXmlTags.XML_OFFHOST_NAME_ATTR);
            }
        }

        /// <summary>
        /// Serials to XmlText.
        /// </summary>
        /// <returns></returns>
        public string Serial()
        {
            return _doc.InnerXml;
        }

        #endregion
    }
}
