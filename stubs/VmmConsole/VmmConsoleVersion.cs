// Stand-in for Microsoft.SystemCenter.VirtualMachineManager.dll of an installed VMM 2012 (3.x) Administrator Console:
// an empty assembly whose version resource says 3.2.7510.0, which is all the console detection reads.
using System.Reflection;

[assembly: AssemblyTitle("Microsoft.SystemCenter.VirtualMachineManager (stand-in)")]
[assembly: AssemblyVersion("3.2.0.0")]
[assembly: AssemblyFileVersion("3.2.7510.0")]
[assembly: AssemblyInformationalVersion("3.2.7510.0")]
