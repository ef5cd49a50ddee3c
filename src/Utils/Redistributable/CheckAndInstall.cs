/*
 * Detects whether a given Visual C++ runtime version is installed and, if the 2012 x86 one is not,
 * starts its bundled redistributable installer from the launcher folder.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
namespace Launcher.Src.Utils.Redistributable
{
    class CheckAndInstall
    {
        [DllImport("msi.dll", SetLastError = true, CharSet=CharSet.Auto)]
        internal static extern int MsiInstallProduct(string packagePath, string commandLine);
        public static bool CheckRedistInstalled(string strVersion)
        {
            bool installed = false;

            // Only x86 runtimes at or above the minimum known compiler version are checked.
            IEnumerable<VcRuntime.VcRuntimeVersion> availableVersions =
            VcRuntime.KnownRuntimeVersions.Where(n => (n.MscVer >= VcRuntime.MscVerRange.Min) &&
                                                                        n.Architecture == VcRuntime.ArchitectureType.x86);
            foreach (VcRuntime.VcRuntimeVersion instVersion in VcRuntime.GetInstalledRuntimeVersions(availableVersions))
            {
                // Matching is an exact string comparison, and any single match makes the result
                // true.
                if (instVersion.MscVer.ToString() == strVersion)
                {
                    installed = true;
                }
            }

            return installed;
        }

        public static void CheckAndInstallAllRedistributablePackages()
        {



            string FilePath2012 = Config.LocalPath + @"Redist/2012/vc_redist.x86.exe";


            if (!CheckRedistInstalled("VisualStudio2012"))
            {
                // Process.Start returns at once, so the launcher does not wait for the installer
                // to finish.
                System.Diagnostics.Process.Start(FilePath2012, Config.Parameter);
            }
        }
    }
}
