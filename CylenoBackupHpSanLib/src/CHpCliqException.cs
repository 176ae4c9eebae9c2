using System;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HpSanLib
{
    /// <summary>
    /// A CLIQ command that the array answered with a failure code.
    /// </summary>
    [Serializable]
    public class CHpCliqException : CAppException
    {
        private readonly EHpCliqErrorCode _errorCode;

        public CHpCliqException(EHpCliqErrorCode errorCode, string description)
            : base("CLIQ command failed with {0} ({1}): {2}", errorCode, (int)errorCode, description)
        {
            _errorCode = errorCode;
        }

        public EHpCliqErrorCode ErrorCode
        {
            get { return _errorCode; }
        }
    }
}
