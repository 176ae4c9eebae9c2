using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Cyleno.Backup.SSH
{
    /// <summary>
    /// The interactive shell of a <see cref="CSshConnection"/>, on a terminal. The shell channel opens at the first
    /// read or write, so that <see cref="Echo"/> set before then reaches the terminal.
    /// </summary>
    public class ShellStream : IDisposable
    {
        private static readonly Regex _escSequence = new Regex("\x1B(\\[[0-?]*[ -/]*[@-~]|[@-Z\\\\-_])");
        private static readonly Encoding _latin1 = Encoding.GetEncoding(28591);
        private readonly SshClient _client;
        private Renci.SshNet.ShellStream _stream;
        private bool _closed;

        internal ShellStream(SshClient client)
        {
            _client = client;
            Echo = true;
        }

        /// <summary>
        /// Whether the terminal echoes what is written to it.
        /// </summary>
        public bool Echo { get; set; }

        /// <summary>
        /// Whether <see cref="ReadAll"/> drops the terminal's escape sequences.
        /// </summary>
        public bool RemoveEscChars { get; set; }

        public bool CanWrite
        {
            get { return !_closed && _client.IsConnected; }
        }

        /// <summary>
        /// The bytes that have arrived so far; empty when none has. Does not wait.
        /// </summary>
        public byte[] ReadAll()
        {
            var data = new MemoryStream();
            var buffer = new byte[4096];
            while (Stream.DataAvailable)
                data.Write(buffer, 0, Stream.Read(buffer, 0, buffer.Length));

            if (!RemoveEscChars)
                return data.ToArray();
            return _latin1.GetBytes(_escSequence.Replace(_latin1.GetString(data.ToArray()), String.Empty));
        }

        internal void Write(string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            Stream.Write(bytes, 0, bytes.Length);
            Stream.Flush();
        }

        public void Close()
        {
            _closed = true;
            if (null != _stream)
                _stream.Close();
        }

        /// <summary>
        /// Same as <see cref="Close"/>, which disposes the shell channel.
        /// </summary>
        public void Dispose()
        {
            Close();
        }

        private Renci.SshNet.ShellStream Stream
        {
            get
            {
                if (null == _stream)
                {
                    var modes = new Dictionary<TerminalModes, uint> { { TerminalModes.ECHO, Echo ? 1u : 0u } };
                    _stream = _client.CreateShellStream("dumb", 80, 24, 0, 0, 4096, modes);
                }
                return _stream;
            }
        }
    }
}
