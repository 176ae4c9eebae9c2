using System;
using System.Globalization;
using System.Xml;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Typed reading of XML attributes: Get* throw when the attribute is missing, Find* fall back to a default.
    /// </summary>
    public static class CXmlHelper2
    {
        /// <summary>
        /// Accepts "true"/"false" in any case, and "1"/"0".
        /// </summary>
        public static bool GetAttrAsBoolean(XmlNode node, string attr)
        {
            string value = CXmlHelper.GetAttrValue(node, attr).Trim();
            if (value == "1" || value == "0")
                return value == "1";
            return bool.Parse(value);
        }

        public static long GetAttrAsInt64(XmlNode node, string attr)
        {
            return long.Parse(CXmlHelper.GetAttrValue(node, attr), CultureInfo.InvariantCulture);
        }

        public static string FindAttrAsString(XmlNode node, string attr, string defaultValue)
        {
            XmlAttribute attribute = node.Attributes == null ? null : node.Attributes[attr];
            return attribute == null ? defaultValue : attribute.Value;
        }

        public static int FindAttrAsInt32(XmlNode node, string attr, int defaultValue)
        {
            string value = FindAttrAsString(node, attr, null);
            return value == null ? defaultValue : int.Parse(value, CultureInfo.InvariantCulture);
        }
    }
}
