/*
 * Finds the VMM administrator console installations on this machine and records, for each
 * supported version, the folder that holds the VMM snap-in assembly. The private constructor reads
 * the console's install path from the registry and derives a scan root from it. It then searches
 * every folder below that root for the snap-in DLL and classifies each hit by the DLL's product
 * version. All of this runs once, when Instance is first read. IsInstalled and InstallPath then
 * answer from the stored map, so a console installed later is not seen until the process restarts.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.IO;
using System.Management;
using Cyleno.Backup.Common;

namespace Cyleno.Backup.HVAPI
{
    /// <summary>
    /// Class which may be used to retrieve information about installed on this server VMM Console and its snapin files
    /// </summary>
    public class VMMConsoleHelper
    {
        #region Fields
        private static Object _VMMConsoleHelperLock = new Object();
        private static VMMConsoleHelper _instance = null;

        private const string _VMMSnapinName = "Microsoft.SystemCenter.VirtualMachineManager";       
        /// <summary>
        /// Stores paths to VMM Consoles installed on this server
        /// </summary>
        private Dictionary<EVmmVersion, string> _VmmConsoleInstallPath = new Dictionary<EVmmVersion, string>();
        #endregion

        #region Constructor
        /// <summary>
        /// Hide constructor and provide a singleton access.
        /// </summary>
        private VMMConsoleHelper()
        {
            using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(
                "Software\\Microsoft\\Microsoft System Center Virtual Machine Manager Administrator Console\\Setup"))
            {
                // With no registry key or no InstallPath value the map stays empty, so IsInstalled
                // returns false for both versions.
                if (regKey == null)
                {
                    Log.Message("Scvmm settings was not found in registry.");
                    return;
                }
                // "-" is the default handed to GetValue, so it marks a missing InstallPath value.
                string pathVMMInstallDir = regKey.GetValue("InstallPath", "-").ToString().Trim();
                if (pathVMMInstallDir == "-")
                {
                    return;
                }


                //start recusive scanning from [\Program Files] folder
                string startingPath = pathVMMInstallDir;
                // Cuts the path back to its Program Files folder so the scan also covers sibling
                // install folders. For example, "C:\Program Files\X\bin" gives index 3, the next
                // backslash at 16, and a root of "C:\Program Files"; "C:\Program Files (x86)\X"
                // gives "C:\Program Files (x86)". Without "Program Files" in the path, the scan
                // starts at the install path itself.
                int indexOfProgramFiles = pathVMMInstallDir.IndexOf("Program Files");
                if (indexOfProgramFiles != -1)
                {
                    int indexOfSeparator = pathVMMInstallDir.IndexOf("\\", indexOfProgramFiles);
                    if (indexOfSeparator == -1)
                        indexOfSeparator = pathVMMInstallDir.IndexOf("/", indexOfProgramFiles);
                    if (indexOfSeparator != -1)
                        startingPath = pathVMMInstallDir.Substring(0, indexOfSeparator);
                }
                List<string> PathArray = new List<string>();
                FindAllSnapins(new DirectoryInfo(startingPath), ref PathArray);

                foreach (string path in PathArray)
                {
                    try
                    {
                        // Reads the product version of the DLL in that folder; a folder whose DLL
                        // cannot be read is logged and skipped without stopping the loop.
                        Version version = VersionHelper.ProductVersion(Path.Combine(path, VMMSnapinFileName));
                        EVmmVersion vmmVersion = EVmmVersion.NotSupported;

                        Log.Message("VMM console components was detected (version: " + version + ", path: '"
                            + path + "')");

                        // Major 2 maps to Vmm2008 and major 3 to Vmm2012, so a version such as
                        // 3.0.x counts as Vmm2012; any other major stays NotSupported and is not
                        // recorded.
                        if (version.Major == 2)
                            vmmVersion = EVmmVersion.Vmm2008;
                        else if (version.Major == 3)
                            vmmVersion = EVmmVersion.Vmm2012;

                        if (vmmVersion != EVmmVersion.NotSupported)
                            _VmmConsoleInstallPath[vmmVersion] = path;
                    }
                    catch (Exception ex)
                    {
                        Log.Exception(ex);
                    }
                }
            }
        }

        /// <summary>
        /// Provide access to singleton of VMMHelper
        /// </summary>
        public static VMMConsoleHelper Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_VMMConsoleHelperLock)
                    {
                        // Checked again inside the lock, so two threads that both saw null still
                        // build only one instance.
                        if (_instance == null)
                        {
                            _instance = new VMMConsoleHelper();
                        }
                    }
                }
                return _instance;
            }
        }
        #endregion
        #region Methods

        /// <summary>
        /// Shows whether VMMConsole is installed on the server or not
        /// </summary>
        public bool IsInstalled(EVmmVersion version)
        {
            // Only the two supported versions may be asked about; any other value throws rather
            // than returning false.
            if ((version != EVmmVersion.Vmm2008) && (version != EVmmVersion.Vmm2012))
                throw new ArgumentException("Unexpected 'version' value: " + version);

            try
            {
                // A version that was never detected has no key, so the indexer throws and the
                // method returns false.
                String installDir = _VmmConsoleInstallPath[version];
                Log.SecureMessage("{0} is installed. InstallPath: [{1}]", version, installDir);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public string InstallPath(EVmmVersion version)
        {
            // Stays empty when the lookup fails, so callers get "" instead of an exception for an
            // undetected version.
            string path = "";
            try
            {
                path = _VmmConsoleInstallPath[version];
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }

            return path;
        }

        /// <summary>
        /// Retrieves the name of SCVMM snapin
        /// </summary>
        public string VMMSnapinName
        {
            get { return _VMMSnapinName; }
        }

        public string VMMSnapinFileName
        {
            get { return "Microsoft.SystemCenter.VirtualMachineManager.dll"; }
        }
        
        /// <summary>
        /// Recurses depth-first below the given folder, adding the folder's full path for each file
        /// that matches the snap-in name. Errors reading the files or subfolders of one directory,
        /// such as denied access, are logged and only that branch is skipped, so the rest of the
        /// scan goes on.
        /// </summary>
        private void FindAllSnapins(DirectoryInfo directory, ref List<string> result)
        {
            try
            {
                foreach (FileInfo file in directory.GetFiles(VMMSnapinFileName))
                {
                    result.Add(directory.FullName);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
            try
            {
                foreach (DirectoryInfo dir in directory.GetDirectories())
                {
                    FindAllSnapins(dir, ref result);
                }
            }
            catch (Exception ex)
            {
                Log.Exception(ex);
            }
        }

        #endregion
    }
}
