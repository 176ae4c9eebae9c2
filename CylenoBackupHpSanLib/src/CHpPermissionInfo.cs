/*
 * Exposes the access and authGroup attributes of a permission XML node as strings, reading them
 * from the node on each access.
 */
using System.Xml;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
	public class CHpPermissionInfo
	{
		XmlNode _node;

		public CHpPermissionInfo(XmlNode node)
		{
			_node = node;
		}

		public string Access
		{
			get { return CXmlHelper.GetAttrValue(_node, "access"); }
		}

		public string AuthGroup
		{
			get { return CXmlHelper.GetAttrValue(_node, "authGroup"); }
		}
	}
}
