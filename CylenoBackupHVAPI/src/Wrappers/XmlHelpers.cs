/*
 * Wraps XPath selection on an XmlNode so that a null result raises an XmlException naming the
 * query instead of reaching the caller.
 */
using System.Xml;

namespace Cyleno.Backup.HVAPI.Wrappers
{
    static class XmlHelpers
    {
        public static XmlNode SelectSingleNodeThr( XmlNode Node, string text )
        {
            XmlNode node = Node.SelectSingleNode( text );
            if( node == null ) 
                throw new XmlException( string.Format( "Failed to execute XML query {0}", text ) );
            return node;
        }

        public static XmlNodeList SelectNodesThr( XmlNode Node, string text )
        {
            XmlNodeList nodes = Node.SelectNodes( text );
            // An empty list passes through unchanged; only a null result throws.
            if( nodes == null ) 
                throw new XmlException( string.Format( "Failed to execute XML query {0}", text ) );
            return nodes;
        }
    }
}
