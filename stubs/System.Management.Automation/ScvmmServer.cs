// Stand-in for an SCVMM server and its PowerShell cmdlets. It keeps the inventory of scvmm-data.xml in memory
// (Remove-VM removes from it for the rest of the process) and answers the cmdlets and the script texts that
// CylenoBackupHVAPI sends: each script is matched whole against the templates below, PowerShell is not parsed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ScvmmStandIn
{
    /// <summary>
    /// The connection object that Get-VMMServer gives.
    /// </summary>
    public class VMMServer
    {
        internal VMMServer(string productVersion)
        {
            ProductVersion = productVersion;
        }

        public string ProductVersion { get; }

        /// <summary>
        /// Ends the connection; the stand-in keeps no connection state.
        /// </summary>
        public void Disconnect()
        {
        }
    }

    internal class ScvmmServer
    {
        /// <summary>
        /// Environment variable naming another inventory file than scvmm-data.xml beside the program.
        /// </summary>
        internal const string DataVariable = "SCVMM_STANDIN_DATA";

        private static readonly Lazy<ScvmmServer> _instance = new Lazy<ScvmmServer>(() => new ScvmmServer(VmmData.Load(
            Environment.GetEnvironmentVariable(DataVariable) ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "scvmm-data.xml"))));

        private readonly VmmData _data;
        private readonly List<Tuple<Regex, Func<Match, IEnumerable<object>>>> _scripts = new List<Tuple<Regex, Func<Match, IEnumerable<object>>>>();

        internal static ScvmmServer Instance { get { return _instance.Value; } }

        private ScvmmServer(VmmData data)
        {
            _data = data;
            const string active = "($_.Status -ne \"Missing\") -and ($_.Status -ne \"Deleting\") -and ($_.Status -ne \"HostNotResponding\")";
            On("Get-VmHostCluster -VMMServer \"{S}\"", m => _data.Clusters);
            On("Get-VmHost -VMMServer \"{S}\" | where {!($_.HostCluster)  -and ($_.VirtualizationPlatform -eq 2) } | Select ID",
                m => _data.Hosts.Where(h => h.HostCluster == null && h.VirtualizationPlatform == VirtualizationPlatform.HyperV).Select(h => new { h.ID }));
            On("$cluster = Get-VMHostCluster -VMMServer \"{S}\" | Where { $_.ID -eq \"{G}\" };Get-VM -VMMServer \"{S}\" | Where { ($_.Status -ne 102) -and ($_.Status -ne \"Missing\") -and ($_.IsHighlyAvailable) -and ($_.Status -ne \"Deleting\") -and ($_.Status -ne \"HostNotResponding\") -and ($cluster.Nodes -contains $_.VMHost) }",
                m => _data.VMs.Where(vm => PresentOnHost(vm) && vm.IsHighlyAvailable && _data.Clusters.Any(c => IdIs(c, m) && c.Nodes.Contains(vm.VMHost))));
            On("$hg = Get-VMHostGroup -VMMServer \"{S}\" | Where { $_.ID -eq  \"{G}\" };Get-Vm -VMMServer \"{S}\" | Where { ($_.HostGroupPath -eq $hg.Path) -or $_.HostGroupPath.StartsWith($hg.Path + \"\\\") }",
                m => { string path = GroupPath(m); return _data.VMs.Where(vm => Same(vm.HostGroupPath, path) || vm.HostGroupPath.StartsWith(path + "\\")); });
            On("$hg = Get-VMHostGroup -VMMServer \"{S}\" | Where { $_.ID -eq  \"{G}\" };Get-Vm -VMMServer \"{S}\" | Where { $_.HostGroupPath -eq $hg.Path }",
                m => { string path = GroupPath(m); return _data.VMs.Where(vm => Same(vm.HostGroupPath, path)); });
            On("Get-VMHostGroup -VMMServer \"{S}\" | where { $_.ID -eq \"{G}\"}", m => _data.HostGroups.Where(g => IdIs(g, m)));
            On("Get-VMHostCluster -VMMServer \"{S}\" | where { $_.ID -eq \"{G}\"} ", m => _data.Clusters.Where(c => IdIs(c, m)));
            On("Get-VMHost -VMMServer \"{S}\" | where { $_.ID -eq \"{G}\"}", m => _data.Hosts.Where(h => IdIs(h, m)));
            On("Get-Vm -VMMServer \"{S}\" | Where { ( $_.VmID -eq '{V}' ) -and " + active + " }",
                m => _data.VMs.Where(vm => Same(vm.VmID, m.Groups["V"].Value) && Present(vm)));
            On("Get-VMHostGroup -VMMServer \"{S}\" | where{$_.IsRoot -eq \"true\"};", m => _data.HostGroups.Where(g => g.IsRoot));
            On("Get-VMHostGroup -VMMServer \"{S}\" | where {$_.ParentHostGroup.Path -eq {P}}",
                m => _data.HostGroups.Where(g => g.ParentHostGroup != null && Same(g.ParentHostGroup.Path, PathOf(m))));
            On("Get-VMHost -VMMServer \"{S}\" | where { $_.VMHostGroup.Path -eq {P}}", m => _data.Hosts.Where(h => Same(h.VMHostGroup.Path, PathOf(m))));
            On("Get-VMHostCluster -VMMServer \"{S}\" | where { $_.HostGroup.Path -eq {P}}", m => _data.Clusters.Where(c => Same(c.HostGroup.Path, PathOf(m))));
            On("Get-VM -VmHost \"{H}\" -VMMServer \"{S}\" | Where { ($_.Status -ne 102)  -and " + active + "}",
                m => _data.VMs.Where(vm => Same(vm.VMHost.Name, m.Groups["H"].Value) && PresentOnHost(vm)));
            On("Get-VM -VmHost \"{H}\" -VMMServer \"{S}\" | Where { ($_.Status -ne 102) -and (!$_.IsHighlyAvailable) -and " + active + "}",
                m => _data.VMs.Where(vm => Same(vm.VMHost.Name, m.Groups["H"].Value) && PresentOnHost(vm) && !vm.IsHighlyAvailable));
            On("(Get-Vm -ID \"{G}\" -VMMServer \"{S}\").{X}", m => new[] { Property(_data.VMs.FirstOrDefault(vm => IdIs(vm, m)), m.Groups["X"].Value) });
        }

        /// <summary>
        /// Runs one command, a cmdlet or a script, and gives its output objects.
        /// </summary>
        internal List<object> Run(Command command)
        {
            lock (_data)
                return (command.IsScript ? RunScript(command.CommandText) : RunCmdlet(command)).ToList();
        }

        private IEnumerable<object> RunScript(string script)
        {
            foreach (var template in _scripts)
            {
                Match match = template.Item1.Match(script);
                if (!match.Success)
                    continue;
                foreach (Capture server in match.Groups["S"].Captures)
                    CheckServer(server.Value);
                return template.Item2(match);
            }
            throw new NotSupportedException("The stand-in VMM server does not know this script: " + script);
        }

        private IEnumerable<object> RunCmdlet(Command command)
        {
            var args = command.Parameters.ToDictionary(p => p.Name.TrimStart('-'), p => p.Value, StringComparer.OrdinalIgnoreCase);
            switch (command.CommandText.ToLowerInvariant())
            {
                case "get-vmmserver":
                    CheckServer((string)args["ComputerName"]);
                    return new[] { new VMMServer(_data.ProductVersion) };
                case "remove-vm":
                    var vm = (VM)((PSObject)args["VM"]).BaseObject;
                    if (!_data.VMs.Remove(vm))
                        throw new InvalidOperationException(string.Format("VM '{0}' is not on VMM server '{1}'.", vm.Name, _data.ServerName));
                    return new object[0];
            }
            CheckServer((string)args["VMMServer"]);
            args.Remove("VMMServer");
            return Objects(command.CommandText).Where(o => args.All(a => Same(Property(o, a.Key), a.Value)));
        }

        private IEnumerable<object> Objects(string cmdlet)
        {
            switch (cmdlet.ToLowerInvariant())
            {
                case "get-vm": return _data.VMs;
                case "get-vmhost": return _data.Hosts;
                case "get-vmhostgroup": return _data.HostGroups;
                case "get-vmhostcluster": return _data.Clusters;
                default: throw new NotSupportedException("The stand-in VMM server has no cmdlet '" + cmdlet + "'.");
            }
        }

        private void CheckServer(string name)
        {
            if (!Same(name, _data.ServerName))
                throw new InvalidOperationException(string.Format("Unable to connect to the VMM server '{0}': no VMM server by that name answers.", name));
        }

        private void On(string template, Func<Match, IEnumerable<object>> answer)
        {
            string pattern = Regex.Escape(template)
                .Replace(@"\{S}", "(?<S>[^\"]*)").Replace(@"\{H}", "(?<H>[^\"]*)").Replace(@"\{V}", "(?<V>[^']*)")
                .Replace(@"\{G}", "(?<G>[0-9a-fA-F-]{36})").Replace(@"\{P}", "'(?<P>(?:[^'\u2018-\u201B]|['\u2018-\u201B]{2})*)'").Replace(@"\{X}", @"(?<X>\w+(\.\w+)*)");
            _scripts.Add(Tuple.Create(new Regex("^" + pattern + "$"), answer));
        }

        /// <summary>
        /// Not Stored, Missing, Deleting or HostNotResponding.
        /// </summary>
        private static bool PresentOnHost(VM vm)
        {
            return vm.Status != VMComputerSystemState.Stored && Present(vm);
        }

        private static bool Present(VM vm)
        {
            return vm.Status != VMComputerSystemState.Missing && vm.Status != VMComputerSystemState.Deleting && vm.Status != VMComputerSystemState.HostNotResponding;
        }

        /// <summary>
        /// The path of the host group that the match's {G} names; null when there is none.
        /// </summary>
        private string GroupPath(Match match)
        {
            return _data.HostGroups.FirstOrDefault(g => IdIs(g, match))?.Path;
        }

        private static bool IdIs(object item, Match match)
        {
            return Same(Property(item, "ID"), match.Groups["G"].Value);
        }

        /// <summary>
        /// The text of a single-quoted PowerShell string: a pair of quote characters (' or U+2018..U+201B) stands for its second one.
        /// </summary>
        private static string PathOf(Match match)
        {
            return Regex.Replace(match.Groups["P"].Value, "['\u2018-\u201B](['\u2018-\u201B])", "$1");
        }

        /// <summary>
        /// PowerShell's -eq: values compared as text, case-insensitively.
        /// </summary>
        private static bool Same(object left, object right)
        {
            // Unlike PowerShell's -eq, null never equals null here, and both sides are compared as
            // text instead of the right side being converted to the left side's type.
            return left != null && right != null && string.Equals(left.ToString(), right.ToString(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The value at a dotted property path such as VMHost.HostCluster.ID; null once a step is null.
        /// </summary>
        private static object Property(object item, string path)
        {
            foreach (string name in path.Split('.'))
            {
                if (item == null)
                    return null;
                PropertyInfo property = item.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
                // A name the object lacks throws here, whereas PowerShell outside strict mode
                // reads a missing property as $null.
                if (property == null)
                    throw new MissingMemberException(item.GetType().Name, name);
                item = property.GetValue(item, null);
            }
            return item;
        }
    }
}
