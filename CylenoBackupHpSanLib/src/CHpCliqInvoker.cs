/*
 * Keeps one interactive SSH shell open to a CLIQ endpoint and runs commands through it as text.
 * Each command gets " output=Xml" appended and is written as a line. The reply is gathered until
 * the shell prints "CLIQ>" again. Then the XML from "<gauche" onward is wrapped in a response
 * container. A failed command or parse drops the session. The next RunCmd sees it is not Connected
 * and reconnects, trying the endpoints in order. The shell stream, the connection and the writer
 * are shared state. They are created together in ReConnect and torn down together in Disconnect.
 */
using System;
using Cyleno.Backup.Common;
using Cyleno.Backup.SSH;
using System.Threading;
using System.Text;
using System.Net.Sockets;
using Cyleno.Backup.SSH.SSHC;
using System.IO;

namespace Cyleno.Backup.HpSanLib
{
    public class CHpCliqInvoker : IDisposable
    {
        private const int STREAM_READ_DELAY_MS = 50;
        private const string PROMPT = "CLIQ>";

        private CSshConnection _sshConn;
        private ShellStream _sshShellStream;
        private SSHStreamWriter _streamWriter;
        private readonly string[] _connPoints;
        private readonly int _port;
        private readonly int _connTimeout;
        private readonly string _login;
        private readonly string _pwd;
        /// <summary>
        /// True only while a shell stream exists and is writable. Disconnect nulls the stream,
        /// which turns this false.
        /// </summary>
        private bool Connected
        {
            get
            {
                return ((null != _sshShellStream) && _sshShellStream.CanWrite);
            }
        }
        private LogLevels _logLevel = LogLevels.Standard;

        private string _selectedConnPoint = String.Empty;

        public CHpCliqInvoker(string[] conPoints, int port, int connTimeout, string login, string pwd, LogLevels logLevel)
        {
            _connPoints = conPoints;
            _port = port;
            _connTimeout = connTimeout;
            _login = login;
            _pwd = pwd;
            _logLevel = logLevel;

            // Connecting happens inside the constructor, which therefore throws if no endpoint is
            // reachable.
            ReconnectAll();
        }

        public void ReconnectAll()
        {
            // Starts with an "empty list" error, so an empty _connPoints array throws that error.
            // Otherwise each failed attempt overwrites it, and the error from the last endpoint
            // tried is the one thrown.
            Exception lastException = new CAppException("servers IP list is empty");

            foreach (string connPoint in _connPoints)
            {
                if (TryReconnect(connPoint, out lastException))
                    return;
            }

            throw lastException;
        }

        public bool TryReconnect(String connPoint, out Exception lastException)
        {
            lastException = null;

            try
            {
                ReConnect(connPoint);
                return true;
            }
            catch (Exception ex)
            {
                Log.Exception(ex, "Failed to connect to CLIQ.");
                lastException = ex;
            }

            return false;
        }

        public void ReConnect(string connPoint)
        {
            // Any earlier session is closed first, so only one shell is ever held.
            Disconnect();

            try
            {
                Log.Message(_logLevel, "[CLIQ] Connecting to HP SAN '{0}'", connPoint);

                _sshConn = new CSshConnection(
                    connPoint, 
                    _port, 
                    _login, 
                    _pwd,
                    false,
                    String.Empty,
                    false,
                    true,
                    this._logLevel);

                // Echo is turned off and escape characters are removed on the shell stream. The
                // text read back is then the command's output followed by the prompt.
                _sshShellStream = _sshConn.OpenShell();
                _sshShellStream.Echo = false;
                _sshShellStream.RemoveEscChars = true;
                _streamWriter = new SSHStreamWriter(_sshShellStream);
                
                // Reads the login banner up to the first prompt. Without this, the banner would be
                // read as the start of the first command's reply.
                WaitForReady(TimeSpan.FromMilliseconds(_connTimeout));
                
                // Set only after the prompt has been seen, so a failed attempt leaves it empty
                // through Disconnect.
                _selectedConnPoint = connPoint;
                Log.Message(_logLevel, "[CLIQ] Successfully connected to endpoint '{0}'.", _selectedConnPoint);
            }
            catch (Exception ex)
            {
                Disconnect();

                // The innermost exception is matched by message text to pick a clearer error.
                // Authentication failures and connect timeouts get their own messages, and
                // everything else gets a generic host, port and login message.
                Exception firstExc = CExceptionUtil.GetFirstChanceExc(ex);
                SSHException sshExc = firstExc as SSHException;
                SocketException socketExc = firstExc as SocketException;

                if ((null != sshExc) && sshExc.Message.Contains("User authentication failed."))
                    throw ExceptionFactory.Create(ex, "Failed to connect to host {0}, login {1}: user authentication failed.", connPoint, _login);
                if (null != socketExc && socketExc.Message.Contains("A connection attempt failed because the connected party did not properly respond after a period of time"))
                    throw ExceptionFactory.Create(ex, "Failed to connect to host {0}: destination host is unreachable.", connPoint);

                throw ExceptionFactory.Create(ex, "Failed to connect to host {0}, port {1}, login {2}", connPoint, _port, _login);
            }
        }

        public void Dispose()
        {
            try
            {
                Disconnect();
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        public CHpCliqResponseContainer RunCmdWithRetry(String cmd, int timeout, bool confirm)
        {
            Exception lastException = null;
            // Two attempts in total. When an attempt fails in WaitForCommandComplete, the session
            // is disconnected, so the second RunCmd reconnects before it resends. Errors the SAN
            // itself reports pass through CheckExc and are retried too.
            int retryCount = 2;

            for (int i = 0; i < retryCount; ++i)
            {
                try
                {
                    return RunCmd(cmd, timeout, confirm);
                }
                catch (Exception ex)
                {
                    Log.Exception(_logLevel, ex, "Failed to execute CLIQ command.");
                    lastException = ex;
                }
            }

            throw lastException;
        }

        public CHpCliqResponseContainer RunCmd(String cmd, int timeout, bool confirm)
        {
            if (!Connected)
                ReconnectAll();

            // Every command asks CLIQ for XML output, which ParseResponse depends on.
            String fullCmd = cmd + " output=Xml";
            SendData(fullCmd);

            if (confirm)
                SendData("y"); //yes+enter

            return WaitForCommandComplete(TimeSpan.FromMilliseconds(timeout));
        }

        private CHpCliqResponseContainer WaitForCommandComplete(TimeSpan timeout)
        {
            try
            {
                // The prompt is read, then parsed, then checked for a CLIQ error. A failure at any
                // of these steps disconnects before rethrowing, so the next command starts on a
                // fresh session.
                string strResp = WaitForPrompt(timeout);
                CHpCliqResponseContainer resp = ParseResponse(strResp);
                resp.CheckExc();

                return resp;
            }
            catch (Exception ex)
            {
                Disconnect();
                throw ex;
            }
        }

        private void WaitForReady(TimeSpan timeout)
        {
            try
            {
                WaitForPrompt(timeout);
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.Create(ex, "Timed out waiting for CLIQ (timeout {0}ms)", timeout.TotalMilliseconds);
            }
        }

        private string WaitForPrompt(TimeSpan timeout)
        {
            DateTime start = DateTime.Now;
            StringBuilder strBuilder = new StringBuilder();

            // Data is read and appended until the text gathered so far ends with "CLIQ>". With a
            // 30000 ms timeout, reading stops once 30 seconds have passed since the first read,
            // and the method throws.
            while (start + timeout > DateTime.Now)
            {
                byte[] bytes = _sshShellStream.ReadAll();

                if (0 < bytes.Length)
                {
                    string strData = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
                    strBuilder.Append(strData);

                    if (strBuilder.ToString().EndsWith(PROMPT))
                    {
                        Log.Message(_logLevel, "[CLIQ] Received: {0}", strBuilder.ToString());
                        return strBuilder.ToString();
                    }

                    Thread.Sleep(STREAM_READ_DELAY_MS);
                }
            }

            throw ExceptionFactory.Create(
                "Timed out waiting for CLIQ prompt (host {0}, timeout {1}ms)", 
                _selectedConnPoint, 
                timeout.TotalMilliseconds);
        }

        /// <summary>
        /// Keeps only the XML. For example, "…\r\n&lt;gauche …&gt;…&lt;/gauche&gt;\r\nCLIQ&gt;" is
        /// cut before the first "CLIQ&gt;" and then from "&lt;gauche" onward. Text without a
        /// &lt;gauche tag is an error.
        /// </summary>
        private CHpCliqResponseContainer ParseResponse(String response)
        {
            try
            {
                int promptPos = response.IndexOf(PROMPT);

                if (-1 != promptPos)
                    response = response.Substring(0, promptPos);

                int xmlPos = response.IndexOf("<gauche");

                if (-1 == xmlPos)
                    throw new CAppException("<gauche> xml tag was not found.", response);
                
                response = response.Substring(xmlPos);

                return new CHpCliqResponseContainer(response);
            }
            catch (Exception ex)
            {
                throw ExceptionFactory.Create(ex, "Failed to parse cliq response: '{0}'.", response);
            }
        }

        private void SendData(string data)
        {
            Log.Message(_logLevel, "[CLIQ] Send: {0}", data);
            _streamWriter.WriteLine(data);
        }

        private void Disconnect()
        {
            // Each resource is released in its own try block, so one failing Dispose does not skip
            // the others. A field is set to null only when its release succeeds.
            _selectedConnPoint = String.Empty;

            if (null != _sshShellStream)
            {
                Log.Message(_logLevel, "[CLIQ] Disconnecting from HP SAN.");

                try
                {
                    _sshShellStream.Close();
                    _sshShellStream.Dispose();
                    _sshShellStream = null;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }

            if (null != _sshConn)
            {
                try
                {
                    _sshConn.Dispose();
                    _sshConn = null;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }

            if (null != _streamWriter)
            {
                try
                {
                    _streamWriter.Dispose();
                    _streamWriter = null;
                }
                catch (Exception ex)
                {
                    Log.Exception(ex);
                }
            }
        }

        private void SendCtrlCNoThrow()
        {
            try
            {
                if (!Connected)
                    return;

                _streamWriter.Write((char)0x03);
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }
    }
}
