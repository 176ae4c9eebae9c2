/*
 * Describes one late-bound call as data and round-trips it through XML text. Make creates the spec
 * and the caller fills InParams. Serial writes a CallSpec element with one In element per entry,
 * and Unserial rebuilds the object reference and the in values. OutSpec is left out of the text,
 * so an unserialized spec starts with an empty one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Cyleno.Common.Remoting
{
    /// <summary>
    /// One late-bound call: the object, the method, the named in values, and the out spec that the
    /// reply fills. Text form: &lt;CallSpec Object="" Method=""&gt;&lt;In Name="" Type=""&gt;...&lt;/In&gt;&lt;/CallSpec&gt;.
    /// </summary>
    public class CCallSpec
    {
        private readonly CRemoteObjRef _objRef;
        private readonly string _methodName;
        /// <summary>
        /// Keyed by parameter name; Serial writes the In elements in this dictionary's enumeration
        /// order.
        /// </summary>
        private readonly Dictionary<string, object> _inParams = new Dictionary<string, object>();

        private CCallSpec(CRemoteObjRef objRef, string methodName)
        {
            _objRef = objRef;
            _methodName = methodName;
            OutSpec = new COutSpec();
        }

        public static CCallSpec Make(CRemoteObjRef objRef, string methodName)
        {
            return new CCallSpec(objRef, methodName);
        }

        public CRemoteObjRef ObjRef { get { return _objRef; } }

        public string MethodName { get { return _methodName; } }

        public Dictionary<string, object> InParams { get { return _inParams; } }

        public COutSpec OutSpec { get; set; }

        public string Serial()
        {
            // XAttribute takes the object reference's ToString text, uid/typeName, which Unserial
            // hands back to CRemoteObjRef.Parse.
            return new XElement("CallSpec", new XAttribute("Object", _objRef), new XAttribute("Method", _methodName),
                _inParams.Select(p => new CSerializedParam(p.Value).ToXml("In", p.Key))).ToString(SaveOptions.DisableFormatting);
        }

        public static CCallSpec Unserial(string text)
        {
            XElement root = XElement.Parse(text, LoadOptions.PreserveWhitespace);
            var spec = new CCallSpec(CRemoteObjRef.Parse((string)root.Attribute("Object")), (string)root.Attribute("Method"));
            // Two In elements with the same Name make Dictionary.Add throw.
            foreach (XElement param in root.Elements("In"))
                spec._inParams.Add((string)param.Attribute("Name"), CSerializedParam.FromXml(param).Value);
            return spec;
        }
    }
}
