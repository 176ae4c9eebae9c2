/*
 * Wraps one parameter value and converts it to and from an XML element whose Type attribute is the
 * value's short CLR type name. ToXml writes a scalar as element text and an array as Item
 * children, all in invariant-culture text. FromXml looks that name up in _parsers, so only the
 * listed types and one-dimensional arrays of them come back typed. The To... accessors cast or
 * convert the stored value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace Cyleno.Common.Remoting
{
    /// <summary>
    /// A parameter value that travels inside the call's text, as an XML element
    /// &lt;tag Name="" Type=""&gt;text&lt;/tag&gt; (arrays as &lt;Item&gt; children, null as Type="Null").
    /// </summary>
    public class CSerializedParam
    {
        private static readonly CultureInfo _inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Keyed by Type.Name as ToXml writes it; a value of any other type still serializes, but
        /// FromXml throws NotSupportedException on it. Example: int 5 is written Type="Int32" with
        /// text 5 and read back by int.Parse as 5.
        /// </summary>
        private static readonly Dictionary<string, Func<string, object>> _parsers = new Dictionary<string, Func<string, object>>
        {
            { "String", s => s },
            { "Int32", s => int.Parse(s, _inv) },
            { "Int64", s => long.Parse(s, _inv) },
            { "UInt64", s => ulong.Parse(s, _inv) },
            { "Boolean", s => bool.Parse(s) },
            { "Guid", s => new Guid(s) },
            { "DateTime", s => DateTime.Parse(s, _inv, DateTimeStyles.RoundtripKind) },
            { "TimeSpan", s => TimeSpan.ParseExact(s, "c", _inv) },
            { "Version", s => new Version(s) },
            { "CRemoteObjRef", CRemoteObjRef.Parse },
        };

        private readonly object _value;

        public CSerializedParam(object value)
        {
            _value = value;
        }

        public object Value { get { return _value; } }

        /// <summary>
        /// Convert accepts other numeric types or numeric strings and throws OverflowException when
        /// out of range, unlike the plain casts below, which throw when the stored type differs.
        /// </summary>
        public int ToInt32() { return Convert.ToInt32(_value, _inv); }

        public ulong ToUInt64() { return Convert.ToUInt64(_value, _inv); }

        public bool ToBoolean() { return (bool)_value; }

        public Guid ToGuid() { return (Guid)_value; }

        public Guid[] ToGuidArray() { return (Guid[])_value; }

        public TimeSpan ToTimeSpan() { return (TimeSpan)_value; }

        public DateTime ToDateTime() { return (DateTime)_value; }

        public Version ToVersion() { return (Version)_value; }

        public CRemoteObjRef ToRemoteObjRef() { return (CRemoteObjRef)_value; }

        /// <summary>
        /// The string payload (null for a null value); other values in their invariant text form.
        /// </summary>
        public override string ToString()
        {
            return _value == null ? null : ToText(_value);
        }

        public XElement ToXml(string tag, string name)
        {
            var element = new XElement(tag, new XAttribute("Name", name),
                new XAttribute("Type", _value == null ? "Null" : _value.GetType().Name));
            // Arrays are tested first; a string is not an Array and goes out as text, and a null
            // value gets neither text nor children.
            var array = _value as Array;
            if (array != null)
                element.Add(array.Cast<object>().Select(item => new XElement("Item", ToText(item))));
            else if (_value != null)
                element.Value = ToText(_value);
            return element;
        }

        public static CSerializedParam FromXml(XElement element)
        {
            string type = (string)element.Attribute("Type");
            if (type == "Null")
                return new CSerializedParam(null);
            if (!type.EndsWith("[]"))
                return new CSerializedParam(Parser(type)(element.Value));
            // For Type="Guid[]" the item type is Guid; each Item is parsed, then copied into a
            // real Guid[] made from System.Guid, so ToGuidArray's cast succeeds where an object[]
            // would fail.
            string itemType = type.Substring(0, type.Length - 2);
            object[] items = element.Elements("Item").Select(item => Parser(itemType)(item.Value)).ToArray();
            Array array = Array.CreateInstance(Type.GetType("System." + itemType, true), items.Length);
            Array.Copy(items, array, items.Length);
            return new CSerializedParam(array);
        }

        private static Func<string, object> Parser(string type)
        {
            Func<string, object> parser;
            if (!_parsers.TryGetValue(type, out parser))
                throw new NotSupportedException(string.Format("Values of type [{0}] can't be sent.", type));
            return parser;
        }

        private static string ToText(object value)
        {
            // DateTime uses the round-trip "o" format, which keeps Kind for the RoundtripKind
            // parse, and TimeSpan uses "c", which ParseExact reads; Boolean comes out as True or
            // False, which bool.Parse accepts.
            if (value is DateTime)
                return ((DateTime)value).ToString("o", _inv);
            if (value is TimeSpan)
                return ((TimeSpan)value).ToString("c", _inv);
            return Convert.ToString(value, _inv);
        }
    }
}
