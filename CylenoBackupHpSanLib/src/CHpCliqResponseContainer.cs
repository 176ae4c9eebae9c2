using System;
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// One CLIQ reply, &lt;gauche&gt;&lt;response result="" name="" description=""&gt;payload&lt;/response&gt;&lt;/gauche&gt;.
    /// Result codes of 128 and above are failures.
    /// </summary>
    public class CHpCliqResponseContainer
    {
        private readonly XmlDocument _doc = new XmlDocument();

        public CHpCliqResponseContainer(string xml)
        {
            _doc.LoadXml(xml.Trim());
        }

        /// <summary>
        /// The response element; the payload elements are its children.
        /// </summary>
        public XmlNode ResponseNode
        {
            get { return CXmlHelper.GetFirstChildNodeByName(_doc.DocumentElement, "response"); }
        }

        /// <summary>
        /// The first payload element, or null when the reply carries none.
        /// </summary>
        public XmlNode ContentNode
        {
            get
            {
                foreach (XmlNode node in ResponseNode.ChildNodes)
                {
                    if (node.NodeType == XmlNodeType.Element)
                        return node;
                }
                return null;
            }
        }

        /// <summary>
        /// Throws a <see cref="CHpCliqException"/> with the reply's code when the reply reports a failure.
        /// </summary>
        public void CheckExc()
        {
            int result = CXmlHelper.GetIntAttrValue(ResponseNode, "result");
            if (result >= (int)EHpCliqErrorCode.CliqUnexpected)
                throw new CHpCliqException((EHpCliqErrorCode)result, CXmlHelper2.FindAttrAsString(ResponseNode, "description", String.Empty));
        }
    }
}
