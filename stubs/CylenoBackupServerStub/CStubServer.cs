// Stand-in for a backup server's management service (release 6.5), run in this process. Each port of this
// machine gets one server whose state (users, jobs and their sessions, database tables with USNs, views,
// restore points, licence) is loaded from BackupServer.xml and then kept in memory. Calls arrive as the
// call layer's text (CCallSpec), go to the object they name and to its method of the same name (parameters
// bound by their wire names), and are answered as a COutSpec; a DataTable return is held in a call context.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Xml.Linq;
using Cyleno.Backup.Common;
using Cyleno.Backup.Interaction.Management;
using Cyleno.Common.Remoting;

namespace Cyleno.Backup.ServerStub
{
    public class CStubServer
    {
        private static readonly Dictionary<int, CStubServer> _servers = new Dictionary<int, CStubServer>();

        private readonly object _lock = new object();
        private readonly List<CStubSession> _sessions = new List<CStubSession>();
        private readonly Dictionary<Guid, Tuple<string, CServerObject>> _objects = new Dictionary<Guid, Tuple<string, CServerObject>>();
        private readonly Dictionary<Guid, DataTable> _contexts = new Dictionary<Guid, DataTable>();

        private CStubServer(XElement data)
        {
            Data = data;
            Tables = data.Elements("Table").ToDictionary(t => (string)t.Attribute("Name"), LoadTable);
        }

        internal XElement Data { get; private set; }

        internal Dictionary<string, DataTable> Tables { get; private set; }

        public Version Version { get { return new Version((string)Data.Attribute("Version")); } }

        /// <summary>
        /// The server at this host and port; only this machine's names are reached. The data file is
        /// CYLENO_BACKUP_SERVER_DATA, or BackupServer.xml beside the program.
        /// </summary>
        public static CStubServer Connect(string hostName, int port)
        {
            if (!IsThisMachine(hostName))
                throw ExceptionFactory.Create("Can't reach the backup server at [{0}:{1}].", hostName, port);
            lock (_servers)
            {
                CStubServer server;
                if (!_servers.TryGetValue(port, out server))
                {
                    string file = Environment.GetEnvironmentVariable("CYLENO_BACKUP_SERVER_DATA")
                        ?? System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "BackupServer.xml");
                    _servers[port] = server = new CStubServer(XElement.Load(file));
                }
                return server;
            }
        }

        private static bool IsThisMachine(string hostName)
        {
            try
            {
                return hostName == "." || string.Equals(hostName, Dns.GetHostName(), StringComparison.OrdinalIgnoreCase)
                    || Dns.GetHostAddresses(hostName).Any(IPAddress.IsLoopback);
            }
            catch (System.Net.Sockets.SocketException)
            {
                return false;
            }
        }

        public void Authenticate(NetworkCredential creds)
        {
            string user = creds == null ? null : string.IsNullOrEmpty(creds.Domain) ? creds.UserName : creds.Domain + "\\" + creds.UserName;
            if (!Data.Elements("User").Any(u => string.Equals((string)u.Attribute("Name"), user, StringComparison.OrdinalIgnoreCase)
                                                && (string)u.Attribute("Password") == creds.Password))
                throw new UnauthorizedAccessException(string.Format("Access denied for [{0}]: wrong user name or password.", user));
        }

        public ISession OpenSession()
        {
            lock (_lock)
            {
                var session = new CStubSession(this);
                _sessions.Add(session);
                Register("Management.ISession", new CSessionObject(session), session.SessionUID);
                return session;
            }
        }

        internal CRemoteObjRef Register(string typeName, CServerObject obj, Guid uid = default(Guid))
        {
            uid = uid == Guid.Empty ? Guid.NewGuid() : uid;
            _objects.Add(uid, Tuple.Create(typeName, obj));
            return new CRemoteObjRef(typeName, uid);
        }

        internal void Unregister(CServerObject obj)
        {
            foreach (Guid uid in _objects.Where(o => o.Value.Item2 == obj).Select(o => o.Key).ToList())
                _objects.Remove(uid);
        }

        internal void CloseSession(CStubSession session)
        {
            _sessions.Remove(session);
            foreach (Guid uid in _objects.Where(o => o.Value.Item2.Session == session).Select(o => o.Key).ToList())
                _objects.Remove(uid);
        }

        internal Guid Call(CStubSession caller, string callSpecText, out string reply)
        {
            lock (_lock)
            {
                // A session that made no call (a keep-alive is one) within the timeout is dropped with its objects.
                TimeSpan timeout = (TimeSpan)Data.Attribute("SessionTimeout");
                foreach (CStubSession idle in _sessions.Where(s => DateTime.UtcNow - s.LastCall > timeout).ToList())
                    CloseSession(idle);

                CCallSpec spec = CCallSpec.Unserial(callSpecText);
                Tuple<string, CServerObject> entry;
                if (!_objects.TryGetValue(spec.ObjRef.Uid, out entry) || entry.Item1 != spec.ObjRef.TypeName || entry.Item2.Session != caller)
                    throw ExceptionFactory.Create("Object [{0}] is not found on the server.", spec.ObjRef);
                caller.LastCall = DateTime.UtcNow;

                MethodInfo method = entry.Item2.GetType().GetMethod(spec.MethodName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (method == null)
                    throw ExceptionFactory.Create("[{0}] has no method [{1}].", spec.ObjRef.TypeName, spec.MethodName);
                ParameterInfo[] parameters = method.GetParameters();
                var args = new object[parameters.Length];
                foreach (ParameterInfo param in parameters.Where(p => !p.IsOut))
                    if (!spec.InParams.TryGetValue(param.Name, out args[param.Position]))
                        throw ExceptionFactory.Create("[{0}] needs the parameter [{1}].", spec.MethodName, param.Name);
                if (spec.InParams.Count != parameters.Count(p => !p.IsOut))
                    throw ExceptionFactory.Create("[{0}] got parameters it doesn't take: [{1}].", spec.MethodName, string.Join(", ", spec.InParams.Keys));

                object result = null;
                try
                {
                    result = method.Invoke(entry.Item2, args);
                }
                catch (TargetInvocationException exc)
                {
                    ExceptionDispatchInfo.Capture(exc.InnerException).Throw();
                }

                var outSpec = new COutSpec();
                Guid context = Guid.Empty;
                if (method.ReturnType == typeof(DataTable))
                {
                    context = Guid.NewGuid();
                    _contexts.Add(context, (DataTable)result);
                    outSpec.SetNonSerializedParam(COutSpec.ReturnValueName, typeof(DataTable).FullName);
                }
                else if (method.ReturnType != typeof(void))
                    outSpec.SetSerializedParam(COutSpec.ReturnValueName, result);
                foreach (ParameterInfo param in parameters.Where(p => p.IsOut))
                    outSpec.SetSerializedParam(param.Name, args[param.Position]);
                reply = outSpec.Serial();
                return context;
            }
        }

        internal DataTable GetOutParamData(Guid context, string paramName)
        {
            lock (_lock)
            {
                DataTable table;
                if (paramName != COutSpec.ReturnValueName || !_contexts.TryGetValue(context, out table))
                    throw ExceptionFactory.Create("Call context [{0}] holds no value [{1}].", context, paramName);
                return table;
            }
        }

        internal void CloseCallContext(Guid context)
        {
            lock (_lock)
                if (!_contexts.Remove(context))
                    throw ExceptionFactory.Create("Call context [{0}] is not open.", context);
        }

        /// <summary>
        /// A &lt;Table&gt; of the data file: &lt;Column Name Type|Expression/&gt; and &lt;Row column="value"/&gt;.
        /// </summary>
        private static DataTable LoadTable(XElement element)
        {
            var table = new DataTable((string)element.Attribute("Name"));
            foreach (XElement column in element.Elements("Column"))
                table.Columns.Add((string)column.Attribute("Name"), Type.GetType((string)column.Attribute("Type") ?? "System.String"),
                    (string)column.Attribute("Expression"));
            foreach (XElement row in element.Elements("Row"))
            {
                DataRow dataRow = table.NewRow();
                foreach (XAttribute value in row.Attributes())
                    dataRow[value.Name.LocalName] = TypeDescriptor.GetConverter(table.Columns[value.Name.LocalName].DataType).ConvertFromInvariantString(value.Value);
                table.Rows.Add(dataRow);
            }
            return table;
        }
    }

    /// <summary>
    /// One open session; its remote caller carries the session's calls to the server.
    /// </summary>
    internal class CStubSession : ISession, IRemoteCaller
    {
        private readonly Guid _uid = Guid.NewGuid();

        internal CStubSession(CStubServer server)
        {
            Server = server;
            LastCall = DateTime.UtcNow;
        }

        internal CStubServer Server { get; private set; }

        internal DateTime LastCall { get; set; }

        public Guid SessionUID { get { return _uid; } }

        public IRemoteCaller GetRemoteCaller() { return this; }

        public Guid Call(string callSpec, out string reply) { return Server.Call(this, callSpec, out reply); }

        public void CloseCallContext(Guid callContextUid) { Server.CloseCallContext(callContextUid); }

        public DataTable GetOutParamData(Guid callContextUid, string paramName) { return Server.GetOutParamData(callContextUid, paramName); }
    }

    /// <summary>
    /// A server object that calls reach; its public methods are the remote methods, named as on the wire.
    /// </summary>
    internal abstract class CServerObject
    {
        protected CServerObject(CStubSession session)
        {
            Session = session;
        }

        internal CStubSession Session { get; private set; }

        internal CStubServer Server { get { return Session.Server; } }

        internal XElement Data { get { return Server.Data; } }
    }
}
