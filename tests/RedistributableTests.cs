/*
 * When installed MSI products come from MSI_INSTALLED_PRODUCTS, an x86 Visual C++ 2012 product
 * code makes CheckRedistInstalled true, while an x64 code alone or an unset variable makes it
 * false.
 */
using System;
using Launcher.Src.Utils.Redistributable;
using Xunit;

namespace Launcher.Tests
{
    public class RedistributableTests
    {
        [Fact]
        public void VisualCpp2012IsInstalledOnlyWithAnX86ProductCode()
        {
            Environment.SetEnvironmentVariable("MSI_INSTALLED_PRODUCTS", "{B175520C-86A2-35A7-8619-86DC379688B9}");
            Assert.True(CheckAndInstall.CheckRedistInstalled("VisualStudio2012"));

            Environment.SetEnvironmentVariable("MSI_INSTALLED_PRODUCTS", "{CF2BEA3C-26EA-32F8-AA9B-331F7E34BA97}");
            Assert.False(CheckAndInstall.CheckRedistInstalled("VisualStudio2012"));

            // Null removes the variable, so no product counts as installed and nothing carries
            // over to other tests.
            Environment.SetEnvironmentVariable("MSI_INSTALLED_PRODUCTS", null);
            Assert.False(CheckAndInstall.CheckRedistInstalled("VisualStudio2012"));
        }
    }
}
