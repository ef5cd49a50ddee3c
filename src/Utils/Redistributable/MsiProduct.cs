using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Launcher.Src.Utils.Redistributable
{
    public static class MsiProduct
    {
        enum InstallState
        {
            INSTALLSTATE_NOTUSED = -7,  // component disabled
            INSTALLSTATE_BADCONFIG = -6,  // configuration data corrupt
            INSTALLSTATE_INCOMPLETE = -5,  // installation suspended or in progress
            INSTALLSTATE_SOURCEABSENT = -4,  // run from source, source is unavailable
            INSTALLSTATE_MOREDATA = -3,  // return buffer overflow
            INSTALLSTATE_INVALIDARG = -2,  // invalid function argument
            INSTALLSTATE_UNKNOWN = -1,  // unrecognized product or feature
            INSTALLSTATE_BROKEN = 0,  // broken
            INSTALLSTATE_ADVERTISED = 1,  // advertised feature
            /// <summary>
            /// Shares the value 1 with INSTALLSTATE_ADVERTISED, so the two members cannot be told
            /// apart.
            /// </summary>
            INSTALLSTATE_REMOVED = 1,  // component being removed (action state, not settable)
            INSTALLSTATE_ABSENT = 2,  // uninstalled (or action state absent but clients remain)
            INSTALLSTATE_LOCAL = 3,  // installed on local drive
            INSTALLSTATE_SOURCE = 4,  // run from source, CD or net
            INSTALLSTATE_DEFAULT = 5,  // use default, local or source
        }

        [DllImport("msi.dll")]
        private static extern InstallState MsiQueryProductState(string product);

        /// <summary>
        /// Lazy query: MsiQueryProductState runs for each code only as the result is enumerated.
        /// </summary>
        public static IEnumerable<Guid> GetInstalledProducts(IEnumerable<Guid> productCodes)
        {
            return productCodes.Where(IsProductInstalled);
        }

        /// <summary>
        /// Stops at the first installed product; an empty list gives false.
        /// </summary>
        public static bool IsProductInstalled(IEnumerable<Guid> productCodes)
        {
            return productCodes.Any(IsProductInstalled);
        }

        public static bool IsProductInstalled(Guid productCode)
        {
            // The format string wraps the GUID in braces, as MSI product codes are written, e.g.
            // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx}.
            var result = MsiQueryProductState(string.Format("{{{0}}}", productCode));

            // Need to consider more states than just local,
            // because product may be advertised.
            // See: http://www.codeproject.com/KB/install/MsiQueryProductState.aspx
            switch (result)
            {
                // Only local and default states count as installed; advertised, absent, broken and
                // error states return false.
                case InstallState.INSTALLSTATE_LOCAL:
                case InstallState.INSTALLSTATE_DEFAULT:
                    return true;
            }
            return false;
        }
    }
}
