/*
 * Lists the known Visual C++ runtime releases by MSC version and architecture, each with its MSI
 * product codes, and filters a given list of them down to those for which
 * MsiProduct.IsProductInstalled answers true for their codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Launcher.Src.Utils.Redistributable
{
    public static class VcRuntime
    {
        // Visual Studio release, valued by its MSC version.
        public enum MscVer
        {
            VisualStudio2012 = 1700,
        }

        /// <summary>
        /// Min is the lowest MscVer value, and here also the only one the enum defines.
        /// </summary>
        public static class MscVerRange
        {
            public const MscVer Min = MscVer.VisualStudio2012;
        }

        public enum ArchitectureType
        {
            x86,
            x64,
        }

        public class VcRuntimeVersion
        {
            public MscVer MscVer { get; set; }
            public ArchitectureType Architecture { get; set; }
            /// <summary>
            /// The whole array goes to MsiProduct.IsProductInstalled in a single call.
            /// </summary>
            public Guid[] ProductCodes { get; set; }
        }

        // MSI product codes of the Visual C++ 2012 Update 4 redistributable's minimum and additional runtimes.
        public static readonly VcRuntimeVersion[] KnownRuntimeVersions =
        {
            new VcRuntimeVersion { MscVer = MscVer.VisualStudio2012, Architecture = ArchitectureType.x86,
                ProductCodes = new[] { new Guid("BD95A8CD-1D9F-35AD-981A-3E7925026EBB"), new Guid("B175520C-86A2-35A7-8619-86DC379688B9") } },
            new VcRuntimeVersion { MscVer = MscVer.VisualStudio2012, Architecture = ArchitectureType.x64,
                ProductCodes = new[] { new Guid("CF2BEA3C-26EA-32F8-AA9B-331F7E34BA97"), new Guid("37B8F9C7-03FB-3253-8781-2517C99D7C00") } },
        };

        /// <summary>
        /// Where is deferred, so the installed check runs only when the result is enumerated, and
        /// again on each enumeration.
        /// </summary>
        public static IEnumerable<VcRuntimeVersion> GetInstalledRuntimeVersions(IEnumerable<VcRuntimeVersion> versions)
        {
            return versions.Where(version => MsiProduct.IsProductInstalled(version.ProductCodes));
        }
    }
}
