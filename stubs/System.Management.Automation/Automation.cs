// Stand-in for the System.Management.Automation namespace of Windows PowerShell: only the members that
// CylenoBackupHVAPI uses. PSObject wraps a CLR object and reads its properties case-insensitively,
// as PowerShell does; RunspaceInvoke hands scripts to the stand-in VMM server (ScvmmServer.cs).
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Security;

namespace System.Management.Automation
{
    public class PSObject
    {
        private const BindingFlags Members = BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase;

        public PSObject(object obj)
        {
            BaseObject = obj;
        }

        public object BaseObject { get; }

        public PSMemberInfoCollection<PSPropertyInfo> Properties
        {
            get
            {
                return new PSMemberInfoCollection<PSPropertyInfo>(name =>
                {
                    PropertyInfo prop = BaseObject.GetType().GetProperty(name, Members);
                    return prop == null ? null : new PSPropertyInfo(prop.GetValue(BaseObject, null));
                });
            }
        }

        public PSMemberInfoCollection<PSMethodInfo> Methods
        {
            get
            {
                return new PSMemberInfoCollection<PSMethodInfo>(name =>
                {
                    // The first public method of that name is taken whatever its parameters, and
                    // the arguments go to MethodInfo.Invoke unconverted; PowerShell instead picks
                    // an overload that fits the arguments and converts them.
                    MethodInfo method = BaseObject.GetType().GetMethods(Members).FirstOrDefault(m => string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase));
                    return method == null ? null : new PSMethodInfo(args => method.Invoke(BaseObject, args));
                });
            }
        }
    }

    public class PSPropertyInfo
    {
        internal PSPropertyInfo(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }

    public class PSMethodInfo
    {
        private readonly Func<object[], object> _invoke;

        internal PSMethodInfo(Func<object[], object> invoke)
        {
            _invoke = invoke;
        }

        public object Invoke(params object[] arguments)
        {
            return _invoke(arguments);
        }
    }

    /// <summary>
    /// Members looked up by name, case-insensitively; null for a name the object lacks.
    /// </summary>
    public class PSMemberInfoCollection<T>
    {
        private readonly Func<string, T> _lookup;

        internal PSMemberInfoCollection(Func<string, T> lookup)
        {
            _lookup = lookup;
        }

        public T this[string name]
        {
            get { return _lookup(name); }
        }
    }

    /// <summary>
    /// An account for Get-VMMServer; the stand-in server takes any.
    /// </summary>
    public class PSCredential
    {
        /// <summary>
        /// This stub ignores both arguments and keeps no UserName or Password, unlike PowerShell's
        /// PSCredential, which stores them.
        /// </summary>
        public PSCredential(string userName, SecureString password)
        {
        }
    }

    [Serializable]
    public class CmdletInvocationException : Exception
    {
        public CmdletInvocationException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class PSSnapInException : Exception
    {
        public PSSnapInException(string message)
            : base(message)
        {
        }
    }

    /// <summary>
    /// Runs script texts in a runspace.
    /// </summary>
    public class RunspaceInvoke : IDisposable
    {
        private readonly Runspace _runspace;

        public RunspaceInvoke(Runspace runspace)
        {
            _runspace = runspace;
        }

        public Collection<PSObject> Invoke(string script)
        {
            using (Pipeline pipeline = _runspace.CreatePipeline())
            {
                pipeline.Commands.Add(new Command(script, true));
                return pipeline.Invoke();
            }
        }

        public void Dispose()
        {
            _runspace.Dispose();
        }
    }
}
