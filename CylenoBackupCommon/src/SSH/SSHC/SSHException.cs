using System;

namespace Cyleno.Backup.SSH.SSHC
{
    /// <summary>
    /// A failure of the SSH protocol (login, key exchange, channel). It carries the SSH library's text only, with no
    /// inner exception, so that it is the first-chance exception of any chain it starts.
    /// </summary>
    [Serializable]
    public class SSHException : Exception
    {
        public SSHException(string message)
            : base(message)
        {
        }
    }
}
