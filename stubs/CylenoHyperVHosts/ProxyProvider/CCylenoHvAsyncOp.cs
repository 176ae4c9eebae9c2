// Stand-in: an operation of the off-host's integration service; the stand-in ends it before handing it out.
using System;

namespace Cyleno.Backup.ProxyProvider
{
    public class CCylenoHvAsyncOp
    {
        private readonly string _error;

        internal CCylenoHvAsyncOp(Guid operationId, string error)
        {
            OperationID = operationId;
            _error = error;
        }

        public Guid OperationID { get; private set; }

        public bool IsCompleted { get { return true; } }

        public bool IsSucceeded { get { return _error == null; } }

        public string ErrDescription { get { return _error ?? string.Empty; } }

        public void Refresh()
        {
        }
    }
}
