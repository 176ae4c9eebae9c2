using System;
using System.Collections.Generic;
using Cyleno.Backup.Common;
using Cyleno.Backup.SSH.SSHC;
using Renci.SshNet;
using Renci.SshNet.Common;

namespace Cyleno.Backup.SSH
{
    /// <summary>
    /// A logged-in SSH connection (SSH.NET underneath). The constructor connects and logs in.
    /// </summary>
    public class CSshConnection : IDisposable
    {
        private readonly SshClient _client;

        /// <param name="useKeyFile">log in with the private key in <paramref name="keyFile"/>, the password being its passphrase</param>
        /// <param name="keyboardInteractive">also offer keyboard-interactive login, answering every prompt with the password</param>
        /// <param name="usePassword">offer password login</param>
        /// <exception cref="SSHException">the login or the SSH handshake failed</exception>
        public CSshConnection(string host, int port, string login, string password, bool useKeyFile, string keyFile,
            bool keyboardInteractive, bool usePassword, LogLevels logLevel)
        {
            var methods = new List<AuthenticationMethod>();
            if (useKeyFile)
                methods.Add(new PrivateKeyAuthenticationMethod(login, new PrivateKeyFile(keyFile, password)));
            if (usePassword)
                methods.Add(new PasswordAuthenticationMethod(login, password));
            if (keyboardInteractive)
            {
                var kbd = new KeyboardInteractiveAuthenticationMethod(login);
                kbd.AuthenticationPrompt += (s, e) => { foreach (AuthenticationPrompt p in e.Prompts) p.Response = password; };
                methods.Add(kbd);
            }

            _client = new SshClient(new ConnectionInfo(host, port, login, methods.ToArray()));
            try
            {
                _client.Connect();
            }
            catch (SshAuthenticationException ex)
            {
                _client.Dispose();
                throw new SSHException("User authentication failed. " + ex.Message);
            }
            catch (SshException ex)
            {
                _client.Dispose();
                throw new SSHException(ex.Message);
            }
            catch
            {
                _client.Dispose();
                throw;
            }
            Log.Message(logLevel, "[SSH] Connected to {0}:{1} as '{2}'.", host, port, login);
        }

        /// <summary>
        /// The connection's interactive shell.
        /// </summary>
        public ShellStream OpenShell()
        {
            return new ShellStream(_client);
        }

        /// <summary>
        /// Disconnects (SshClient.Dispose does).
        /// </summary>
        public void Dispose()
        {
            _client.Dispose();
        }
    }
}
