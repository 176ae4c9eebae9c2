using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace CylenoBackup.Tests.HVAPI
{
    /// <summary>
    /// Makes sure the VMM console stand-in is registered before the first connection. .ci/run and the README export
    /// MONO_REGISTRY_PATH and run stubs/VmmConsole/setup.sh; a bare `dotnet test` gets its own registry here.
    /// </summary>
    public class ScvmmConsoleFixture
    {
        public ScvmmConsoleFixture()
        {
            if (Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH") != null)
                return;
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "CylenoBackup.sln")))
                root = Path.GetDirectoryName(root.TrimEnd('/'));
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), "cyleno-vmm-tests", "registry"));
            using (Process setup = Process.Start(new ProcessStartInfo("bash", "\"" + Path.Combine(root, "stubs/VmmConsole/setup.sh") + "\"") { UseShellExecute = false }))
            {
                setup.WaitForExit();
                Assert.Equal(0, setup.ExitCode);
            }
        }
    }
}
