using System;
using System.Data;

namespace Cyleno.Common.Remoting
{
    /// <summary>
    /// Carries serialized calls to the server objects of one session.
    /// </summary>
    public interface IRemoteCaller
    {
        /// <summary>
        /// Runs the call (<see cref="CCallSpec.Serial"/>) and gives its reply (<see cref="COutSpec.Unserial"/>).
        /// Returns the uid of the context that holds the call's non-serialized out values, or Guid.Empty.
        /// </summary>
        Guid Call(string callSpec, out string reply);

        void CloseCallContext(Guid callContextUid);

        DataTable GetOutParamData(Guid callContextUid, string paramName);
    }
}
