// Stand-in: the tool RPC of a host's deployer service. It starts a tool only from a file uploaded to the host
// (the host's Upload folder), as a process fed one call a line on its input, and stops it again.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.ProxyProvider
{
    public class CRpcInvoker
    {
        private readonly string _hostName;
        private readonly Dictionary<Guid, Process> _tools = new Dictionary<Guid, Process>();

        private CRpcInvoker(string hostName)
        {
            _hostName = hostName;
        }

        public static CRpcInvoker Connect(string host, string[] connPoints, CCredentials creds, int port)
        {
            CInventory.Connect(host);
            return new CRpcInvoker(host);
        }

        public CInvokeOutputArg Call(string method, CInvokeInputArg arg)
        {
            string call = arg.Serialize();
            CInvokeOutputArg request = new CInvokeOutputArg(call);
            CInvokeInputArg response = new CInvokeInputArg();
            switch (method)
            {
                case "StartOutOfProcTool":
                    response.SetGuid("ToolId", StartTool(request.GetString("ExePath"), request.GetString("LogName")));
                    break;
                case "SendCommandOutOfProcTool":
                    return SendCommand(request.GetGuid("ToolId"), call);
                case "StopOutOfProcTool":
                    response.SetBool("IsTimeoutExpired", StopTool(request.GetGuid("ToolId"), request.GetInt32("StopTimeout")));
                    break;
                default:
                    throw ExceptionFactory.Create("RPC method '{0}' is not supported by host '{1}'.", method, _hostName);
            }
            return new CInvokeOutputArg(response.Serialize());
        }

        private Guid StartTool(string exePath, string logName)
        {
            string uploadDir = Path.GetFullPath(new CDeployerService(_hostName).CreateFileCommander().GetUploadDir());
            if (!Path.GetFullPath(exePath).StartsWith(uploadDir) || !File.Exists(exePath))
                throw ExceptionFactory.Create("The tool file '{0}' was not found on host '{1}'.", exePath, _hostName);
            bool mono = Type.GetType("Mono.Runtime") != null;
            string args = string.Format("\"{0}\" \"{1}\" \"{2}\"", _hostName, CInventory.FilePath, logName);
            ProcessStartInfo start = new ProcessStartInfo(mono ? "mono" : exePath, mono ? "\"" + exePath + "\" " + args : args);
            start.UseShellExecute = false;
            start.RedirectStandardInput = true;
            start.RedirectStandardOutput = true;
            start.CreateNoWindow = true;
            Guid toolId = Guid.NewGuid();
            _tools[toolId] = Process.Start(start);
            return toolId;
        }

        /// <summary>
        /// Hands the call (ProcName and ToolRequest) to the tool and returns its ToolResponse, or throws its error.
        /// </summary>
        private CInvokeOutputArg SendCommand(Guid toolId, string call)
        {
            Process tool = GetTool(toolId);
            tool.StandardInput.WriteLine(call.Replace("\r", "&#xD;").Replace("\n", "&#xA;"));
            tool.StandardInput.Flush();
            string answer = tool.StandardOutput.ReadLine();
            if (answer == null)
                throw ExceptionFactory.Create("Tool '{0}' on host '{1}' has exited.", toolId, _hostName);
            CInvokeOutputArg reply = new CInvokeOutputArg("<Arg>" + answer + "</Arg>");
            if (!answer.StartsWith("<Arg"))
                throw ExceptionFactory.Create(reply.GetString("Error"));
            return reply;
        }

        private bool StopTool(Guid toolId, int timeout)
        {
            Process tool = GetTool(toolId);
            _tools.Remove(toolId);
            tool.StandardInput.Close();
            bool expired = !tool.WaitForExit(timeout);
            if (expired)
                tool.Kill();
            tool.Dispose();
            return expired;
        }

        private Process GetTool(Guid toolId)
        {
            Process tool;
            if (!_tools.TryGetValue(toolId, out tool))
                throw ExceptionFactory.Create("Tool '{0}' is not running on host '{1}'.", toolId, _hostName);
            return tool;
        }
    }
}
