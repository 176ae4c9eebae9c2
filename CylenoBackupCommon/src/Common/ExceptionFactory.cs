using System;

namespace Cyleno.Backup.Common
{
    /// <summary>
    /// Makes the exceptions that the product throws with a formatted message.
    /// </summary>
    public static class ExceptionFactory
    {
        public static Exception Create(string format, params object[] args)
        {
            return new CAppException(format, args);
        }

        public static Exception Create(Exception inner, string format, params object[] args)
        {
            return new CAppException(inner, format, args);
        }
    }
}
