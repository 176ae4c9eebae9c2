/*
 * Exception type for SCVMM failures. Create rebuilds any exception chain as a chain of
 * CScvmmException objects that keeps each level's message and nesting but not the original types
 * or stack traces.
 */
using System;
using System.Runtime.Serialization;

namespace Cyleno.Backup.HVAPI.SCVMM
{
    [Serializable]
    public class CScvmmException : Exception
    {
        public CScvmmException()
        {
        }

        /// <summary>
        /// Serialization constructor, needed so a [Serializable] exception can be restored across a
        /// serialization boundary.
        /// </summary>
        protected CScvmmException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public CScvmmException(string message)
            : base(message)
        {
        }

        public CScvmmException( Exception innerException, string message )
            : base( message, innerException )
        {
            
        }
 
        public static CScvmmException Create( Exception excSrc )
        {
            if (excSrc == null)
            {
                throw new ArgumentNullException( "excSrc" );
            }

            return MakeCScvmmExceptionWithInternalExceptions( excSrc );
        }

        private static CScvmmException MakeCScvmmExceptionWithInternalExceptions( Exception curExc )
        {
            CScvmmException innerCExceptionFormExcSrc = null;

            if ( curExc.InnerException != null )
            {
                // Converts the innermost level first: for A wrapping B wrapping C, C becomes C',
                // then B' wraps C', then A' wraps B'.
                innerCExceptionFormExcSrc = MakeCScvmmExceptionWithInternalExceptions( curExc.InnerException );
            }

            return new CScvmmException( innerCExceptionFormExcSrc, curExc.Message );
        }
    }
}
