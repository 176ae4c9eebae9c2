using System;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// An error of the product's own logic, with a message meant for the user.
    /// </summary>
    [Serializable]
    public class CAppException : Exception
    {
        public CAppException(string message)
            : base(message)
        {
        }

        public CAppException(string format, params object[] args)
            : base(format.FormatSafeObjects(args))
        {
        }

        public CAppException(Exception inner, string format, params object[] args)
            : base(format.FormatSafeObjects(args), inner)
        {
        }
    }
}
