/*
 * Runs commands against one VMM server through a PowerShell runspace loaded with the VMM cmdlets.
 * Create first checks that a console is installed. The constructor then requires the console and
 * server versions to match, probing the server through a short-lived runspace. After that it opens
 * the long-lived runspace and runs Get-VMMServer to hold a connection object. Every query and
 * command passes through the private invokers, which first make sure this instance is the
 * process-wide current invoker and reconnect if it is not. Dispose disconnects from the server and
 * releases the runspace.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Management.Automation;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using System.Security;
using Cyleno.Backup.Common;
using Cyleno.Backup.HVAPI.SCVMM;

namespace Cyleno.Backup.HVAPI.Wrappers
{
    public class CPSInvoker : IDisposable
    {
        string _serverName;
        PSObject _VMMServer;
        Runspace _runspace;
        RunspaceInvoke _invoke;
        CCredentials _Creds;
        
        /// <summary>
        /// The version getters treat WasNotDetected as "not yet probed" and store the detected
        /// value here, so each probe runs at most once after it succeeds.
        /// </summary>
        EVmmVersion _VmmServerVersion;
        EVmmVersion _VmmClientVersion;
        
        /// <summary>
        /// Static, so it is shared by every instance in the process: Init sets it to the instance
        /// that last connected, and Dispose clears it only if it still points to the disposing
        /// instance.
        /// </summary>
        static private CPSInvoker _CurrentInvoker = null;

        private CPSInvoker(string servername, CCredentials creds)
        {
            if (Log.IsSecured)
                Log.Message("Connecting to VMM server '{0}'.", servername);
            else
                Log.Message("Connecting to VMM server '{0}', account: '{1}'", servername, (creds == null ? "<current>" : creds.UserName));
            _Creds = creds;
            _serverName = servername;

            try
            {
                // The client version is read first, so _VmmClientVersion is already set when the
                // server probe runs; that probe builds its runspace from the client version and
                // reads the field for its error hint. A 2008 console against a 2012 server, for
                // example, fails here.
                if (VmmClientVersion != VmmServerVersion)
                    throw ExceptionFactory.Create("Incompatible version of SCVMM Client [{0}] and SCVMM Server [{1}]", VmmClientVersion.ToString(), VmmServerVersion.ToString());

                // The runspace from InitVmmPSConsole is not yet open, so it must be opened before
                // RunspaceInvoke and Init use it.
                _runspace = InitVmmPSConsole();
                _runspace.Open();
                _invoke = new RunspaceInvoke(_runspace);

                Init();
            }
            catch (Exception ex)
            {
                // Every failure during construction releases what was opened and reaches callers
                // as a CScvmmException.
                Dispose();
                throw CScvmmException.Create(ex);
            }
        }

        /// <summary>
        /// Retrieves SCVMM client (console) version
        /// </summary>
        private EVmmVersion VmmClientVersion
        {
            // When both consoles are installed, 2012 is preferred; with neither installed, the
            // getter throws on every read because nothing is cached.
            get
            {
                //retrieve version only once
                if (_VmmClientVersion == EVmmVersion.WasNotDetected)
                {
                    if (VMMConsoleHelper.Instance.IsInstalled(EVmmVersion.Vmm2012))
                        _VmmClientVersion = EVmmVersion.Vmm2012;
                    else
                        if (VMMConsoleHelper.Instance.IsInstalled(EVmmVersion.Vmm2008))
                            _VmmClientVersion = EVmmVersion.Vmm2008;
                        else
                            throw ExceptionFactory.Create("SCVMM components are not installed.");
                }

                return _VmmClientVersion;
            }
        }

        /// <summary>
        /// Retrieves SCVMM server version
        /// </summary>
        private EVmmVersion VmmServerVersion
        {
            get
            {
                try
                {
                    // Probes only once: it opens a temporary runspace, runs Get-VMMServer, reads
                    // ProductVersion, disconnects and disposes everything before the long-lived
                    // runspace is built.
                    if (_VmmServerVersion == EVmmVersion.WasNotDetected)
                    {
                        using (Runspace runspace = InitVmmPSConsole())
                        {
                            runspace.Open();

                            using (RunspaceInvoke invoke = new RunspaceInvoke(runspace))
                            {
                                Command getVMM = new Command("Get-VMMServer");
                                getVMM.Parameters.Add(new CommandParameter("ComputerName", _serverName));

                                if (_Creds != null)
                                {
                                    getVMM.Parameters.Add(new CommandParameter("Credential", ConvertCreds(_Creds)));
                                }

                                Version ret;
                                try
                                {
                                    Log.TabMessage(2, @"[PS] '{0}'. Arguments: {1}.", getVMM.CommandText, ComposeArgumentsList4Log(getVMM));

                                    using (Pipeline pipel = runspace.CreatePipeline())
                                    {
                                        pipel.Commands.Add(getVMM);
                                        Collection<PSObject> Coll = pipel.Invoke();
                                        PSObject vmmServer = GetObject(Coll);
                                        // For example, a ProductVersion of "3.0.x.y" gives major 3
                                        // and Vmm2012, and "2.x" gives Vmm2008; any other major is
                                        // rejected below.
                                        ret = new Version(vmmServer.Properties["ProductVersion"].Value.ToString());
                                        VMMServerDisconnect(vmmServer);
                                    }
                                }
                                catch (Exception e)
                                {
                                    CExceptionUtil.RegenTraceExc(e, "Unable to execute PowerShell command '{0}'. Arguments: '{1}'.", getVMM.CommandText, ComposeArgumentsList4Log(getVMM));
                                    throw;
                                }

                                if (ret.Major == 2)
                                    _VmmServerVersion = EVmmVersion.Vmm2008;
                                else if (ret.Major == 3)
                                    _VmmServerVersion = EVmmVersion.Vmm2012;
                                else
                                {
                                    _VmmServerVersion = EVmmVersion.NotSupported;
                                    throw ExceptionFactory.Create(string.Format("SCVMM server version ({0}) is not supported.", ret.ToString()));
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    string additional = "";
                    Log.Exception(ex);
                    if (_VmmClientVersion == EVmmVersion.Vmm2008)
                    {
                        additional = "\n\nMake sure you're not trying to connect to VMM 2012 Server having VMM 2008 Console installed on backup server";
                    }
                    throw ExceptionFactory.Create(@"Failed to determine SCVMM Server version: {0}" + additional, ex.GetBaseException().Message);
                }

                return _VmmServerVersion;
            }
        }

        /// <summary>
        /// Calls the Disconnect method of the PowerShell server object with no arguments through
        /// the PowerShell method adapter.
        /// </summary>
        private void VMMServerDisconnect(PSObject vmmServer)
        {
            PSMemberInfoCollection<PSMethodInfo> methods = vmmServer.Methods;
            List<object> args = new List<object>();
            methods["Disconnect"].Invoke(args.ToArray());
        }

        /// <summary>
        /// Picks the runspace builder that matches the detected console version and returns the
        /// runspace unopened, so callers must call Open. If the chosen builder returned null, a
        /// general error is thrown instead.
        /// </summary>
        private Runspace InitVmmPSConsole()
        {
            Runspace ret = null;
            if (VmmClientVersion == EVmmVersion.Vmm2012)
            {
                ret = InitVmm2012PSConsoleSafe();
            }
            else if (VmmClientVersion == EVmmVersion.Vmm2008)
            {
                ret = InitVmm2008PSConsoleSafe();
            }

            if (ret == null)
                throw ExceptionFactory.Create("Failed to initialize SCVMM PowerShell runspace.");

            return ret;
        }

        /// <summary>
        /// Loads the VMM snap-in by name through RunspaceConfiguration and treats a snap-in warning
        /// as failure. Any exception is logged as a warning and turned into null, which
        /// InitVmmPSConsole reports as its own error.
        /// </summary>
        private static Runspace InitVmm2008PSConsoleSafe()
        {
            try
            {
                Cyleno.Backup.Common.Log.Message("Trying to initialize VMM 2008 PowerShell runspace...");
                RunspaceConfiguration rsconfig = RunspaceConfiguration.Create();
                PSSnapInException warning = null;
                rsconfig.AddPSSnapIn(VMMConsoleHelper.Instance.VMMSnapinName, out warning);
                if (warning != null)
                    throw warning;
                Runspace ret = RunspaceFactory.CreateRunspace(rsconfig);
                Cyleno.Backup.Common.Log.Message("VMM 2008 runspace is created");
                return ret;
            }
            catch (Exception)
            {
                Cyleno.Backup.Common.Log.Warning("Failed to initialize VMM 2008 runspace");
            }

            return null;
        }

        private static Runspace InitVmm2012PSConsoleSafe()
        {
            try
            {
                Cyleno.Backup.Common.Log.Message("Trying to initialize VMM 2012 PowerShell runspace...");
                // Imports the VMM module manifest, found under the 2012 console folder recorded by
                // VMMConsoleHelper, into a default session state; any failure is logged and yields
                // null.
                string installPath = VMMConsoleHelper.Instance.InstallPath(EVmmVersion.Vmm2012);
                string psModulePath = System.IO.Path.Combine(installPath, @"psModules\virtualmachinemanager\virtualmachinemanager.psd1");
                InitialSessionState ss = InitialSessionState.CreateDefault();
                ss.ImportPSModule(new string[] { psModulePath });
                Runspace ret = RunspaceFactory.CreateRunspace(ss);
                Cyleno.Backup.Common.Log.Message("VMM 2012 runspace is created");
                return ret;
            }
            catch (Exception)
            {
                Cyleno.Backup.Common.Log.Warning("Failed to initialize VMM 2012 runspace");
            }
            return null;
        }

        static public CPSInvoker Create(string servername, CCredentials creds)
        {
            // Fails before any connection attempt when neither console version was detected at
            // helper start-up.
            if (!IsVmmInstalled())
            {
                string message = "Cyleno Backup & Replication server does not have Virtual Machine Manager Administrator Console installed.\n\n";
                message += "If you installed VMM Console while Cyleno Backup & Replication UI was open, please restarts the UI.";
                throw ExceptionFactory.Create(message);
            }
            return new CPSInvoker(servername, creds);
        }

        public string ServerName
        {
            get
            {
                return _serverName;
            }
        }

        internal CCredentials Creds
        {
            get
            {
                return _Creds;
            }
        }

        public void Reconnect()
        {
            // Rebuilds the whole session: it drops the server connection, disposes the runspace
            // and invoker, then opens new ones and reruns Init, which makes this instance current
            // again.
            try
            {
                Log.Message("Reconnecting PS invoker...");
                if (_VMMServer != null)
                {
                    VMMServerDisconnect(_VMMServer);
                    _VMMServer = null;
                }

                if (_runspace != null)
                    _runspace.Dispose();
                if (_invoke != null)
                    _invoke.Dispose();

                _runspace = InitVmmPSConsole();
                _runspace.Open();
                _invoke = new RunspaceInvoke(_runspace);
                Init();
            }
            catch (Exception ex)
            {
                CExceptionUtil.RegenTraceExc(ex, "Failed to reconnect PowerShell VMM session to '" + _serverName + "' server");
                throw;
            }
        }

        /// <summary>
        /// Never throws, so the constructor's catch can call it on a partly built instance; every
        /// field is null-checked, and a failed disconnect is logged without skipping the rest of
        /// the cleanup.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_CurrentInvoker == this)
                    _CurrentInvoker = null;

                if (_VMMServer != null)
                {
                    // A failed disconnect still lets the runspace and invoker be disposed.
                    try
                    {
                        VMMServerDisconnect(_VMMServer);
                    }
                    catch (Exception ex)
                    {
                        Cyleno.Backup.Common.Log.Exception(ex);
                    }
                }

                if (_runspace != null)
                    _runspace.Dispose();
                if (_invoke != null)
                    _invoke.Dispose();
            }
            catch (Exception ex)
            {

                Cyleno.Backup.Common.Log.Exception(ex);
            }
        }

        public Collection<PSObject> Invoke(CVmmQuery query)
        {
            // Holds "n/a" until Build succeeds, so the error message still has text when building
            // the query fails.
            string commandText = "n/a";
            try
            {
                // The query is built into script text for this server and then runs as a script
                // through RunspaceInvoke, not as a Command.
                commandText = query.Build(_serverName);
                Log.TabMessage(2, @"[PS] '{0}'", commandText);

                return InvokeScriptInternal(commandText);
            }
            catch (Exception ex)
            {
                CExceptionUtil.RegenTraceExc(ex, "Failed to execute PowerShell query '{0}'.", commandText);
                throw;
            }
        }

        /// <summary>
        /// Same as Invoke. Warapper for commands like "get-vtm-something" in VMM 2008 and "get-scvmm-something" in VMM 2012
        /// </summary>
        public Collection<PSObject> InvokeVmm(string commandName, string parameterName, object parameterValue)
        {
            Command command = new Command(commandName);
            command.Parameters.Add(parameterName, parameterValue);
            // Every call made this way is aimed at this invoker's server through the VMMServer
            // parameter.
            command.Parameters.Add("VMMServer", _serverName);
            return Invoke(command);
        }

        public Collection<PSObject> Invoke(Command command)
        {
            try
            {
                Log.TabMessage(2, @"[PS] '{0}'. Arguments: {1}.", command.CommandText, ComposeArgumentsList4Log(command));

                return InvokeCommandInternal(command);
            }
            catch (Exception ex)
            {
                CExceptionUtil.RegenTraceExc(ex, "Unable to execute PowerShell command '{0}'. Arguments: '{1}'.", command.CommandText, ComposeArgumentsList4Log(command));
                throw;
            }
        }

        /// <summary>
        /// Builds one Command from the given parameters; Init uses it to run Get-VMMServer.
        /// </summary>
        private Collection<PSObject> Invoke(string commandName, params CommandParameter[] Params)
        {
            Command command = new Command(commandName);
            foreach (CommandParameter param in Params)
            {
                command.Parameters.Add(param);
            }

            return Invoke(command);
        }

        /// <summary>
        /// *** Creates a string representation of command's arguments ***
        /// </summary>
        static private string ComposeArgumentsList4Log(Command command)
        {
            try
            {
                List<string> result = new List<string>();
                foreach (CommandParameter parameter in command.Parameters)
                {
                    string valueString = "n/a";
                    if (parameter.Value is PSCredential)
                    {
                        valueString = "n/a";
                    }
                    else
                    {
                        valueString = parameter.Value.ToString();
                    }
                    result.Add(string.Format("{0}='{1}'", parameter.Name, valueString));
                }

                return string.Join(";", result.ToArray());
            }
            catch (Exception)
            {
                return "n/a";
            }
        }

        /// <summary>
        /// if no such object - throws exception
        /// </summary>
        public PSObject RetrieveObject(CVmmQuery query)
        {
            Collection<PSObject> Coll = Invoke(query);
            if (Coll.Count == 0)
                throw new CAppException(@"Unable to retrieve object. Query: [{0}]", query);
            if (Coll.Count > 1)
                throw new CAppException(@"Too many object were retrieved. Query: [{0}]", query);
            return Coll[0];
        }

        /// <summary>
        /// if no such object - return null
        /// </summary>
        public PSObject FindObject(CVmmQuery query)
        {
            Collection<PSObject> Coll = Invoke(query);
            if (Coll.Count == 0)
                return null;
            if (Coll.Count > 1)
                throw new CAppException(@"Too many object were retrieved. Query: [{0}]", query);
            return Coll[0];
        }

        /// <summary>
        /// if no such object - throws exception
        /// </summary>
        public Object InvokeScalar(CVmmQuery query)
        {
            Collection<PSObject> Coll = Invoke(query);
            if (Coll.Count == 0)
                throw new CAppException(@"Unable to retrieve result. Query: [{0}]", query);
            if (Coll.Count > 1)
                throw new CAppException(@"Too many results were retrieved. Query: [{0}]", query);
            if (Coll[0] == null)
                return null;
            return Coll[0].BaseObject;
        }

        /// <summary>
        /// Requires exactly one object; used on results of Get-VMMServer.
        /// </summary>
        internal PSObject GetObject(Collection<PSObject> Coll)
        {
            if (Coll.Count == 0)
                throw new CAppException("Object was not found");
            if (Coll.Count > 1)
                throw new CAppException(@"Multiple objects returned. Count: [{0}]", Coll.Count);
            return Coll[0];
        }

        /// <summary>
        /// Connects to the server with Get-VMMServer and keeps the returned object. _CurrentInvoker
        /// is set before the call because the call passes through CheckCurrentSession; if it were
        /// set afterwards, that check would call Reconnect, which calls Init again, without end.
        /// </summary>
        void Init()
        {
            List<CommandParameter> Args = new List<CommandParameter>();
            Args.Add(new CommandParameter("ComputerName", _serverName));

            if (_Creds != null)
            {
                PSCredential Credential = ConvertCreds(_Creds);
                Args.Add(new CommandParameter("Credential", Credential));
            }

            _CurrentInvoker = this;
            _VMMServer = GetObject(Invoke("Get-VMMServer", Args.ToArray()));
        }

        public PSObject VMMServer
        {
            get
            {
                return _VMMServer;
            }
        }

        /// <summary>
        /// Copies the password one character at a time into a SecureString, because PSCredential
        /// takes the password only in that form.
        /// </summary>
        static PSCredential ConvertCreds(CCredentials creds)
        {
            SecureString SS = new SecureString();
            foreach (Char ch in creds.GetPassword().ToCharArray())
            {
                SS.AppendChar(ch);
            }
            return new PSCredential(creds.UserName, SS);
        }

        static private bool IsVmmInstalled()
        {
            bool vmm2008 = VMMConsoleHelper.Instance.IsInstalled(EVmmVersion.Vmm2008);
            bool vmm2012 = VMMConsoleHelper.Instance.IsInstalled(EVmmVersion.Vmm2012);
            return (vmm2008 || vmm2012);
        }

        /// <summary>
        /// Checks runspace compiled with this object is assigned as current. If another PS invoker was created since this thread will be set as a current runspace, CurrentInvoker will be reinitialized
        /// </summary>
        private void CheckCurrentSession()
        {
            if (CPSInvoker._CurrentInvoker != this)
            {
                Reconnect();
            }
        }

        #region private invokers
        /// <summary>
        /// Runs script text. Any failure, including one from a reconnect, is wrapped by
        /// CScvmmException.Create.
        /// </summary>
        private Collection<PSObject> InvokeScriptInternal(string script)
        {
            try
            {
                CheckCurrentSession();//bug 7086

                return _invoke.Invoke(script);
            }
            catch (Exception ex)
            {
                throw CScvmmException.Create(ex);
            }
        }

        /// <summary>
        /// Runs a single Command in a fresh pipeline on this instance's runspace and returns that
        /// pipeline's output.
        /// </summary>
        private Collection<PSObject> InvokeCommandInternal(Command command)
        {
            try
            {
                CheckCurrentSession();//bug 7086

                using (Pipeline pipel = _runspace.CreatePipeline())
                {
                    pipel.Commands.Add(command);
                    return pipel.Invoke();
                }
            }
            catch (CmdletInvocationException cIE)
            {
                try
                {
                    //two's may be manually converted into int but can't be converted back
                    return TryInvokeAvoidingID(command);
                }
                catch (Exception)
                {
                    throw CScvmmException.Create(cIE);
                }
            }
            catch (Exception ex)
            {
                throw CScvmmException.Create(ex);
            }
        }

        /// <summary>
        /// Rebuilds the command without its ID parameter and pipes the output through a script
        /// filter that keeps only objects whose ID equals the removed value. For example, Get-X -ID
        /// 5 becomes Get-X followed by the filter with $id = "5". The parameter name is matched
        /// without regard to case, and the value is passed as its string form; the -eq operator
        /// converts it to the type of each object's ID before comparing.
        /// </summary>
        private Collection<PSObject> TryInvokeAvoidingID(Command command)
        {
            Command reducedCommand = new Command(command.CommandText);
            string ID = string.Empty;

            foreach (CommandParameter parameter in command.Parameters)
            {
                if (parameter.Name.ToLower() != "id")
                {
                    reducedCommand.Parameters.Add(parameter.Name, parameter.Value);
                }
                else
                {
                    ID = parameter.Value.ToString();
                }
            }

            // Without an ID the command would only run again as it is.
            if (ID == string.Empty)
                throw ExceptionFactory.Create("Command '{0}' has no ID parameter.", command.CommandText);

            using (Pipeline pipel = _runspace.CreatePipeline())
            {
                pipel.Commands.Add(reducedCommand);
                if (ID != string.Empty)
                {
                    Command filter = new Command("param($id) process { if ($_.ID -eq $id) { $_ } }", true);
                    filter.Parameters.Add("id", ID);
                    pipel.Commands.Add(filter);
                }
                return pipel.Invoke();
            }
        }

        #endregion
    }
}
