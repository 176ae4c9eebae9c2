#!/bin/bash
# Stand-in for an installed SCVMM 2012 Administrator Console: Microsoft.SystemCenter.VirtualMachineManager.dll
# (version 3.2.7510.0) in a console folder, and the registry key naming that folder:
# HKLM\Software\Microsoft\Microsoft System Center Virtual Machine Manager Administrator Console\Setup, InstallPath.
# Mono keeps HKLM in files under $MONO_REGISTRY_PATH; export the same value for the programs that use the console.
set -euo pipefail
: "${MONO_REGISTRY_PATH:?export MONO_REGISTRY_PATH=<folder for the Mono machine registry> first}"
here="$(cd "$(dirname "$0")" && pwd)"
console="$(dirname "$MONO_REGISTRY_PATH")/vmm-console/bin"
mkdir -p "$console" "$MONO_REGISTRY_PATH"
mcs -nologo -target:library -out:"$console/Microsoft.SystemCenter.VirtualMachineManager.dll" "$here/VmmConsoleVersion.cs"
csharp -e "using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@\"Software\Microsoft\Microsoft System Center Virtual Machine Manager Administrator Console\Setup\")) key.SetValue(\"InstallPath\", \"$console\");"
echo "VMM console stand-in in $console, registered under MONO_REGISTRY_PATH=$MONO_REGISTRY_PATH"
