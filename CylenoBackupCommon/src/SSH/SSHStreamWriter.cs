using System;

namespace Cyleno.Backup.SSH
{
    /// <summary>
    /// Writes text to a <see cref="ShellStream"/>; every write is sent at once.
    /// </summary>
    public class SSHStreamWriter : IDisposable
    {
        private ShellStream _stream;

        public SSHStreamWriter(ShellStream stream)
        {
            _stream = stream;
        }

        /// <summary>
        /// Sends the line and Enter.
        /// </summary>
        public void WriteLine(string line)
        {
            _stream.Write(line + "\n");
        }

        public void Write(char c)
        {
            _stream.Write(c.ToString());
        }

        public void Dispose()
        {
            _stream = null;
        }
    }
}
