/*
 * Holds the out values of one call in two maps keyed by name. Values carried in the reply text are
 * CSerializedParam. Values the reply only names by type are CNonSerializedParam, whose Value is
 * filled afterwards. Serial writes all Out elements before all NonSerialized elements, and
 * Unserial reads both back. The return value is just the entry named ReturnValueName in either
 * map.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Cyleno.Backup.Common;

namespace Cyleno.Common.Remoting
{
    /// <summary>
    /// The out values of one call, the return value among them under <see cref="ReturnValueName"/>.
    /// Text form: &lt;OutSpec&gt;&lt;Out Name="" Type=""&gt;...&lt;/Out&gt;&lt;NonSerialized Name="" Type=""/&gt;&lt;/OutSpec&gt;.
    /// </summary>
    public class COutSpec
    {
        public const string ReturnValueName = "ReturnValue";

        private readonly Dictionary<string, CSerializedParam> _serialized = new Dictionary<string, CSerializedParam>();
        /// <summary>
        /// A name may appear in both maps, since nothing checks across them.
        /// </summary>
        private readonly Dictionary<string, CNonSerializedParam> _nonSerialized = new Dictionary<string, CNonSerializedParam>();

        public CSerializedParam ReturnValue { get { return GetSerializedParam(ReturnValueName); } }

        public CNonSerializedParam ReturnValueNonSerialized { get { return GetNonSerializedParam(ReturnValueName); } }

        public IEnumerable<string> NonSerializedParamNames { get { return _nonSerialized.Keys; } }

        /// <summary>
        /// Throws when the reply holds no such value.
        /// </summary>
        public CSerializedParam GetSerializedParam(string name)
        {
            CSerializedParam param;
            if (!_serialized.TryGetValue(name, out param))
                throw ExceptionFactory.Create("The reply holds no out parameter [{0}].", name);
            return param;
        }

        /// <summary>
        /// Throws when the reply holds no such value.
        /// </summary>
        public CNonSerializedParam GetNonSerializedParam(string name)
        {
            CNonSerializedParam param;
            if (!_nonSerialized.TryGetValue(name, out param))
                throw ExceptionFactory.Create("The reply holds no non-serialized out parameter [{0}].", name);
            return param;
        }

        public void SetSerializedParam(string name, object value)
        {
            // The indexer replaces an existing entry of the same name instead of throwing.
            _serialized[name] = new CSerializedParam(value);
        }

        public void SetNonSerializedParam(string name, string fullTypeName)
        {
            // Each call makes a new holder with a null Value, so a value already fetched under
            // this name is dropped.
            _nonSerialized[name] = new CNonSerializedParam(fullTypeName);
        }

        public string Serial()
        {
            return new XElement("OutSpec", _serialized.Select(p => p.Value.ToXml("Out", p.Key)),
                _nonSerialized.Select(p => new XElement("NonSerialized", new XAttribute("Name", p.Key), new XAttribute("Type", p.Value.FullTypeName))))
                .ToString(SaveOptions.DisableFormatting);
        }

        public static COutSpec Unserial(string text)
        {
            XElement root = XElement.Parse(text, LoadOptions.PreserveWhitespace);
            var spec = new COutSpec();
            foreach (XElement param in root.Elements("Out"))
                spec._serialized.Add((string)param.Attribute("Name"), CSerializedParam.FromXml(param));
            foreach (XElement param in root.Elements("NonSerialized"))
                spec.SetNonSerializedParam((string)param.Attribute("Name"), (string)param.Attribute("Type"));
            return spec;
        }
    }
}
