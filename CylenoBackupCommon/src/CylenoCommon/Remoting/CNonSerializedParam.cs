using System.Data;

namespace Cyleno.Common.Remoting
{
    /// <summary>
    /// An out value too big or too rich for the call's text: the reply names only its type, and the
    /// value is fetched apart (<see cref="IRemoteCaller.GetOutParamData"/>) and set here.
    /// </summary>
    public class CNonSerializedParam
    {
        private readonly string _fullTypeName;

        public CNonSerializedParam(string fullTypeName)
        {
            _fullTypeName = fullTypeName;
        }

        public string FullTypeName { get { return _fullTypeName; } }

        public object Value { get; set; }

        public DataTable ToDataTable()
        {
            return (DataTable)Value;
        }
    }
}
