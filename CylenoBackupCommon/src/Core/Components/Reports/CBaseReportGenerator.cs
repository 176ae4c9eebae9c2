using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;

namespace Cyleno.Backup.Core.Components.Reports
{
    /// <summary>
    /// Base of the report generators: turns a report's XML into HTML through an XSLT file.
    /// </summary>
    public class CBaseReportGenerator
    {
        protected static XslCompiledTransform LoadTransform(string xsltPath)
        {
            XslCompiledTransform transform = new XslCompiledTransform();
            transform.Load(xsltPath);
            return transform;
        }

        protected static string TransformReport(XmlDocument report, XslCompiledTransform transform)
        {
            using (StringWriter writer = new Utf8StringWriter())
            {
                transform.Transform(report, null, writer);
                return writer.ToString();
            }
        }

        /// <summary>
        /// Makes the HTML declare UTF-8, the encoding the report file is written in.
        /// </summary>
        private sealed class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }
    }
}
