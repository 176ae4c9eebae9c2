// Stand-in for the System.Management.Automation.Runspaces namespace of Windows PowerShell: only the members
// that CylenoBackupHVAPI uses. A runspace sends each pipeline to the stand-in VMM server (ScvmmServer.cs);
// loading the VMM snap-in or module does nothing, since the stand-in server answers the VMM cmdlets itself.
using System.Collections.ObjectModel;
using ScvmmStandIn;

namespace System.Management.Automation.Runspaces
{
    public class RunspaceConfiguration
    {
        public static RunspaceConfiguration Create()
        {
            return new RunspaceConfiguration();
        }

        public void AddPSSnapIn(string name, out PSSnapInException warning)
        {
            warning = null;
        }
    }

    public class InitialSessionState
    {
        public static InitialSessionState CreateDefault()
        {
            return new InitialSessionState();
        }

        public void ImportPSModule(string[] name)
        {
        }
    }

    public static class RunspaceFactory
    {
        /// <summary>
        /// Both overloads ignore their argument, whereas PowerShell builds the runspace from the
        /// given configuration or session state.
        /// </summary>
        public static Runspace CreateRunspace(RunspaceConfiguration configuration)
        {
            return new Runspace();
        }

        public static Runspace CreateRunspace(InitialSessionState initialSessionState)
        {
            return new Runspace();
        }
    }

    public class Runspace : IDisposable
    {
        private bool _opened;

        internal Runspace()
        {
        }

        public void Open()
        {
            _opened = true;
        }

        public Pipeline CreatePipeline()
        {
            if (!_opened)
                throw new InvalidOperationException("The runspace is not open.");
            return new Pipeline();
        }

        public void Dispose()
        {
            // Disposing only clears the open flag, so Open works again; PowerShell cannot reopen a
            // disposed runspace.
            _opened = false;
        }
    }

    public class Pipeline : IDisposable
    {
        internal Pipeline()
        {
        }

        public CommandCollection Commands { get; } = new CommandCollection();

        /// <summary>
        /// Runs the one command of the pipeline (a cmdlet with its parameters, or a script) on the VMM server.
        /// </summary>
        public Collection<PSObject> Invoke()
        {
            // PowerShell's pipelines chain any number of commands; this stub refuses any count but
            // one, an empty pipeline included.
            if (Commands.Count != 1)
                throw new NotSupportedException("The stand-in runs pipelines of one command.");
            var results = new Collection<PSObject>();
            foreach (object result in ScvmmServer.Instance.Run(Commands[0]))
                results.Add(result == null ? null : new PSObject(result));
            return results;
        }

        public void Dispose()
        {
        }
    }

    public class CommandCollection : Collection<Command>
    {
    }

    public class Command
    {
        public Command(string command)
            : this(command, false)
        {
        }

        public Command(string command, bool isScript)
        {
            CommandText = command;
            IsScript = isScript;
        }

        public string CommandText { get; }

        public bool IsScript { get; }

        public CommandParameterCollection Parameters { get; } = new CommandParameterCollection();
    }

    public class CommandParameter
    {
        public CommandParameter(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    public class CommandParameterCollection : Collection<CommandParameter>
    {
        public void Add(string name, object value)
        {
            Add(new CommandParameter(name, value));
        }
    }
}
