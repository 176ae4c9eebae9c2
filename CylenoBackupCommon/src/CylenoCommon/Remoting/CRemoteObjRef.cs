using System;

namespace Cyleno.Common.Remoting
{
    /// <summary>
    /// Names one object on the server: its remote type and its uid.
    /// </summary>
    public class CRemoteObjRef
    {
        private readonly string _typeName;
        private readonly Guid _uid;

        public CRemoteObjRef(string typeName, Guid uid)
        {
            _typeName = typeName;
            _uid = uid;
        }

        public string TypeName { get { return _typeName; } }

        public Guid Uid { get { return _uid; } }

        /// <summary>
        /// The text form, "uid/typeName", that <see cref="Parse"/> reads back.
        /// </summary>
        public override string ToString()
        {
            return _uid + "/" + _typeName;
        }

        public static CRemoteObjRef Parse(string text)
        {
            int slash = text.IndexOf('/');
            return new CRemoteObjRef(text.Substring(slash + 1), new Guid(text.Substring(0, slash)));
        }
    }
}
